/*
 * Sidebar group showing the highlights that are not hidden, through a FilteredCollection over the
 * container's highlight models. It registers a snapshot handler with the storage updater when
 * built and removes it in Dispose; without Dispose the updater keeps referencing this object.
 * Expansion state is read from and written to the settings store instead of a field, and the group
 * cannot be selected.
 */
namespace Snippets.UI.ViewModels.Sidebar
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Snippets.UI.ViewModels.Domain;

    #endregion

    public class HighlightsElementViewModel : SidebarElementViewModelBase, IDisposable
    {
        private readonly StorageUpdater _storageUpdater;
        private readonly FilteredCollection<HighlightViewModel> _highlights;

        internal HighlightsElementViewModel(StorageUpdater storageUpdater, DomainViewModelsContainer rootContainer)
        {
            _storageUpdater = storageUpdater;
            _storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);

            _highlights = new FilteredCollection<HighlightViewModel>(rootContainer.GetHighlightModels().Highlights, h => !h.IsHidden);
        }

        public void Dispose()
        {
            _storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);
            _highlights.Dispose();
        }

        /// <summary>
        /// Snapshots that carry no highlight changes are ignored.
        /// </summary>
        private void StorageUpdatedHandler(DataSnapshot changes)
        {
            if (!CollectionGuards.HasItems(changes.UpdateHighlights()))
            {
                return;
            }

            // Invoke blocks the calling thread until the UI thread has raised the change, so bound
            // views refresh on the thread that owns them.
            ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() =>
            {
                CollectionExtensions.ReportCollectionChanged(_highlights);
            }));
        }

        public FilteredCollection<HighlightViewModel> Children
        {
            get { return _highlights; }
        }

        public override string Name
        {
            get { return "_HIGHLIGHTS"; }
            set { }
        }

        public override bool IsExpanded
        {
            // Persisted in the settings store, so the expanded state survives recreating this
            // object.
            get { return ServiceLocator.Resolve<SettingsStore>().UiSidebarHighlightsExpanded; }
            set
            {
                ServiceLocator.Resolve<SettingsStore>().UiSidebarHighlightsExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public override bool CanBeSelected
        {
            get { return false; }
        }
    }
}
