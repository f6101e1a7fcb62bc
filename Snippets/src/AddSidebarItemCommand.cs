/*
 * Creates a new sidebar item either inside the folder this command is bound to or at the library
 * root, then selects it in the sidebar. Subclasses supply only the new item's name and type.
 * Execute builds the entity, persists the parent's current child order through the main view
 * model's move command, takes the next index from that command, and inserts the item. All of these
 * writes go into one unit of work committed at the end.
 */
using System.Linq;
using Snippets.Storage.Entities;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;
using Snippets.UI.ViewModels.Sidebar;

internal abstract class AddSidebarItemCommand : CommandBase
{
    protected readonly SidebarElementViewModelBase ViewModel;
    private readonly StorageUpdater _storageUpdater;

    protected AddSidebarItemCommand(SidebarElementViewModelBase parent, StorageUpdater storageUpdater)
    {
        ViewModel = parent;
        _storageUpdater = storageUpdater;
    }

    /// <summary>
    /// Name the new item is created with.
    /// </summary>
    protected abstract string DisplayName { get; }

    /// <summary>
    /// Whether the new item is a folder or a group.
    /// </summary>
    protected abstract SidebarItemTypeEnum ItemType { get; }

    public override bool CanExecute(object parameter)
    {
        // Only folders and the library root can receive new items, so the command is disabled for
        // any other sidebar element.
        return ViewModel is FolderViewModel || ViewModel is LibraryElementViewModel;
    }

    public override void Execute(object parameter)
    {
        var viewModel = ServiceLocator.CurrentApp().GetMainViewModel();
        string parentKey;

        if (ViewModel is FolderViewModel)
        {
            parentKey = ((FolderViewModel)ViewModel).Key;
        }
        else if (ViewModel is LibraryElementViewModel)
        {
            // A null parent key puts the new item at the top level of the library.
            parentKey = null;    
        }
        else
        {
            // Returns without changes for any other element type.
            return;
        }

        var sidebarElement = EntityFactory.CreateSidebarItem();
        sidebarElement.Name = DisplayName;
        sidebarElement.Type = ItemType;
        sidebarElement.IsExpanded = true;
        sidebarElement.ParentKey = parentKey;

        // PersistChildOrder writes into the same unit of work as the insert, so one Commit stores
        // both.
        var unitOfWork = _storageUpdater.BeginTransaction();
        ((SidebarItemDropCommand)viewModel.MoveSidebarItemCommand).PersistChildOrder(parentKey, unitOfWork);
        
        sidebarElement.Index = ((SidebarItemDropCommand)viewModel.MoveSidebarItemCommand).GetNextIndex(parentKey);

        if (parentKey != null)
        {
            // Expands the parent folder in storage so the new child can be seen when it is
            // selected.
            unitOfWork.SetProperty<SidebarItem>(parentKey, nameof(SidebarItem.IsExpanded), true);
        }

        unitOfWork.Insert<SidebarItem>(sidebarElement);
        unitOfWork.Commit();

        // Finds the new view model by key after the commit; if none matches, nothing is selected.
        var newElement = viewModel.ViewModelsContainer.GetSidebarViewModel().GetAllSidebarElements().FirstOrDefault(t => t.Key == sidebarElement.Key);
        if (newElement != null)
        {
            newElement.IsSelected = true;
        }
    }
}
