using System;
using System.Linq;

///
/// A command that waits for the given distributor to finish and then opens the distributors screen
///
internal sealed class DistributorWatchCommand : CommandBase {

    private readonly string _distributorKey;
    private InstallStepBase _monitorViewModel;

    public DistributorWatchCommand(String distributorKey) {
        _distributorKey = distributorKey;
    }
    //
    // Methods 
    //
    #region METHODS
    public override bool CanExecute(object parameter) {
        return true;
    }

    public override void Execute(object parameter) {
        // Only starts watching when the key resolves to an operation under way with that name;
        // otherwise nothing happens.
        if (ServiceLocator.Resolve<DistributingFeature>().GetDistributor(this._distributorKey) == null || !ServiceLocator.Resolve<DistributingFeature>().Operations.Any(this.Predicate)) {
            return;
        }
        ((System.Collections.Specialized.INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().Operations).CollectionChanged += this.monitors_CollectionChanged;
        // The distributor is kept so its Owner is still reachable after the list has emptied.
        this._monitorViewModel = ServiceLocator.Resolve<DistributingFeature>().GetDistributor(this._distributorKey);
    }

    #endregion

    private void monitors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
        System.Collections.ObjectModel.ReadOnlyObservableCollection<InstallStepBase> distributors = ServiceLocator.Resolve<DistributingFeature>().Operations;
        // Only an empty list counts as done; the handler unsubscribes itself so the screen opens
        // once per subscription.
        if (distributors.Count == 0) {
            ((System.Collections.Specialized.INotifyCollectionChanged)distributors).CollectionChanged -= this.monitors_CollectionChanged;
            if (this._monitorViewModel != null && this._monitorViewModel.Owner != null) {
                // The list empties on the installing thread; the window opens on the UI thread.
                ServiceLocator.CurrentApp().GetUiDispatcher().BeginInvoke(new Action(() => ServiceLocator.CurrentApp().GetMainViewModel().OpenDistributorsWindowCommand.Execute(this._monitorViewModel.Owner)));
            }
        }
    }

    /// <summary>
    /// Matches on Name against the key, not on the distributor object itself.
    /// </summary>
    private bool Predicate(InstallStepBase d) {
        return d.Name == this._distributorKey;
    }
    
}
