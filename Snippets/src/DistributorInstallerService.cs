/// <summary>
/// Starts and ends the distributor host process. Nothing in the program names that process, its file
/// or what it does: add-ins run in AppDomains of this process (<see cref="DistributorCatalog"/>), so
/// both calls do nothing.
/// </summary>
internal sealed class DistributorInstallerService : DistributorUninstallService, IDistributorInstallerService
{
	public void StartHostProcess()
	{
	}

	public void KillVMHostProcess()
	{
	}
}
