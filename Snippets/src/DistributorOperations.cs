/*
 * Starts install operations of three kinds, keeps each one in an observable list while it runs,
 * and drops it when it reports completion. Every operation gets the same catalog, host, settings
 * and cache directory, plus one LockedKeySet owned by this instance. Each factory method does
 * three things before starting the operation: it subscribes a completion handler and adds the
 * operation to the list. The handler shows any error in an alert, unsubscribes itself and removes
 * the operation from the list.
 */
using System;
using System.Collections.ObjectModel;
using Snippets.Distributing.Updates;

/// <summary>
/// Controls install operations.
/// </summary>
internal sealed class DistributorOperations
{
	private readonly DistributorCatalog _distributors;
	private readonly OperationHost _host;
	private readonly SettingsFileStore _settings;
	private readonly string _cacheDirectory;
	/// <summary>
	/// Created here and handed to every operation, so all operations started through this instance
	/// share one set of held keys.
	/// </summary>
	private readonly LockedKeySet _locks;

	private readonly ObservableCollection<InstallStepBase> _operations;
	private ReadOnlyObservableCollection<InstallStepBase> _roperations;

	public DistributorOperations(DistributorCatalog distributors, OperationHost host, SettingsFileStore settings, string cacheDirectory)
	{
		_distributors = distributors;
		_host = host;
		_settings = settings;
		_cacheDirectory = cacheDirectory;
		_locks = new LockedKeySet();

		_operations = new ObservableCollection<InstallStepBase>();
		// Read-only wrapper over _operations, so callers see adds and removes but cannot change
		// the list themselves.
		Operations = new ReadOnlyObservableCollection<InstallStepBase>(_operations);
	}

	/// <summary>
	/// Gets the active operations.
	/// </summary>
	public ReadOnlyObservableCollection<InstallStepBase> Operations
	{
		get { return _roperations; }
		private set { _roperations = value; }
	}

	/// <summary>
	/// Provides an installation for the given file.
	/// </summary>
	public LocalInstallation CreateSnippetOperation(string path)
	{
		var operation = new LocalInstallation(_distributors, _host, _settings, _locks, _cacheDirectory, path);
		// The listener and the list entry are in place before Begin, so a completion raised during
		// Begin still finds the entry to remove.
		operation.AddCompletedListener(HandleFinish);
		_operations.Add(operation);
		operation.Begin();
		return operation;
	}

	/// <summary>
	/// Provides an update operation for the given distributor.
	/// </summary>
	public OnlineDistributorOperation CreateOnlineUpdate(OnlineDistributor distributor)
	{
		var operation = new OnlineDistributorOperation(_distributors, _host, _settings, _locks, _cacheDirectory, distributor);
		operation.AddCompletedListener(HandleFinish);
		_operations.Add(operation);
		operation.StartInstall();
		return operation;
	}

	/// <summary>
	/// Completion handler shared by snippet and online operations. A null or empty error means
	/// success, and then the operation is only removed.
	/// </summary>
	private void HandleFinish(InstallStepBase operation, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Logger.Write("Progressing finished with an error: {0}.", error);
			DialogService.GetInstance().ShowTextAlert(string.Format(StringTable.Get(-644047823), error));
		}

		operation.RemoveCompletedListener(HandleFinish);
		_operations.Remove(operation);
	}

	/// <summary>
	/// Starts an install step for the given distributor.
	/// </summary>
	public void StartDistributorOperation(DistributorModel distributor)
	{
		var operation = new InstallStep(_distributors, _host, _settings, _locks, _cacheDirectory, distributor);
		operation.AddCompletedListener(HandleInstallFinish);
		_operations.Add(operation);
		operation.Start();
	}

	private void HandleInstallFinish(InstallStepBase operation, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Logger.Write(StringTable.Get(-644047388), error);
			DialogService.GetInstance().ShowTextAlert(string.Format(StringTable.Get(-644047441), error));
		}

		operation.RemoveCompletedListener(HandleInstallFinish);
		_operations.Remove(operation);
	}

	/// <summary>
	/// Throws NullReferenceException on a null path. EndsWith(string) uses the current culture's
	/// comparison by default.
	/// </summary>
	public static bool IsDistributorFile(string path)
	{
		return path.EndsWith(StringTable.Get(-644047549));
	}
}
