/*
 * Checks TemplateParser through Expand, which applies a template and fills the resulting format
 * string with each placeholder's value, in the order GetPlaceholders lists them.
 */
using System.Linq;
using Xunit;

public class TemplateParserTests
{
    // As TextPaster expands a template: the parsed format string filled with the placeholders' values.
    private static string Expand(TemplateParser parser, string text)
    {
        parser.Apply(text);
        return string.Format(parser.GetTemplate(), parser.GetPlaceholders().Select(p => (object)p.GetValue()).ToArray());
    }

    [Fact]
    public void PlaceholdersAreFilledWithTheirValuesAndLiteralBracesKept()
    {
        var parser = new TemplateParser();

        // ${note} has no value, so it expands to nothing, while each ${var:i} gives i.
        Assert.Equal("for (int i = 0; i < 10; i++) { } // ", Expand(parser, "for (int ${var:i} = 0; ${var:i} < ${count:10}; ${var:i}++) { } // ${note}"));
        Assert.Equal(new[] { "var", "var", "count", "var", "note" }, parser.GetPlaceholders().Select(p => p.GetName()));
        // "for (int " is nine characters long, so the first ${var:i} starts at index 9 and spans
        // its 8 characters.
        Assert.Equal(9, parser.GetPlaceholders()[0].GetIndex());
        Assert.Equal(8, parser.GetPlaceholders()[0].GetLength());
    }

    [Fact]
    public void NestedPlaceholderStaysInTheOuterValueAndBlankOneIsLiteralText()
    {
        // ${ }, holding only a space, is not a placeholder and stays in the output as written.
        Assert.Equal("a ${b:2} ${ }c", Expand(new TemplateParser(), "a ${x:${b:2}} ${ }c"));
    }

    [Fact]
    public void ClosingBracesBeforeAPlaceholderAreLiteralText()
    {
        Assert.Equal("} }\nvalue", Expand(new TemplateParser(), "} }\n${name:value}"));
    }

    [Fact]
    public void AnOpeningWithoutClosingIsLiteralText()
    {
        Assert.Equal("x ${y:1", Expand(new TemplateParser(), "x ${y:1"));
    }
}
