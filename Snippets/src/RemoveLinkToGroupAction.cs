/*
 * Unlinks the single selected snippet from the sidebar item passed as the parameter, through one
 * UIStorageUpdater transaction that is begun, given one UnlinkWith and committed.
 */
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;

/// <summary>
/// Takes the selected snippet out of the given group; the group itself stays.
/// </summary>
internal sealed class RemoveLinkToGroupAction : MainWindowCommandBase
{
    public RemoveLinkToGroupAction(MainWindowViewModel viewModel) : base(viewModel)
    {
    }

    public override bool CanExecute(object parameter)
    {
        return parameter is SidebarItemViewModelBase && AppShell.SelectedSnippet != null;
    }

    public override void Execute(object parameter)
    {
        var transaction = AppShell.UIStorageUpdater.BeginTransaction();
        // Relies on CanExecute having passed: a parameter that is not a SidebarItemViewModelBase
        // fails the cast, and a null SelectedSnippet fails on Key.
        transaction.UnlinkWith<Snippet, SidebarItem>(AppShell.SelectedSnippet.Key, ((SidebarItemViewModelBase)parameter).Key);
        transaction.Commit();
    }
}
