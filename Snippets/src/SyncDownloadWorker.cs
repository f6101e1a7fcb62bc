using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.Sync.DataContracts;
using Snippets.Sync.HttpRequests;

/// <summary>
/// Brings the server's data into the local store through the sync StorageUpdater, which does not
/// hear of its own commits, so downloaded changes are not queued for upload again. The first run
/// takes the server's objects whole (licences and highlights present here are updated, others
/// added) and marks the first synchronization as done, which turns on the queuing of local edits;
/// every run then applies the change sets after the last one applied here.
/// </summary>
internal sealed class SyncDownloadWorker : QueueProcessorBase
{
	private readonly ISyncApi _api;
	private readonly StorageUpdater _storageUpdater;
	private readonly SyncTransport _syncQueue;
	private readonly RetryBackoff _retryBackoff;
	/// <summary>
	/// The wait the server asked for with its last reply, or null.
	/// </summary>
	private TimeSpan? _serverDelay;

	public SyncDownloadWorker(ISyncApi api, StorageUpdater storageUpdater, SyncTransport syncQueue)
	{
		_api = api;
		_storageUpdater = storageUpdater;
		_syncQueue = syncQueue;
		_retryBackoff = new RetryBackoff();
	}

	protected override TimeSpan RetryDelay
	{
		get { return _serverDelay ?? _retryBackoff.GetDelay(); }
	}

	protected override string Name
	{
		get { return "SynchronizationDownloadProcessor"; }
	}

	protected override void Log(string format, params object[] args)
	{
		Logger.Log(format, args);
	}

	protected override void ProcessQueue()
	{
		_serverDelay = null;
		try
		{
			// Local changes are uploaded first, so a download does not overwrite edits that still
			// wait in the queue.
			if (!_syncQueue.QueueEmpty)
			{
				_retryBackoff.MarkSucceeded();
				return;
			}

			var settings = ServiceLocator.Resolve<SettingsStore>();
			if (!settings.SyncIsFirstSynchronizationOccured)
			{
				ApplyAll();
				settings.SyncIsFirstSynchronizationOccured = true;
			}

			// With none applied yet all change sets are read; what the objects taken whole already
			// hold is not changed by applying them again.
			int lastKey = settings.SyncLastProcessedUpdateKey;
			TimeSpan? delay;
			var changeSets = _api.GetChangeSets(lastKey > 0 ? lastKey : (int?)null, out delay);
			if (changeSets.Count > 0)
			{
				Apply(changeSets);
				settings.SyncLastProcessedUpdateKey = changeSets.Max(changeSet => changeSet.ID);
			}

			settings.SyncLastSyncTime = UnixTimeConverter.ToUnixTime(DateTime.Now);
			_retryBackoff.MarkSucceeded();
			_serverDelay = delay;
		}
		catch (ServiceException ex)
		{
			Logger.Log(ex.Message);
			_retryBackoff.MarkRetryLater();
		}
		catch (ApiException ex)
		{
			Logger.Log(ex.Message);
			if (ex.GetApiError() != ApiErrorEnum.NotAuthenticated)
				_retryBackoff.MarkFailed();
		}
		catch (Exception ex)
		{
			Logger.Log("An unexpected exception occured in {0}. : {1}", Name, ex.Message);
			_retryBackoff.MarkFailed();
		}
	}

	/// <summary>
	/// What others refer to comes first: licences, highlights, labels, sidebar items (parent
	/// first), snippets.
	/// </summary>
	private void ApplyAll()
	{
		var repository = ServiceLocator.Resolve<LinkRepository>();
		var payload = new SyncPayload();
		payload.SetLicenseItems(_api.GetLicenses().ToArray());
		payload.SetHighlightItems(_api.GetHighlights().ToArray());
		payload.Labels = _api.GetLabels().ToArray();
		var sidebarItems = _api.GetSidebarItems();
		SidebarItemSorter.SortByParentDepth(sidebarItems);
		payload.SetSidebarItems(sidebarItems.ToArray());
		payload.Snippets = _api.GetSnippets().ToArray();

		Run(payload.GetLicenseItems(), (handler, license) =>
			{
				if (repository.Find<License>(license.Key) == null)
					handler.CreateLicense(license);
				else
					handler.UpdateLicense(license);
			});
		Run(payload.GetHighlightItems(), (handler, highlight) =>
			{
				if (repository.Find<Highlight>(highlight.Key) == null)
					handler.CreateHighlight(highlight);
				else
					handler.UpdateHighlight(highlight);
			});
		Run(payload.Labels, (handler, label) => handler.CreateLabel(label));
		Run(payload.GetSidebarItems(), (handler, item) => handler.CreateSidebarItem(item));
		Run(payload.Snippets, (handler, snippet) => handler.CreateSnippet(snippet));
	}

