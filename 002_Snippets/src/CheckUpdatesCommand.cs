using Snippets.UI.ViewModels.Distributing;

/// <summary>
/// Installs the gallery's newer version of an installed add-in.
/// </summary>
internal sealed class CheckUpdatesCommand : CommandBase
{
    private readonly DistributorViewModel dvm;
    public CheckUpdatesCommand(DistributorViewModel dvm) { this.dvm = dvm; }
    public override bool CanExecute(object parameter) { return this.dvm.IsUpdateCommandAvailable; }
    public override void Execute(object parameter) { ServiceLocator.Resolve<DistributingFeature>().CreateOnlineUpdate(this.dvm.Model.DistributorId); }
}
