/*
 * Unlinks a label from the selected snippet. CanExecute needs a LabelViewModel parameter and a
 * selected snippet. Execute writes the unlink through one transaction of the shell's storage
 * updater, and the change is applied on Commit.
 */
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;

/// <summary>
/// Takes the given label off the selected snippet; the label itself stays.
/// </summary>
internal sealed class RemoveLinkToLabelAction : MainWindowCommandBase
{
    public RemoveLinkToLabelAction(MainWindowViewModel viewModel) : base(viewModel)
    {
    }

    public override bool CanExecute(object parameter)
    {
        return parameter is LabelViewModel && AppShell.SelectedSnippet != null;
    }

    public override void Execute(object parameter)
    {
        var transaction = AppShell.UIStorageUpdater.BeginTransaction();
        transaction.UnlinkWith<Snippet, Label>(AppShell.SelectedSnippet.Key, ((LabelViewModel)parameter).Key);
        transaction.Commit();
    }
}
