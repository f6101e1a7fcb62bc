using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Snippets.UI.Helpers;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.Views {
    public sealed partial class LabelsWindow {
        InactiveSelectionBehavior inactiveSelectionBehavior;
        MainWindowViewModel mainViewModel;
        StorageUpdater storageUpdater;

        public LabelsWindow() {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            storageUpdater = ServiceLocator.CurrentApp().GetMainViewModel().UIStorageUpdater;
        }

        /// <summary>
        /// Created on Loaded and disposed in OnClosed, so it lives exactly as long as the shown
        /// window.
        /// </summary>
        void OnLoaded( object c, RoutedEventArgs d ) {
            inactiveSelectionBehavior = new InactiveSelectionBehavior(
                LabelsGrid );
        }

        internal void SetMainViewModel( MainWindowViewModel cmk ) {
            mainViewModel = cmk;
        }

        void OnDeleteClick( object c, RoutedEventArgs d ) {
            try {
                // The selection is copied first because commits may refresh Labels and change
                // SelectedItems during the loop.
                var selectedViewModels =  LabelsGrid.SelectedItems.Cast<LabelViewModel>().ToList();

                EntityContext uiStorageUpdateSession =  storageUpdater.BeginTransaction();
                foreach(var viewModel in selectedViewModels ) {
                    uiStorageUpdateSession.Remove<Snippets.Storage.Entities.Models.Label>( viewModel.Key );
                }
                // All deletions go through one session, committed together. Errors are logged,
                // never shown.
                uiStorageUpdateSession.Commit();
            } catch( Exception e ) {
                Logger.Error( e );
            }
        }

        void OnMergeClick( object c, RoutedEventArgs d ) {
            try {
                var labelsModel = new MergeLabelsParameters();
                // The first selected item becomes the merge target and every other selected label
                // merges into it. The button is enabled only with two or more selected, so index 0
                // exists.
                labelsModel.TargetLabel = (LabelViewModel)LabelsGrid.SelectedItems[0];

                var baseLabelViewModels =
                    LabelsGrid.SelectedItems.Cast<LabelViewModel>()
                        .Where( l => l != labelsModel.TargetLabel ).ToList();

                labelsModel.SourceLabels = baseLabelViewModels;
                // SetMainViewModel must be called before this; otherwise the null reference is
                // caught and only logged.
                mainViewModel.MergeLabelsCommand.Execute( labelsModel );
            } catch( Exception e ) {
                Logger.Error( e );
            }
        }

        void OnSelectedCellsChanged( object c, SelectedCellsChangedEventArgs d ) {
            DeleteButton.IsEnabled = LabelsGrid.SelectedItems.Count > 0;
            MergeButton.IsEnabled = LabelsGrid.SelectedItems.Count > 1;
        }

        void OnClosed( object c, EventArgs d ) {
            inactiveSelectionBehavior.Dispose();
        }
    }
}
