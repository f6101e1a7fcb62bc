/*
 * Top sidebar group that merges two fixed entries, all snippets and favorites, with the user's
 * top-level sidebar items into one Children list. It also exposes commands to create folders and
 * groups, each given this element and the storage updater. Only items whose Parent is null are
 * listed here; nested items are reached through their parents. When a snapshot reports sidebar
 * item changes, a reset is reported on the merged list on the UI thread. Dispose unregisters that
 * handler and releases the lists it built.
 */
namespace Snippets.UI.ViewModels.Sidebar
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Snippets.UI.ViewModels.Domain;

    #endregion

    public class LibraryElementViewModel : SidebarElementViewModelBase, IDisposable
    {
        private readonly ICommand _createFolderCommand;
        private readonly ICommand _createGroupCommand;

        private readonly StorageUpdater _storageUpdater;
        private readonly FilteredCollection<SidebarItemViewModelBase> _userSidebarItems;
        private readonly CompositeList<SidebarElementViewModelBase> _children;

        internal LibraryElementViewModel(
            StorageUpdater storageUpdater,
            DomainViewModelsContainer rootContainer,
            AllSnippetsElementViewModel allSnippetsElement,
            FavoritesElementViewModel favoritesElement)
        {
            _storageUpdater = storageUpdater;
            _createFolderCommand = new CreateFolderAction(this, _storageUpdater);
            _createGroupCommand = new CreateGroupAction(this, _storageUpdater);

            // Parent == null keeps only root-level items; the filter is applied to the container's
            // sidebar item models.
            _userSidebarItems = new FilteredCollection<SidebarItemViewModelBase>(
                rootContainer.GetSidebarModels().GetSidebarItems(), si => si.Parent == null);
            
            // A plain list, so the two fixed entries never change; the two entries passed in are
            // not disposed by this class.
            var standardElements = new List<SidebarElementViewModelBase> { allSnippetsElement, favoritesElement };
            // The order of the inner lists fixes the display order: the fixed entries first, then
            // the user items.
            _children = new CompositeList<SidebarElementViewModelBase>(new IList[] { standardElements, _userSidebarItems });
            // Registered after _children exists, because the handler reads it.
            _storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);
        }

        public void Dispose()
        {
            // Unregisters from the updater before disposing the lists, then disposes the merged
            // list before the filtered list it reads from.
            _storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);
            _children.Dispose();
            _userSidebarItems.Dispose();
        }

        private void StorageUpdatedHandler(DataSnapshot changes)
        {
            // Ignores snapshots without sidebar item changes.
            if (!CollectionGuards.HasItems(changes.UpdateSidebarItems()))
            {
                return;
            }

            ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() =>
            {
                // The change is reported on the merged list, which the view binds through
                // Children, rather than on _userSidebarItems.
                CollectionExtensions.ReportCollectionChanged(_children);
            }));
        }

        public IList<SidebarElementViewModelBase> Children
        {
            get { return _children; }
        }

        public override string Name
        {
            get { return "_LIBRARY"; }
            set { }
        }

        public override bool IsExpanded
        {
            get { return ServiceLocator.Resolve<SettingsStore>().UiSidebarLibraryExpanded; }
            set
            {
                ServiceLocator.Resolve<SettingsStore>().UiSidebarLibraryExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public override bool CanBeSelected
        {
            get { return false; }
        }

        public ICommand CreateFolderCommand
        {
            get { return _createFolderCommand; }
        }

        public ICommand CreateGroupCommand
        {
            get { return _createGroupCommand; }
        }
    }
}
