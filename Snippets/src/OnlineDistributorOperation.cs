/*
 * Installs or updates one distributor from a download URL by chaining four asynchronous stages:
 * download, zip extraction, a ProgressRunner over any already imported distributor with the same
 * id, and a DistributorInstaller. Each stage's finish callback disposes that stage. On error it
 * releases the name lock and passes the error to RaiseProgress. Otherwise it builds and starts the
 * next stage and reports ProgressStep 1 to 4, matching StepCount. The lock on Name is taken in
 * StartInstall and released once on every path after that.
 */
using System;
using System.Linq;
using Snippets.Distributing.Updates;

internal sealed class OnlineDistributorOperation : InstallStepBase
{
	private readonly Uri _downloadUri;

	private BinaryDownloader _downloader;
	private ZipExtractStep _extractor;
	private ProgressRunner _runner;
	private DistributorInstaller _installer;

	private string _distributorPath;
	private bool _wasEnabled;
	private string _name;
	private string _description;
	private Version _version;

	public OnlineDistributorOperation(DistributorCatalog catalog, OperationHost host, SettingsFileStore settings, LockedKeySet locks, string cacheDirectory, OnlineDistributor distribution)
		: base(catalog, host, settings, locks, cacheDirectory)
	{
		// Throws from the constructor if DownloadUrl is null or is not an absolute URI.
		_downloadUri = new Uri(distribution.DownloadUrl);

		Name = distribution.DistributorId;
		Description = distribution.DisplayName;
		Version = distribution.Version;
	}

	public sealed override string Name
	{
		get { return _name; }
		protected set { _name = value; }
	}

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
		get { return 4; }
	}

	public void StartInstall()
	{
		// If the id is already locked, only ReportStart runs and no stage begins. The lock was not
		// taken here, so nothing releases it.
		if (!locks.TryAcquire(Name))
		{
			ReportStart();
		}
		else
		{
			_downloader = new BinaryDownloader(_downloadUri);
			_downloader.Subscribe(new Action<int>(ReportSubProgress));
			_downloader.Subscribe(new Action<string>(DownloaderOnFinish));
			ProgressStep(1);
			RaiseCompleted();
			_downloader.Start();
		}
	}

	private void DownloaderOnFinish(string error)
	{
		var archive = _downloader.GetData();
		_downloader.Dispose();

		if (!string.IsNullOrEmpty(error))
		{
			locks.Release(Name);
			RaiseProgress(error);
			return;
		}

		_extractor = new ZipExtractStep(archive);
		_extractor.Subscribe(new Action<int>(ReportSubProgress));
		_extractor.Subscribe(new Action<string>(ExtractorOnFinish));
		ProgressStep(2);
		SubProgress(null);
		RaiseCompleted();
		_extractor.Start();
	}

	private void ExtractorOnFinish(string error)
	{
		_distributorPath = _extractor.ExtractedPath();
		_extractor.Dispose();

		if (!string.IsNullOrEmpty(error))
		{
			locks.Release(Name);
			RaiseProgress(error);
			return;
		}

		var existing = catalog.Imports.FirstOrDefault(d => d.DistributorId == Name);
		// True only when a distributor with this id is already imported and enabled. For example,
		// with no matching import it is false. The value is passed on to the installer.
		_wasEnabled = existing != null && settings.IsEnabled(existing);

		_runner = new ProgressRunner(existing, catalog, settings, host);
		_runner.Subscribe(new Action<int>(ReportSubProgress));
		_runner.Subscribe(new Action<string>(RunnerOnFinish));
		ProgressStep(3);
		SubProgress(null);
		RaiseCompleted();
		_runner.Start();
	}

	private void RunnerOnFinish(string error)
	{
		_runner.Dispose();

		if (!string.IsNullOrEmpty(error))
		{
			locks.Release(Name);
			RaiseProgress(error);
			return;
		}

		_installer = new DistributorInstaller(_distributorPath, cacheDirectory, Name, Version, _wasEnabled, catalog, host);
		_installer.Subscribe(new Action<int>(ReportSubProgress));
		_installer.Subscribe(new Action<string>(InstallerOnFinish));
		ProgressStep(4);
		SubProgress(null);
		RaiseCompleted();
		_installer.Start();
	}

	private void InstallerOnFinish(string error)
	{
		var distributor = _installer.GetInstalledDistributor();
		_installer.Dispose();
		// Released before the error check, so both success and failure free the id.
		locks.Release(Name);

		if (!string.IsNullOrEmpty(error))
		{
			RaiseProgress(error);
			return;
		}

		// Owner is set only on success.
		Owner = distributor;
		RaiseProgress(null);
	}
}
