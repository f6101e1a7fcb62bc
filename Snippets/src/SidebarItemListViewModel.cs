/*
 * Mirrors stored sidebar items as folder and group view models in an observable list. The
 * constructor loads all stored items. A snapshot handler then appends inserted ones and removes
 * those whose Key matches a removed entry. Each view model receives the storage updater and the
 * root container. List edits go through the UI dispatcher, and Release unsubscribes and then
 * disposes the items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Domain;

/// <summary>Collection of Sidebar Item.</summary>
internal sealed class SidebarItemListViewModel
{
    private readonly StorageUpdater _dataAccess;
    private readonly DomainViewModelsContainer _rootContainer;
    private readonly ObservableCollection<SidebarItemViewModelBase> _items;
    private ReadOnlyObservableCollection<SidebarItemViewModelBase> _readOnlyItems;

    /// <summary>Initializes a new instance of the SidebarItemListViewModel class.</summary>
    /// <param name="dataAccess">Storage updater.</param>
    /// <param name="rootContainer">Root container.</param>
    public SidebarItemListViewModel(StorageUpdater dataAccess, DomainViewModelsContainer rootContainer)
    {
        _dataAccess = dataAccess;
        _rootContainer = rootContainer;
        _items = new ObservableCollection<SidebarItemViewModelBase>();

        // The read-only wrapper is created once over _items, so callers see every later add and
        // remove without being able to edit the list.
        this.SetItems(new ReadOnlyObservableCollection<SidebarItemViewModelBase>(_items));

        foreach (var sidebarItem in ServiceLocator.Resolve<LinkRepository>().GetAll<SidebarItem>())
        {
             this.Append(sidebarItem);
        }

        // The handler is registered only after the initial items are appended.
        _dataAccess.AddSnapshotHandler(this.DispatchChanges);
    }

    /// <summary>Releases the collection.</summary>
    public void Release()
    {
        // Unsubscribing before disposing keeps a snapshot from adding items while the list is
        // being torn down.
        _dataAccess.RemoveSnapshotHandler(this.DispatchChanges);

        foreach (var item in _items)
        {
            item.Dispose();
        }
    }

    /// <summary>Gets created sidebar items.</summary>
    public ReadOnlyObservableCollection<SidebarItemViewModelBase> ReadOnlyItems()
    {
        return _readOnlyItems;
    }

    /// <summary>Sets created sidebar items.</summary>
    private void SetItems(ReadOnlyObservableCollection<SidebarItemViewModelBase> items)
    {
        _readOnlyItems = items;
    }

    /// <summary>Dispatches changes made in sidebar models.</summary>
    private void DispatchChanges(DataSnapshot changes)
    {
        foreach (var insert in changes.SidebarItems())
        {
            this.Append(insert);
        }

        foreach (var remove in changes.RemovedSidebarItems())
        {
            // Keys of items that were never turned into view models, such as types other than
            // Folder and Group, find no match and are skipped.
            var vm = _items.FirstOrDefault(i => i.Key == remove);
            if (vm == null)
            {
                continue;
            }

            this.Remove(vm);
        }
    }

    /// <summary>Appends new created model.</summary>
    /// <param name="model">Created sidebar model.</param>
    private void Append(SidebarItem model)
    {
        SidebarItemViewModelBase vm;
        // The model's Type picks the view model: Folder gives a FolderViewModel, and Group gives a
        // GroupViewModel.
        if (model.Type == SidebarItemTypeEnum.Folder)
        {
            vm = new FolderViewModel(model, _dataAccess, _rootContainer);
        }
        else if (model.Type == SidebarItemTypeEnum.Group)
        {
            vm = new GroupViewModel(model, _dataAccess, _rootContainer);
        }
        else
        {
            // Any other type is ignored, so nothing is added and the dispatcher is not called.
            return;
        }

        ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _items.Add(vm)));
    }

    /// <summary>Delete removed model.</summary>
    /// <param name="model">Deleted sidebar model.</param>
    private void Remove(SidebarItemViewModelBase model)
    {
        // The item is removed from the list before it is disposed.
        ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _items.Remove(model)));
        model.Dispose();
    }
}
