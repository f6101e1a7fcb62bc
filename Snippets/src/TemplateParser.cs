/*
 * Turns text containing marked commands into a format template plus a list of Placeholder records.
 * Apply gets the commands in order from ParseFormattingCommands, which calls
 * TrySearchFormattingCommand to find each balanced span between an opening and a closing marker,
 * and ParseFormattingCommand to split the span's inner text into a name and an optional value.
 * Apply then rebuilds the text: it escapes the plain stretches with FormatText and replaces each
 * kept command with a numbered argument from FormatCommandText, so argument n in GetTemplate
 * matches GetPlaceholders()[n].
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Index and Length locate the whole command span in the text given to Apply, not in the built
/// template; Value is null when the command had no separator.
/// </summary>
public sealed class Placeholder {
    private string name;
    private string value;
    private int index;
    private int length;

    public string GetName() {
        return name;
    }

    public void SetName(string name) {
        this.name = name;
    }

    public string GetValue() {
        return value;
    }

    public void SetValue(string value) {
        this.value = value;
    }

    public int GetIndex() {
        return index;
    }

    public void SetIndex(int index) {
        this.index = index;
    }

    public int GetLength() {
        return length;
    }

    public void SetLength(int length) {
        this.length = length;
    }
}

internal sealed class TemplateParser {
    private string template;
    private List<Placeholder> placeholders;

    public string GetTemplate() {
        return template;
    }

    private void SetTemplate(string template) {
        this.template = template;
    }

    public List<Placeholder> GetPlaceholders() {
        return placeholders;
    }

    private void SetPlaceholders(List<Placeholder> placeholders) {
        this.placeholders = placeholders;
    }

    public void Apply(string text) {
        // Null or empty input is stored as the template unchanged, with an empty placeholder list.
        if (string.IsNullOrEmpty(text)) {
            this.SetTemplate(text);
            this.SetPlaceholders(new List<Placeholder>());
            return;
        }

        List<Placeholder> commands = ParseFormattingCommands(text);

        int indexOriginal = 0;
        int indexCommand = 0;
        StringBuilder builder = new StringBuilder();

        foreach (Placeholder info in commands) {
            int originalIndexCommand = info.GetIndex();
            int originalLengthCommand = info.GetLength();

            // Plain text between the previous command's end and this command's start is escaped
            // before it is added. Commands dropped by ParseFormattingCommand are not in the list,
            // so their text stays inside these plain stretches.
            builder.Append(FormatText(text.Substring(indexOriginal, originalIndexCommand - indexOriginal)));
            builder.Append(FormatCommandText(indexCommand));
            indexOriginal = originalIndexCommand + originalLengthCommand;
            indexCommand++;
        }

        if (indexOriginal < text.Length) {
            builder.Append(FormatText(text.Substring(indexOriginal, text.Length - indexOriginal)));
        }

        this.SetTemplate(builder.ToString());
        this.SetPlaceholders(commands);
    }

    private static List<Placeholder> ParseFormattingCommands(string original) {
        List<Placeholder> lists = new List<Placeholder>();
        // incremental search
        int index = 0;
        while (index < original.Length) {
            int indexStart;
            int indexEnd;

            if (!TrySearchFormattingCommand(original, index, out indexStart, out indexEnd)) {
                break;
            }

            Placeholder info = ParseFormattingCommand(original, indexStart, indexEnd);
            if (info != null) {
                lists.Add(info);
            }

            // Searching resumes just past the end of the matched span, so a command nested inside
            // it is never reported on its own. A failed search ends the scan and leaves the rest
            // of the text as plain text.
            index = indexEnd + 1;
        }
        return lists;
    }

    private static bool TrySearchFormattingCommand(string original, int startIndex, out int indexStart, out int indexEnd) {
        int openDoubleBracketsIndex = original.IndexOf(Texts.OpenFormattingCommandSyntax, startIndex, System.StringComparison.Ordinal);
        if (openDoubleBracketsIndex == -1) {
            indexStart = 0;
            indexEnd = 0;
            return false;
        }

        // A closing marker that comes before the next opening marker lowers the balance, and an
        // opening marker before the next closing marker raises it; this repeats until the first
        // opening marker is matched. For openings at 0 and 5 and closings at 10 and 15, the
        // balance goes 1, 2, 1, 0 and the span runs from 0 to 15.
        int bracketsBalance = 0;
        startIndex = openDoubleBracketsIndex;
        do {
            indexStart = original.IndexOf(Texts.OpenFormattingCommandSyntax, startIndex, System.StringComparison.Ordinal);
            indexEnd = original.IndexOf(Texts.CloseFormattingCommandSyntax, startIndex, System.StringComparison.Ordinal);
            if (indexEnd == -1) {
                // no closing bracket found
                if (bracketsBalance > 0 || indexStart > -1) {
                    indexStart = 0;
                    indexEnd = 0;

                    return false;
                }
            }

            if (indexEnd > -1 && (indexStart == -1 || indexEnd < indexStart)) {
                bracketsBalance--;
                startIndex = indexEnd + 1;
            } else
                if (indexStart > -1 && indexEnd > -1 && indexStart < indexEnd) {
                    bracketsBalance++;
                    startIndex = indexStart + 2;
                }
        } while (bracketsBalance != 0);

        indexStart = openDoubleBracketsIndex;
        return true;
    }

    private static Placeholder ParseFormattingCommand(string original, int indexStart, int indexEnd) {
        // The opening marker is taken to be two characters long. For an opening at 4 and a closing
        // at 12, this reads Substring(6, 6), and Length becomes 12 - 4 + 1 = 9.
        string text = original.Substring(indexStart + 2, indexEnd - indexStart - 2);

        if (string.IsNullOrWhiteSpace(text)) {
            return null;
        }

        Placeholder info = new Placeholder();
        info.SetIndex(indexStart);
        info.SetLength(indexEnd - indexStart + 1);

        // Only the first separator splits the text; any later separator stays inside the value.
        int separated = text.IndexOf(Texts.FormattingCommandInnerCharSeparator, System.StringComparison.Ordinal);
        if (separated == -1) {
            info.SetName(text);
            info.SetValue(null);
        } else {
            info.SetName(text.Substring(0, separated));
            info.SetValue(text.Substring(separated + 1));
        }

        if (string.IsNullOrWhiteSpace(info.GetName())) {
            return null;
        }

        return info;
    }

    private static string FormatCommandText(int index) {
        return string.Format(Texts.FormattingCommandArgumentString, index);
    }

    private static string FormatText(string text) {
        return text.Replace(Texts.OpenBraceSyntax, Texts.DisabledOpenBraceSyntax)
                   .Replace(Texts.CloseFormattingCommandSyntax, Texts.DisabledCloseFormattingCommandSyntax);
    }
}
