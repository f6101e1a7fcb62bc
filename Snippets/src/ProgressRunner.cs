using System;

/// <summary>
/// Takes an installed add-in out of service before its file is replaced: an enabled add-in is
/// switched off in its target and unloaded, then it leaves the catalog and its AppDomain is
/// unloaded, which frees its file. With no add-in (a first install) there is nothing to do. Its
/// settings stay, so a new version of the same id comes back with them.
/// </summary>
internal sealed class ProgressRunner : ExecutableStepBase
{
	private readonly DistributorModel _distributor;
	private readonly DistributorCatalog _catalog;
	private readonly SettingsFileStore _settings;
	private readonly OperationHost _host;

	public ProgressRunner(DistributorModel distributor, DistributorCatalog catalog, SettingsFileStore settings, OperationHost host)
	{
		_distributor = distributor;
		_catalog = catalog;
		_settings = settings;
		_host = host;
	}

	/// <summary>
	/// The add-in is called directly on this step's thread rather than through its queue, so its
	/// AppDomain is unloaded only after the calls have returned.
	/// </summary>
	protected override void Execute()
	{
		NotifyProgress(0);
		if (_distributor == null)
		{
			NotifyProgress(100);
			return;
		}

		if (_settings.IsEnabled(_distributor))
		{
			_distributor.Host.Uninstall();
			_distributor.Host.Unload();
		}

		NotifyProgress(50);
		_catalog.Unmount(_distributor);
		NotifyProgress(100);
	}

	protected override void LogStart()
	{
		Logger.Log("Taking distributor \"{0}\" out of service.", _distributor == null ? null : _distributor.DistributorId);
	}
}
