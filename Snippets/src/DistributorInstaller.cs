using System;
using System.IO;

/// <summary>
/// Places an add-in file into the mount folder as "{id}.dll", mounts it in the catalog and, if the
/// version it replaces was switched on, switches the new one on in its target.
/// </summary>
internal sealed class DistributorInstaller : ExecutableStepBase
{
	private readonly string _distributorPath;
	private readonly string _cacheDirectory;
	private readonly string _distributorId;
	private readonly Version _version;
	private readonly bool _wasEnabled;
	private readonly DistributorCatalog _catalog;
	private readonly OperationHost _host;
	private DistributorModel _installed;

	/// <param name="distributorPath">The add-in file (a temporary file, removed once copied).</param>
	/// <param name="cacheDirectory">The folder the catalog mounts from.</param>
	public DistributorInstaller(string distributorPath, string cacheDirectory, string distributorId, Version version, bool wasEnabled, DistributorCatalog catalog, OperationHost host)
	{
		_distributorPath = distributorPath;
		_cacheDirectory = cacheDirectory;
		_distributorId = distributorId;
		_version = version;
		_wasEnabled = wasEnabled;
		_catalog = catalog;
		_host = host;
	}

	/// <summary>
	/// The mounted add-in; null until installed.
	/// </summary>
	public DistributorModel GetInstalledDistributor()
	{
		return _installed;
	}

	protected override void Execute()
	{
		NotifyProgress(0);
		string target = Path.Combine(_cacheDirectory, _distributorId + ".dll");
		File.Copy(_distributorPath, target, true);
		File.Delete(_distributorPath);
		NotifyProgress(50);

		var installed = _catalog.Mount(target);
		if (installed == null)
			throw new InvalidOperationException(string.Format("\"{0}\" is no distributor.", target));

		if (_wasEnabled)
			_host.Install(installed);
		_installed = installed;
		NotifyProgress(100);
	}

	protected override void LogStart()
	{
		Logger.Log("Installing distributor \"{0}\" V{1} from \"{2}\".", _distributorId, _version, _distributorPath);
	}
}
