/*
 * Wires the sync pieces together: Start builds one storage updater and one API client, hands them
 * with the shared transport queue to a download worker, an upload queue worker and a queue
 * builder, then hooks app exit, setting changes and queue additions. Settings decide what runs:
 * the builder subscribes once the first synchronization has occurred, the queue worker needs sync
 * enabled, and the download worker also runs when no account exists. Stop undoes the hooks and
 * stops the workers, so it needs a prior Start.
 */
#region Using Directives

using System;

#endregion

/// <summary>
/// Sets up the synchronization with the online service and starts or stops it as the settings change.
/// </summary>
internal sealed class SyncBootstrapper : UserInfoProvider
{
	#region State Variables

	private StorageUpdater _storageUpdater;
	private ISyncApi _api;
	private SyncDownloadWorker _downloadWorker;
	private SyncQueueWorker _queueWorker;
	private SyncQueueBuilder _queueBuilder;

	#endregion

	#region Construction, Destruction

	public void Start()
	{
		_storageUpdater = ServiceLocator.Resolve<LinkRepository>().CreateUpdater(false);

		//Setup the backend queue
		_api = new SyncApiClient(ClientSettings.Default);
		var tokenProvider = new SessionTokenProvider(_api, DialogService.GetInstance());
		_api.SetRequestFactory(tokenProvider);
		// ServiceLocator caches one instance per type, so all three workers share the same
		// SyncTransport.
		_downloadWorker = new SyncDownloadWorker(_api, _storageUpdater, ServiceLocator.Resolve<SyncTransport>());
		_queueWorker = new SyncQueueWorker(_api, ServiceLocator.Resolve<SyncTransport>());
		_queueBuilder = new SyncQueueBuilder(_storageUpdater, ServiceLocator.Resolve<SyncTransport>());

		if (ServiceLocator.Resolve<SettingsStore>().SyncIsFirstSynchronizationOccured)
			_queueBuilder.Subscribe();

		//Setup event handlers
		ServiceLocator.CurrentApp().AddExitHandler(WakeWorkers);
		ServiceLocator.Resolve<SettingsStore>().FieldUpdated += OnSettingChanged;
		ServiceLocator.Resolve<SyncTransport>().ItemAdded += OnQueueChanged;

		//If synchronization is enabled then start it now.
		if (ServiceLocator.Resolve<SettingsStore>().SyncIsEnabled)
			_queueWorker.Start();
		// With sync disabled and no account, the download worker still starts while the queue
		// worker stays stopped.
		if (ServiceLocator.Resolve<SettingsStore>().SyncIsEnabled || !ServiceLocator.Resolve<SettingsStore>().HasAccount())
			_downloadWorker.Start();
	}

	public void Stop()
	{
		//Halt notifications
		_queueBuilder.Unsubscribe();
		_queueBuilder.Dispose();
		ServiceLocator.CurrentApp().RemoveExitHandler(WakeWorkers);
		ServiceLocator.Resolve<SettingsStore>().FieldUpdated -= OnSettingChanged;
		ServiceLocator.Resolve<SyncTransport>().ItemAdded -= OnQueueChanged;
		ServiceLocator.Resolve<LinkRepository>().ReleaseUpdater(_storageUpdater);

		//Destroy the backend queue
		_downloadWorker.Stop();
		_queueWorker.Stop();
	}

	public ISyncApi Api
	{
		get { return _api; }
	}

	public ISyncApi __n41365dfbf7cb443bd91c1e7d()
	{
		return _api;
	}

	#endregion
	#region Event Handling

	private void WakeWorkers()
	{
		_queueWorker.Wake();
		_downloadWorker.Wake();
	}

	private void OnSettingChanged(SettingKey key)
	{
		// Toggling sync starts or stops both workers together, so turning it on starts the
		// download worker whatever the account state.
		if (key == SettingKey.Sync_IsEnabled)
		{
			if (ServiceLocator.Resolve<SettingsStore>().SyncIsEnabled)
			{
				_queueWorker.Start();
				_downloadWorker.Start();
				return;
			}
			_queueWorker.Stop();
			_downloadWorker.Stop();
			return;
		}
		if (key == SettingKey.Sync_IsFirstSynchronizationOccured)
		{
			_queueBuilder.Subscribe();
		}
	}

	private void OnQueueChanged()
	{
		// Additions wake the worker only when it is running and the first synchronization has
		// occurred; otherwise the item stays queued without a wake-up.
		if (ServiceLocator.Resolve<SettingsStore>().SyncIsFirstSynchronizationOccured && _queueWorker.IsRunning())
		{
			_queueWorker.Wake();
		}
	}

	#endregion
}
