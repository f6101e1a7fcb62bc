/*
 * Three commands each hold one DistributorViewModel and, on Execute, pass its Model to one method
 * of the DistributingFeature resolved from ServiceLocator: DisableSnippet, EnableSnippet or
 * UninstallSnippet. All three share one CanExecute rule. A command is enabled only while no entry
 * in the feature's Operations has the same Version as the view model's GetVersion().
 */
using System;
using System.Linq;
using Snippets.UI.ViewModels.Distributing;

internal sealed class DistributeCommand : CommandBase
{
    private readonly DistributorViewModel dvm;
    public DistributeCommand(DistributorViewModel dvm) { this.dvm = dvm; }
    /// <summary>
    /// The feature is resolved again on every query. With Operations empty, All returns true, so
    /// the command is enabled.
    /// </summary>
    public override bool CanExecute(object parameter) { return ServiceLocator.Resolve<DistributingFeature>().Operations.All(c => c.Version != this.dvm.GetVersion()); }
    public override void Execute(object parameter) { ServiceLocator.Resolve<DistributingFeature>().DisableSnippet(this.dvm.Model); }
}

internal sealed class RevokeDistributionCommand : CommandBase
{
    private readonly DistributorViewModel dvm;
    public RevokeDistributionCommand(DistributorViewModel dvm) { this.dvm = dvm; }
    public override bool CanExecute(object parameter) { return ServiceLocator.Resolve<DistributingFeature>().Operations.All(c => c.Version != this.dvm.GetVersion()); }
    public override void Execute(object parameter) { ServiceLocator.Resolve<DistributingFeature>().EnableSnippet(this.dvm.Model); }
}

internal sealed class ArchiveDistributionCommand : CommandBase
{
    private readonly DistributorViewModel dvm;
    public ArchiveDistributionCommand(DistributorViewModel dvm) { this.dvm = dvm; }
    public override bool CanExecute(object parameter) { return ServiceLocator.Resolve<DistributingFeature>().Operations.All(c => c.Version != this.dvm.GetVersion()); }
    /// <summary>
    /// This uninstalls the view model's add-in.
    /// </summary>
    public override void Execute(object parameter) { ServiceLocator.Resolve<DistributingFeature>().UninstallSnippet(this.dvm.Model); }
}
