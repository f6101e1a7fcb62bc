/*
 * Offers one shared instance, created by the static constructor, that shows modal dialogs, a
 * save-file picker and a non-modal waiting popup. Most dialog methods run their window through
 * Dispatcher.Invoke on the UI dispatcher taken from the current app, which blocks the calling
 * thread until the dialog closes and passes its result back. ShowFormattedDialog, ShowEmptyDialog,
 * ShowPlainDialog and PickSaveLocation build their windows on the calling thread, so callers must
 * already be on the UI thread. The waiting popup is the only changing instance state, and it is
 * touched only inside BeginInvoke callbacks, so every read and write of it runs on the dispatcher
 * thread in queue order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Snippets.UI.Views;

internal sealed partial class DialogService : ServiceBase
{
    private static DialogService instance;

    static DialogService()
    {
        SetInstance(new DialogService());
    }

    public static DialogService GetInstance()
    {
        return instance;
    }

    private static void SetInstance(DialogService value)
    {
        instance = value;
    }

    #region Thread-safe dispatcher

    /// <summary>
    /// Looked up again on every access rather than cached, so each call uses whatever dispatcher
    /// the current app reports at that moment.
    /// </summary>
    private static Dispatcher Dispatcher
    {
        get { return ServiceLocator.CurrentApp().GetUiDispatcher(); }
    }

    #endregion

    public override string RequestKeyGeneration(string url)
    {
        // The URL is opened before the input box appears, and the box's Text is returned without
        // checking how ShowDialog ended.
        Process.Start(url);
        return (string)Dispatcher.Invoke((Func<string>)(() => {
            var inputBox = new InputBoxWindow();
            inputBox.Title = StringTable.Get(-644072607);
            inputBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            inputBox.ShowDialog();
            return inputBox.Text;
        }));
    }

    #region Dialogs

    public bool ConfirmAction()
    {
        // ShowDialog returns a nullable bool; comparing with true turns both false and null into
        // false, so only an explicit true result confirms.
        return (bool)Dispatcher.Invoke((Func<bool>)(() => {
            var dialog = new CustomDialogWindow();
            dialog.SetPrimaryButtonText(StringTable.Get(-644072591));
            dialog.SetSecondaryButtonText(StringTable.Get(-644072701));
            dialog.SetMessageText(StringTable.Get(-644072660));
            return dialog.ShowDialog() == true;
        }));
    }

    public bool ConfirmPrompt(string changelogName)
    {
        return (bool)Dispatcher.Invoke(new Func<bool>(() => ShowRevertWarningDialog(changelogName)));
    }

    public void NotifyAction()
    {
        Dispatcher.Invoke((Action) (() => {
            var dialog = new CustomDialogWindow();
            dialog.SetMessageText(StringTable.Get(-644073278));
            dialog.ShowDialog();
        }));
    }

    public void ShowWarning()
    {
        Dispatcher.Invoke((Action) (() => {
            var dialog = new CustomDialogWindow();
            dialog.SetMessageText(StringTable.Get(-644073297));
            dialog.ShowDialog();
        }));
    }

    public bool ConfirmYesNo()
    {
        return (bool)Dispatcher.Invoke((Func<bool>)(() => {
            var dialog = new CustomDialogWindow();
            dialog.SetPrimaryButtonText(StringTable.Get(-644073007));
            dialog.SetSecondaryButtonText(StringTable.Get(-644072182));
            dialog.SetMessageText(StringTable.Get(-644072991));
            return dialog.ShowDialog() == true;
        }));
    }

    public void NotifyYesNo()
    {
        Dispatcher.Invoke((Action) (() => {
            var dialog = new CustomDialogWindow();
            dialog.SetMessageText(StringTable.Get(-644073138));
            dialog.ShowDialog();
        }));
    }

    public void ShowAlert()
    {
        Dispatcher.Invoke((Action) (() => {
            var dialog = new CustomDialogWindow();
            dialog.SetMessageText(StringTable.Get(-644073181));
            dialog.ShowDialog();
        }));
    }

    public void ShowFailure()
    {
        Dispatcher.Invoke((Action) (() => {
            var dialog = new CustomDialogWindow();
            dialog.SetMessageText(StringTable.Get(-644077862));
            dialog.ShowDialog();
        }));
    }

    public void ShowMessage(string highlighterName)
    {
        Dispatcher.Invoke((Action) (() => {
            var dialog = new CustomDialogWindow();
            dialog.Title = Texts.AddInSyncSuccessDialogTitle;
            dialog.SetMessageText(String.Format(Texts.AddInSyncSuccessDialogText, highlighterName));
            dialog.ShowDialog();
        }));
    }

    public void ShowTextAlert(string alertText)
    {
        Dispatcher.Invoke((Action) (() => ShowAlertDialog(alertText)));
    }

    public void ShowFormattedDialog(string first, string second)
    {
        var dialog = new CustomDialogWindow();
        // The arguments are swapped: second fills {0} and first fills {1}, so
        // ShowFormattedDialog("a", "b") puts "b" in the first slot.
        dialog.SetMessageText(string.Format(StringTable.Get(-644072715), second, first));
        dialog.SetPrimaryButtonText(StringTable.Get(-644072463));
        dialog.ShowDialog();
    }

    public void ShowEmptyDialog()
    {
        var dialog = new CustomDialogWindow();
        // Formatting with no arguments still collapses doubled braces in the text, and any
        // {0}-style placeholder in it would throw FormatException.
        dialog.SetMessageText(string.Format(StringTable.Get(-644072572), new object[0]));
        dialog.SetPrimaryButtonText(StringTable.Get(-644071821));
        dialog.ShowDialog();
    }

    public void ShowPlainDialog(string message)
    {
        var dialog = new CustomDialogWindow();
        dialog.SetMessageText(message);
        dialog.SetPrimaryButtonText(StringTable.Get(-644071821));
        dialog.ShowDialog();
    }

    public string PickSaveLocation(string defaultFileName)
    {
        var startDir = ServiceLocator.Resolve<SettingsStore>().UiSnippetsExportFolder;
        // An unset export folder, or one that no longer exists, falls back to the desktop.
        if (String.IsNullOrEmpty(startDir) || !Directory.Exists(startDir))
        {
            startDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }

        var dialog = new Microsoft.Win32.SaveFileDialog();
        // With AddExtension off, the chosen name is returned exactly as typed, with no extension
        // appended.
        dialog.AddExtension = false;
        dialog.InitialDirectory = startDir;
        dialog.Title = StringTable.Get(-644072620);
        dialog.FileName = defaultFileName;
        if (dialog.ShowDialog(Application.Current.MainWindow) == true) {
            // The chosen folder is written back to the settings, so the next export starts there.
            // A cancelled dialog leaves the setting as it was and returns an empty string.
            ServiceLocator.Resolve<SettingsStore>().UiSnippetsExportFolder = Path.GetDirectoryName(dialog.FileName);
            return dialog.FileName;
        }

        return string.Empty;
    }

    #endregion

    #region WaitingPopup

    private WaitingPopup waitingPopup;

    /// <summary>
    /// BeginInvoke queues the popup and returns at once; a second call closes the first popup
    /// before it shows its own.
    /// </summary>
    public void ShowAsyncDialog(string screenMessage)
    {
        Dispatcher.BeginInvoke((Action) (() => {
            if (waitingPopup != null) {
                waitingPopup.Close();
            }
            waitingPopup = new WaitingPopup();
            waitingPopup.MessageLabel.Content = screenMessage;
            waitingPopup.Show();
        }));
    }

    public void HideWaitingPopup()
    {
        // This callback is queued behind any earlier ShowAsyncDialog callback, so a hide issued
        // after a show closes that show's popup. Clearing the field makes a second hide do
        // nothing.
        Dispatcher.BeginInvoke((Action) (() => {
            if (waitingPopup != null) {
                waitingPopup.Close();
                waitingPopup = null;
            }
        }));
    }

    #endregion
}
