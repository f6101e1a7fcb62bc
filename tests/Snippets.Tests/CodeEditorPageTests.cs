/*
 * Reads the page embedded as Snippets.CodeEditor.Ace.Index.html and checks by substring search
 * that it declares the editor variable, the per-snippet creation function with its exact
 * parameters, and each of the eight members listed.
 */
using System.IO;
using Xunit;

public class CodeEditorPageTests
{
    [Fact]
    public void EditorPageIsEmbeddedUnderTheNameAceViewLoadsAndDefinesWhatItsScriptsCall()
    {
        string page;
        using (Stream stream = new EmbeddedResourceProvider().GetResourceStream("Snippets.CodeEditor.Ace.Index.html"))
            page = new StreamReader(stream).ReadToEnd();

        Assert.Contains("var editor", page);
        Assert.Contains("createEditorPerSnippetKeyWithSnippetValue: function (key, code, mode)", page);
        foreach (string call in new[] { "focus:", "undo:", "redo:", "setFontSize:", "setReadOnly:", "setTheme:", "getValue:", "setMode:" })
            Assert.Contains(call, page);
    }
}
