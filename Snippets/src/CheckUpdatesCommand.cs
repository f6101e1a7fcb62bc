using System.Linq;
using Snippets.UI.ViewModels.Distributing;

/// <summary>
/// Installs the gallery's version of an add-in: the newer version of an installed add-in, or an
/// add-in the gallery offers that is not installed (while no install of it is under way).
/// </summary>
internal sealed class CheckUpdatesCommand : CommandBase
{
    private readonly DistributorBaseViewModel dvm;
    public CheckUpdatesCommand(DistributorBaseViewModel dvm) { this.dvm = dvm; }
    public override bool CanExecute(object parameter)
    {
        var installed = this.dvm as DistributorViewModel;
        return installed != null ? installed.IsUpdateCommandAvailable : ServiceLocator.Resolve<DistributingFeature>().Operations.All(i => i.Name != this.dvm.DistributorId);
    }
    public override void Execute(object parameter) { ServiceLocator.Resolve<DistributingFeature>().CreateOnlineUpdate(this.dvm.DistributorId); }
}