	/// <summary>
	/// What others refer to is created first (as in ApplyAll) and removed last.
	/// </summary>
	private void Apply(List<ChangeSetContract> changeSets)
	{
		var payload = new ChangeSetPayload();
		payload.SetLicenseUpserts(Upserts(changeSets, ItemKind.License));
		payload.SetHighlightUpserts(Upserts(changeSets, ItemKind.Highlight));
		payload.SetLabelUpserts(Upserts(changeSets, ItemKind.Label));
		var sidebarUpserts = Upserts(changeSets, ItemKind.SidebarItem).ToList();
		SidebarItemSorter.SortByParentDepth(sidebarUpserts);
		payload.SetSidebarUpserts(sidebarUpserts.ToArray());
		payload.SetSnippetUpserts(Upserts(changeSets, ItemKind.Snippet));
		payload.SetDeletedSnippetIds(DeletedKeys(changeSets, ItemKind.Snippet));
		payload.SetDeletedSidebarIds(DeletedKeys(changeSets, ItemKind.SidebarItem));
		payload.SetDeletedLabelIds(DeletedKeys(changeSets, ItemKind.Label));
		payload.SetDeletedHighlightIds(DeletedKeys(changeSets, ItemKind.Highlight));
		payload.SetDeletedLicenseIds(DeletedKeys(changeSets, ItemKind.License));

		Run(payload.GetLicenseUpserts(), (handler, changeSet) =>
			{
				if (changeSet.SyncAction == QueueOperation.Add)
					handler.CreateLicenseFromChangeSet(changeSet);
				else
					handler.UpdateLicenseFromChangeSet(changeSet);
			});
		Run(payload.GetHighlightUpserts(), (handler, changeSet) =>
			{
				if (changeSet.SyncAction == QueueOperation.Add)
					handler.CreateHighlightFromChangeSet(changeSet);
				else
					handler.ApplyHighlightChangeSet(changeSet);
			});
		Run(payload.GetLabelUpserts(), (handler, changeSet) =>
			{
				if (changeSet.SyncAction == QueueOperation.Add)
					handler.CreateLabelFromChangeSet(changeSet);
				else
					handler.UpdateLabelFromChangeSet(changeSet);
			});
		Run(payload.GetSidebarUpserts(), (handler, changeSet) =>
			{
				if (changeSet.SyncAction == QueueOperation.Add)
					handler.CreateSidebarItemFromChangeSet(changeSet);
				else
					handler.UpdateSidebarItemFromChangeSet(changeSet);
			});
		Run(payload.GetSnippetUpserts(), (handler, changeSet) =>
			{
				if (changeSet.SyncAction == QueueOperation.Add)
					handler.CreateSnippetFromChangeSet(changeSet);
				else
					handler.UpdateSnippetFromChangeSet(changeSet);
			});

		Run(payload.GetDeletedSnippetIds(), (handler, key) => handler.DeleteSnippet(key));
		Run(payload.GetDeletedSidebarIds(), (handler, key) => handler.DeleteSidebarItem(key));
		Run(payload.GetDeletedLabelIds(), (handler, key) => handler.DeleteLabel(key));
		Run(payload.GetDeletedHighlightIds(), (handler, key) => handler.DeleteHighlight(key));
		Run(payload.GetDeletedLicenseIds(), (handler, key) => handler.DeleteLicense(key));
	}

	/// <summary>
	/// Each change is committed on its own, so the next one finds what it refers to in the store.
	/// A change that cannot be applied is logged and skipped.
	/// </summary>
	private void Run<T>(IEnumerable<T> changes, Action<EntitySyncHandler, T> apply)
	{
		foreach (var change in changes)
		{
			var context = _storageUpdater.BeginTransaction();
			try
			{
				apply(new EntitySyncHandler(context), change);
				context.Commit();
			}
			catch (Exception ex)
			{
				Logger.Log("A downloaded change could not be applied: {0}", ex);
			}
		}
	}

	private static ChangeSetContract[] Upserts(IEnumerable<ChangeSetContract> changeSets, ItemKind kind)
	{
		return changeSets.Where(changeSet => changeSet.ObjectType == kind && changeSet.SyncAction != QueueOperation.Delete).ToArray();
	}

	private static string[] DeletedKeys(IEnumerable<ChangeSetContract> changeSets, ItemKind kind)
	{
		return changeSets.Where(changeSet => changeSet.ObjectType == kind && changeSet.SyncAction == QueueOperation.Delete)
			.Select(changeSet => changeSet.ObjectKey).ToArray();
	}
}
