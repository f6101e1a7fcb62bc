/*
 * Pastes an expanded template into whichever application has focus by going through the clipboard.
 * PasteTemplate expands the placeholders, then picks the keystroke from the foreground process
 * name: the standard keystroke for names in the standard list, the alternate keystroke for names
 * in the alternate list, and the configured default otherwise. PasteText saves the current
 * clipboard text, places the new text, sends the keystroke and waits briefly, then restores the
 * saved text while a hidden clipboard viewer scope is active.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

internal sealed class TextPaster {
    /// <summary>
    /// False when the template could not be expanded or pasted; the failure is logged.
    /// </summary>
    public static bool PasteTemplate(string template) {
        try {
            template = ExpandTemplate(template);
            PasteSettings settings = ServiceLocator.Resolve<PasteSettings>();
            string processName = GetForegroundProcessName();
            // The standard list is checked first, so a name that appears in both lists uses the
            // standard keystroke.
            if(string.IsNullOrEmpty(processName)) {
                PasteText(template, settings.UseAlternatePaste());
            } else if(MatchesProcess(processName, settings.StandardPasteProcesses())) {
                PasteText(template, false);
            } else if(MatchesProcess(processName, settings.AlternatePasteProcesses())) {
                PasteText(template, true);
            } else {
                PasteText(template, settings.UseAlternatePaste());
            }
            return true;
        } catch(Exception ex) {
            Logger.Error(StringTable.Get(-644039257), ex);
            return false;
        }
    }

    /// <summary>
    /// The parser yields a composite format string and an ordered placeholder list; string.Format
    /// fills slot n with the value of the nth placeholder.
    /// </summary>
    private static string ExpandTemplate(string text) {
        TemplateParser parser = new TemplateParser();
        parser.Apply(text);
        string format = parser.GetTemplate();
        List<Placeholder> placeholders = parser.GetPlaceholders();
        return string.Format(format, placeholders.Select(placeholder => placeholder.GetValue()).Cast<object>().ToArray());
    }

    /// <summary>
    /// Compares the name as it is, with a string-table suffix appended and with that suffix
    /// removed, so list entries match either form. Matching is case-sensitive against the
    /// lowercased name.
    /// </summary>
    private static bool MatchesProcess(string processName, string[] processNames) {
        return processNames.Contains(processName)
            || processNames.Contains(processName + StringTable.Get(-644039359))
            || processNames.Contains(processName.Replace(StringTable.Get(-644039359), string.Empty));
    }

    private static string GetForegroundProcessName() {
        IntPtr hWnd = NativeWindowHelper.GetForegroundWindow();
        uint processId;
        NativeWindowHelper.GetWindowThreadProcessId(hWnd, out processId);
        Process process = Process.GetProcessById((int)processId);
        return process.ProcessName.ToLower();
    }

    private static void PasteText(string text, bool useAlternatePaste) {
        // Empty text returns before the clipboard is touched, so the clipboard is not saved and
        // restored for nothing.
        if(string.IsNullOrEmpty(text)) {
            return;
        }
        HiddenWindowScope scope = new HiddenWindowScope();
        string previousText = ClipboardHelper.GetClipboardText();
        try {
            ClipboardHelper.SetClipboardText(text);
            SendKeys.SendWait(useAlternatePaste ? StringTable.Get(-644039319) : StringTable.Get(-644039340));
            // The pause gives the target time to read the clipboard before the saved text is
            // restored.
            Thread.Sleep(100);
        } finally {
            // Only text is restored, even when the paste failed; if the clipboard held nothing
            // readable as text, it is left holding an empty string.
            ClipboardHelper.SetClipboardText(previousText);
            scope.Release();
        }
    }
}
