/*
 * Sidebar group showing every label: the predicate always returns true, so the FilteredCollection
 * mirrors the container's label models. A snapshot handler registered with the storage updater
 * reports a collection change on the UI thread whenever labels were updated, and Dispose
 * unregisters it. Expansion state lives in the settings store, and the group cannot be selected.
 */
namespace Snippets.UI.ViewModels.Sidebar
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Snippets.UI.ViewModels.Domain;

    #endregion

    public class LabelsElementViewModel : SidebarElementViewModelBase, IDisposable
    {
        private readonly StorageUpdater _storageUpdater;
        private readonly FilteredCollection<LabelViewModel> _labels;

        internal LabelsElementViewModel(StorageUpdater storageUpdater, DomainViewModelsContainer rootContainer)
        {
            _storageUpdater = storageUpdater;
            _storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);

            _labels = new FilteredCollection<LabelViewModel>(rootContainer.GetLabelModels().Labels, h => true);
        }

        public void Dispose()
        {
            _storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);
            _labels.Dispose();
        }

        /// <summary>
        /// Snapshots that carry no label changes are ignored.
        /// </summary>
        private void StorageUpdatedHandler(DataSnapshot changes)
        {
            if (!CollectionGuards.HasItems(changes.UpdateLabels()))
            {
                return;
            }

            // Runs synchronously on the UI thread, so the caller waits until bound views have been
            // told the list changed.
            ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() =>
            {
                CollectionExtensions.ReportCollectionChanged(_labels);
            }));
        }

        public FilteredCollection<LabelViewModel> Children
        {
            get { return _labels; }
        }

        public override string Name
        {
            get { return "_LABELS"; }
            set { }
        }

        public override bool IsExpanded
        {
            // Stored in settings, so the expanded state persists beyond this object.
            get { return ServiceLocator.Resolve<SettingsStore>().UiSidebarLabelsExpanded; }
            set
            {
                ServiceLocator.Resolve<SettingsStore>().UiSidebarLabelsExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public override bool CanBeSelected
        {
            get { return false; }
        }
    }
}
