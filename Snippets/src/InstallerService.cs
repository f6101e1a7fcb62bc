/// <summary>
/// App calls this at start, then copies the distributor resources into the user's redist folders
/// itself. Nothing in the program names an installer file besides those resources, so there is
/// nothing to copy here.
/// </summary>
internal sealed class InstallerService : IInstallerService
{
	public void CopyInstallersToRedistFolders()
	{
	}
}
