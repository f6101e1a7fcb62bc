using System;
using System.IO;
using System.Linq;

/// <summary>
/// Installs an add-in from a package file: a zip whose first entry is the add-in, as the gallery
/// serves it. The add-in's id, version and display name are read from the unpacked file. The
/// operation keeps the package path as its name; it locks on the add-in's id, like the gallery
/// install.
/// </summary>
internal sealed class LocalInstallation : InstallStepBase
{
	private readonly string _path;

	private ZipExtractStep _extractor;
	private ProgressRunner _runner;
	private DistributorInstaller _installer;

	private string _distributorId;
	private string _distributorPath;
	private bool _wasEnabled;
	private string _name;
	private string _description;
	private Version _version;

	public LocalInstallation(DistributorCatalog catalog, OperationHost host, SettingsFileStore settings, LockedKeySet locks, string cacheDirectory, string path)
		: base(catalog, host, settings, locks, cacheDirectory)
	{
		_path = path;
		Name = path;
		Description = Path.GetFileName(path);
	}

	public sealed override string Name
	{
		get { return _name; }
		protected set { _name = value; }
	}

	/// <summary>
	/// The package's file name, then the add-in's display name once it is unpacked.
	/// </summary>
	public sealed override string Description
	{
		get { return _description; }
		protected set { _description = value; }
	}

	public sealed override Version Version
	{
		get { return _version; }
		protected set { _version = value; }
	}

	public override int StepCount
	{
		get { return 3; }
	}

	/// <summary>
	/// What the progress window shows for this installation.
	/// </summary>
	public string TitleString()
	{
		return Description;
	}

	public void Begin()
	{
		byte[] package;
		try
		{
			package = File.ReadAllBytes(_path);
		}
		catch (Exception e)
		{
			RaiseProgress(e.Message);
			return;
		}

		_extractor = new ZipExtractStep(package);
		_extractor.Subscribe(new Action<int>(ReportSubProgress));
		_extractor.Subscribe(new Action<string>(ExtractorOnFinish));
		ProgressStep(1);
		RaiseCompleted();
		_extractor.Start();
	}

	private void ExtractorOnFinish(string error)
	{
		_distributorPath = _extractor.ExtractedPath();
		_extractor.Dispose();

		if (!string.IsNullOrEmpty(error))
		{
			RaiseProgress(error);
			return;
		}

		var probe = catalog.ProbeDistributor(_distributorPath);
		if (probe == null)
		{
			RaiseProgress(string.Format("\"{0}\" holds no distributor.", _path));
			return;
		}

		_distributorId = probe.DistributorId;
		Version = probe.Version;
		Description = probe.DisplayName;

		if (!locks.TryAcquire(_distributorId))
		{
			ReportStart();
			return;
		}

		var existing = catalog.Imports.FirstOrDefault(d => d.DistributorId == _distributorId);
		_wasEnabled = existing != null && settings.IsEnabled(existing);

		_runner = new ProgressRunner(existing, catalog, settings, host);
		_runner.Subscribe(new Action<int>(ReportSubProgress));
		_runner.Subscribe(new Action<string>(RunnerOnFinish));
		ProgressStep(2);
		SubProgress(null);
		RaiseCompleted();
		_runner.Start();
	}

	private void RunnerOnFinish(string error)
	{
		_runner.Dispose();

		if (!string.IsNullOrEmpty(error))
		{
			locks.Release(_distributorId);
			RaiseProgress(error);
			return;
		}

		_installer = new DistributorInstaller(_distributorPath, cacheDirectory, _distributorId, Version, _wasEnabled, catalog, host);
		_installer.Subscribe(new Action<int>(ReportSubProgress));
		_installer.Subscribe(new Action<string>(InstallerOnFinish));
		ProgressStep(3);
		SubProgress(null);
		RaiseCompleted();
		_installer.Start();
	}

	private void InstallerOnFinish(string error)
	{
		var distributor = _installer.GetInstalledDistributor();
		_installer.Dispose();
		locks.Release(_distributorId);

		if (!string.IsNullOrEmpty(error))
		{
			RaiseProgress(error);
			return;
		}

		Owner = distributor;
		RaiseProgress(null);
	}
}
