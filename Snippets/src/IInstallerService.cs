/// <summary>
/// Prepares the user's redist folders at start (registered as <see cref="InstallerService"/>).
/// </summary>
internal interface IInstallerService
{
	void CopyInstallersToRedistFolders();
}
