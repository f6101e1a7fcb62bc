/// <summary>
/// The distributor host process, started with the program and ended with it (registered as
/// <see cref="DistributorInstallerService"/>).
/// </summary>
internal interface IDistributorInstallerService
{
	void StartHostProcess();

	void KillVMHostProcess();
}
