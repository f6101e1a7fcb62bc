using System;
using System.Linq;

///
/// A command that waits for the given distributor to finish and then opens the distributors screen
///
internal sealed class DistributorWatchCommand : CommandBase {

    private readonly string _distributorKey;
    private InstallStepBase _operation;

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
        ((System.Collections.Specialized.INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().Operations).CollectionChanged += this.Operations_CollectionChanged;
        // The distributor is kept so its Owner is still reachable after the list has emptied.
        this._operation = ServiceLocator.Resolve<DistributingFeature>().GetDistributor(this._distributorKey);
    }

    #endregion

    private void Operations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
        System.Collections.ObjectModel.ReadOnlyObservableCollection<InstallStepBase> operations = ServiceLocator.Resolve<DistributingFeature>().Operations;
        // Only an empty list counts as done; the handler unsubscribes itself so the screen opens
        // once per subscription.
        if (operations.Count == 0) {
            ((System.Collections.Specialized.INotifyCollectionChanged)operations).CollectionChanged -= this.Operations_CollectionChanged;
            if (this._operation != null && this._operation.Owner != null) {
                // The list empties on the installing thread; the window opens on the UI thread.
                ServiceLocator.CurrentApp().GetUiDispatcher().BeginInvoke(new Action(() => ServiceLocator.CurrentApp().GetMainViewModel().OpenDistributorsWindowCommand.Execute(this._operation.Owner)));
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
