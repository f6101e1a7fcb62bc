/*
 * Exports the shell's selected snippet to a file. It asks the dialog service for a save location,
 * offering the snippet's export file name, then writes the snippet model there. Any exception is
 * logged and shown to the user in a modal error dialog.
 */
using System;
using System.Windows;
using Snippets.UI.Views;
using Snippets.UI.ViewModels;

///
/// A command to export the selected card|snippet
///

internal sealed class ExportSnippetCommand : MainWindowCommandBase {
    public ExportSnippetCommand(MainWindowViewModel viewModel) : base(viewModel) {

    }

    //
    // Methods 
    //
    #region METHODS

    public override bool CanExecute(object parameter) {
        return AppShell.SelectedSnippet != null;
    }

    public override void Execute(object parameter) {
        try {
            string exportPath = DialogService.GetInstance().PickSaveLocation(AppShell.SelectedSnippet.ExportFileName);
            // A null path is treated the same as an empty one, and either one ends the command
            // before anything is written.
            if (String.IsNullOrEmpty(exportPath)) {
                // no file was selected.
                return;
            }
            
            FilesService.ExportToFile(AppShell.SelectedSnippet.Model, exportPath);
        }
        catch (Exception exc) {
            // Exceptions from both the location prompt and the file write end up here, so either
            // failure shows the same message.
            Logger.Error("Failed to export snippet. Message: {0}", exc);
            var dialog = new CustomDialogWindow();
            dialog.Title = "Snippets!";
            dialog.SetMessageText("Could not export snippet");
            dialog.ShowDialog();
        }
    }
    #endregion
}
