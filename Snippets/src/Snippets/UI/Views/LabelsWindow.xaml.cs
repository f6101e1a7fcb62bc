/*
 * A label manager window over a grid of LabelViewModel rows. Delete removes the selected labels
 * through a single storage transaction, using the main view model's UIStorageUpdater. Merge passes
 * the selection to the main view model's MergeLabelsCommand, so SetMainViewModel must be called
 * before a merge. The button states follow the selection count.
 */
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

        void OnLoaded( object sender, RoutedEventArgs args ) {
            inactiveSelectionBehavior = new InactiveSelectionBehavior(
                LabelsGrid );
        }

        internal void SetMainViewModel( MainWindowViewModel viewModel ) {
            mainViewModel = viewModel;
        }

        void OnDeleteClick( object sender, RoutedEventArgs args ) {
            try {
                // ToList takes a snapshot of the selection before any removal runs.
                var selectedViewModels =  LabelsGrid.SelectedItems.Cast<LabelViewModel>().ToList();

                EntityContext uiStorageUpdateSession =  storageUpdater.BeginTransaction();
                foreach(var viewModel in selectedViewModels ) {
                    uiStorageUpdateSession.Remove<Snippets.Storage.Entities.Models.Label>( viewModel.Key );
                }
                // Removals are applied together on Commit. Any exception is only logged, so the
                // user sees no error.
                uiStorageUpdateSession.Commit();
            } catch( Exception e ) {
                Logger.Error( e );
            }
        }

        void OnMergeClick( object sender, RoutedEventArgs args ) {
            try {
                var mergeParameters = new MergeLabelsParameters();
                // The first selected item becomes the target. With A, B and C selected, A is the
                // target and B and C are the sources.
                mergeParameters.TargetLabel = (LabelViewModel)LabelsGrid.SelectedItems[0];

                mergeParameters.SourceLabels =
                    LabelsGrid.SelectedItems.Cast<LabelViewModel>()
                        .Where( l => l != mergeParameters.TargetLabel ).ToList();

                mainViewModel.MergeLabelsCommand.Execute( mergeParameters );
            } catch( Exception e ) {
                Logger.Error( e );
            }
        }

        void OnSelectedCellsChanged( object sender, SelectedCellsChangedEventArgs args ) {
            DeleteButton.IsEnabled = LabelsGrid.SelectedItems.Count > 0;
            // A merge needs a target plus at least one source, so it needs two selected labels.
            MergeButton.IsEnabled = LabelsGrid.SelectedItems.Count > 1;
        }

        void OnClosed( object sender, EventArgs args ) {
            // This relies on OnLoaded having created the behavior.
            inactiveSelectionBehavior.Dispose();
        }
    }
}
