/*
 * Deletes a sidebar item, including every descendant when it is a folder, and then stores the
 * child order of its former parent. The removal and the order update use two separate
 * transactions, and the second starts only after the first commits.
 */
using System.Linq;
using Snippets.Storage.Entities;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Domain;

internal sealed class DeleteSidebarItemCommand : CommandBase
{
    private readonly SidebarItemViewModelBase _vm;
    private readonly StorageUpdater _storageUpdater;

    public DeleteSidebarItemCommand(SidebarItemViewModelBase vm, StorageUpdater storageUpdater)
    {
        _vm = vm;
        _storageUpdater = storageUpdater;
    }

    public override bool CanExecute(object parameter)
    {
        // Only a null view model disables the command; any item type can be deleted.
        return _vm != null;
    }

    public override void Execute(object parameter)
    {
        var viewModel = ServiceLocator.CurrentApp().GetMainViewModel();
        var model = _vm.Model;
        // The parent key is read before the model is removed.
        var parentKey = model.ParentKey;

        var unitOfWork = _storageUpdater.BeginTransaction();
        DeleteRecursive(model, unitOfWork);
        unitOfWork.Commit();

        // The new transaction starts after the deletion is committed, so PersistChildOrder runs
        // once the item is gone.
        unitOfWork = _storageUpdater.BeginTransaction();
        ((SidebarItemDropCommand)viewModel.MoveSidebarItemCommand).PersistChildOrder(parentKey, unitOfWork);
        unitOfWork.Commit();
    }

    /// <summary>
    /// Works depth-first and removes children before their folder, so a folder A holding folder B,
    /// which holds item C, removes C, then B, then A. Non-folder items skip the child lookup.
    /// </summary>
    private static void DeleteRecursive(SidebarItem element, EntityContext unitOfWork)
    {
        if (element.Type == SidebarItemTypeEnum.Folder)
        {
            // ToArray collects the child list before any of the children are removed.
            var children = ServiceLocator.Resolve<LinkRepository>().GetAll<SidebarItem>().Where(t => t.ParentKey == element.Key).ToArray();

            foreach (var child in children)
            {
                DeleteRecursive(child, unitOfWork);
            }
        }

        unitOfWork.Remove<SidebarItem>(element.Key);
    }
}
