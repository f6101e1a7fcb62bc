using Snippets.UI.Views;

internal sealed partial class DialogService
{
    /// <summary>
    /// Asks whether to go on; true only by the primary button. Runs on the UI thread.
    /// </summary>
    private static bool ShowRevertWarningDialog(string changelogName)
    {
        var dialog = new CustomDialogWindow();
        dialog.SetMessageText(changelogName);
        dialog.SetSecondaryButtonText("Cancel");
        return dialog.ShowDialog() == true;
    }

    /// <summary>
    /// Shows the text with one button. Runs on the UI thread.
    /// </summary>
    private static void ShowAlertDialog(string alertText)
    {
        var dialog = new CustomDialogWindow();
        dialog.SetMessageText(alertText);
        dialog.ShowDialog();
    }
}
