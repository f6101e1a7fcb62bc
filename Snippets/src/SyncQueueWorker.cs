/*
 * Uploads queued sync changes to the online API one item at a time. Each pass of ProcessQueue
 * leases the next item from the transport, sends it through the API call chosen by its object type
 * and action, and commits the lease once that call returns; an exception rolls the lease back
 * instead. A RetryBackoff records each outcome and RetryDelay exposes the resulting wait: an
 * unbounded wait once the queue is empty, RetryLaterDelay when the service is unavailable, and
 * growing delays while calls keep failing.
 */
#region

using System;
using System.Collections.Generic;
using Snippets.Sync.DataContracts;
using Snippets.Sync.HttpRequests;
using Snippets.Sync.SyncQueueSerialization;

#endregion

internal sealed class SyncQueueWorker : QueueProcessorBase
{
	private readonly ISyncApi _api;
	private readonly SyncTransport _syncQueueDatabase;      //Where the sync commands are being enqueued
	/// <summary>
	/// Created per worker, so its failure streak belongs to this queue alone.
	/// </summary>
	private readonly RetryBackoff _retryBackoff;

	public SyncQueueWorker(ISyncApi api,
		SyncTransport syncQueueDatabase)
	{
		_api = api;
		_syncQueueDatabase = syncQueueDatabase;
		_retryBackoff = new RetryBackoff();
	}

	/// <summary>
	/// The wait is whatever the last Mark call on the backoff set; before any call it is
	/// SyncInterval.
	/// </summary>
	protected override TimeSpan RetryDelay
	{
		get { return _retryBackoff.GetDelay(); }
	}

	protected override string Name
	{
		get { return "SynchronizationQueueProcessor"; }
	}

	protected override void Log(string format, params object[] args)
	{
		Logger.Log(format, args);
	}

	protected override void ProcessQueue()
	{
		SyncQueueLease syncQueueItem = null;
		try
		{
			syncQueueItem = _syncQueueDatabase.NextOrNull();

			// A null lease means the queue is empty: the backoff switches to TimeSpan.MaxValue and
			// clears its failure streak.
			if (null == syncQueueItem)
			{
				_retryBackoff.MarkIdle();
				return;
			}
		}
		catch (Exception ex)
		{
			// The failure is only logged; the item stays null and control falls through to the
			// send attempt below.
			Logger.Log("Exception while trying to read next item from queue", ex);
		}

		//We have a queue item to process
		try
		{
			SendDistributorApiCall(syncQueueItem);
			_retryBackoff.MarkSucceeded();
			// The next item goes at once: one Enqueue adds several items and wakes during a pass
			// merge into one, so waiting SyncInterval here held queued items back. An empty queue
			// then waits for a wake-up.
			Wake();
		}

		//Server unavailable issue
		catch (ServiceException ex)
		{
			// Null is possible here when the read above threw.
			if (syncQueueItem != null)
				syncQueueItem.Rollback();

			Logger.Log(ex.Message);
			// Service unavailability waits RetryLaterDelay and resets the failure streak, so a
			// later connection failure starts again from FirstRetryDelay.
			_retryBackoff.MarkRetryLater();
		}

		//Failed connection issue
		catch (HttpClientException ex)
		{
			if (syncQueueItem != null)
				syncQueueItem.Rollback();

			Logger.Log(ex.Message);
			// Connection failures grow the wait: if FirstRetryDelay were 1 minute, consecutive
			// failures wait 1, 2, 4, 8 minutes until capped at MaxRetryDelay.
			_retryBackoff.MarkFailed();
		}

		catch (ApiException ex)
		{
			if (syncQueueItem != null)
				syncQueueItem.Rollback();

			Logger.Log(ex.Message);
			// NotAuthenticated leaves the backoff untouched, so the next pass uses whatever delay
			// the previous outcome set.
			if (ex.GetApiError() != ApiErrorEnum.NotAuthenticated)
				_retryBackoff.MarkFailed();
		}

		catch (Exception ex)
		{
			if (syncQueueItem != null)
				syncQueueItem.Rollback();

			// Also catches casts of deserialized data to the wrong contract type, counted as an
			// ordinary failure.
			Logger.Log("An unexpected exception occured in {0}. : {1}", Name, ex.Message);
			_retryBackoff.MarkFailed();
		}
	}

	/// <summary>
	/// Sends the distributor API call.
	/// </summary>
	/// <param name="item">Queue Item</param>
	private void SendDistributorApiCall(SyncQueueLease item)
	{
		//ItemTypeSnippet

		if (item.GetItem().ObjectType == ItemKind.Snippet && item.GetItem().Action == QueueOperation.Add)
		{
			Logger.Log("SendDistributorApiCall: Add Snippet");
			// Add calls have no local catch, so any ApiException, even ObjectNotFound, reaches
			// ProcessQueue and the item is rolled back.
			_api.PostSnippet((SnippetContract) SyncChangeSerializer.DeserializeChanges(item.GetItem().Data),
				item.GetItem().Timestamp);
			item.Commit();
		}
		else if (item.GetItem().ObjectType == ItemKind.Snippet && item.GetItem().Action == QueueOperation.UpdateFields)
		{
			Logger.Log("SendDistributorApiCall: UpdateFields of Snippet");
			try
			{
				_api.PostSnippetFieldEdit(item.GetItem().ObjectKey,
					(FieldEditActionContainer) SyncChangeSerializer.DeserializeChanges(item.GetItem().Data), item.GetItem().Timestamp);
			}
			catch (ApiException ex)
			{
				Logger.Log("SendDistributorApiCall: Snippet call failed");
				// ObjectNotFound is treated as done, so an edit to an object the server no longer
				// has is committed rather than rolled back.
				if (ex.GetApiError() != ApiErrorEnum.ObjectNotFound)
					throw;
			}

			item.Commit();
		}
		else if (item.GetItem().ObjectType == ItemKind.Snippet && item.GetItem().Action == QueueOperation.DeleteEntirely)
		{
			Logger.Log("SendDistributorApiCall: DeleteEntirely of Snippet");
			try
			{
				_api.DeleteSnippet(item.GetItem().ObjectKey, item.GetItem().Timestamp);
			}
			catch (ApiException ex)
			{
				Logger.Log("SendDistributorApiCall: Snippet call failed");
				// Deleting an object the server lacks counts as success, since the end state
				// already matches.
				if (ex.GetApiError() != ApiErrorEnum.ObjectNotFound)
					throw;
			}

			item.Commit();
		}

		//ItemTypeSidebarItem

		else if (item.GetItem().ObjectType == ItemKind.SidebarItem && item.GetItem().Action == QueueOperation.Add)
		{
			Logger.Log("SendDistributorApiCall: Add SidebarItem");
			_api.PostSidebarItem((SidebarItemContract) SyncChangeSerializer.DeserializeChanges(item.GetItem().Data),
				item.GetItem().Timestamp);
			// Commit comes only after the call returns, so a thrown call leaves the lease for
			// ProcessQueue to roll back.
			item.Commit();
		}
		else if (item.GetItem().ObjectType == ItemKind.SidebarItem && item.GetItem().Action == QueueOperation.UpdateFields)
		{
			Logger.Log("SendDistributorApiCall: UpdateFields of SidebarItem");
			try
			{
				_api.PostSidebarItemFieldEdit(item.GetItem().ObjectKey,
					(FieldEditActionContainer) SyncChangeSerializer.DeserializeChanges(item.GetItem().Data), item.GetItem().Timestamp);
			}
			catch (ApiException ex)
			{
				Logger.Log("SendDistributorApiCall: SidebarItem call failed");
				if (ex.GetApiError() != ApiErrorEnum.ObjectNotFound)
					throw;
			}

			item.Commit();
		}
		else if (item.GetItem().ObjectType == ItemKind.SidebarItem && item.GetItem().Action == QueueOperation.DeleteEntirely)
		{
			Logger.Log("SendDistributorApiCall: DeleteEntirely of SidebarItem");
			try
			{
				_api.DeleteSidebarItem(item.GetItem().ObjectKey, item.GetItem().Timestamp);
			}
			catch (ApiException ex)
			{
				Logger.Log("SendDistributorApiCall: SidebarItem call failed");
				if (ex.GetApiError() != ApiErrorEnum.ObjectNotFound)
					throw;
			}

			item.Commit();
		}

		//ItemTypeLabel

		else if (item.GetItem().ObjectType == ItemKind.Label && item.GetItem().Action == QueueOperation.Add)
		{
			Logger.Log("SendDistributorApiCall: Add Label");
			_api.PostLabel((LabelContract) SyncChangeSerializer.DeserializeChanges(item.GetItem().Data),
				item.GetItem().Timestamp);
			item.Commit();
		}
		else if (item.GetItem().ObjectType == ItemKind.Label && item.GetItem().Action == QueueOperation.UpdateFields)
		{
			Logger.Log("SendDistributorApiCall: UpdateFields of Label");
			try
			{
				_api.PostLabelFieldEdit(item.GetItem().ObjectKey,
					(FieldEditActionContainer) SyncChangeSerializer.DeserializeChanges(item.GetItem().Data), item.GetItem().Timestamp);
			}
			catch (ApiException ex)
			{
				Logger.Log("SendDistributorApiCall: Label call failed");
				if (ex.GetApiError() != ApiErrorEnum.ObjectNotFound)
					throw;
			}

			item.Commit();
		}
		else if (item.GetItem().ObjectType == ItemKind.Label && item.GetItem().Action == QueueOperation.DeleteEntirely)
		{
			Logger.Log("SendDistributorApiCall: DeleteEntirely of Label");
			try
			{
				_api.DeleteLabel(item.GetItem().ObjectKey, item.GetItem().Timestamp);
			}
			catch (ApiException ex)
			{
				Logger.Log("SendDistributorApiCall: Label call failed");
				if (ex.GetApiError() != ApiErrorEnum.ObjectNotFound)
					throw;
			}

			item.Commit();
		}

		//ItemTypeHighlight

		else if (item.GetItem().ObjectType == ItemKind.Highlight && item.GetItem().Action == QueueOperation.UpdateFields)
		{
			// Highlights have only this field-edit upload; every other highlight action reaches
			// the final branch.
			Logger.Log("SendDistributorApiCall: UpdateFields for Distributor itself");
			try
			{
				_api.PostHighlightFieldEdit(item.GetItem().ObjectKey,
					(FieldEditActionContainer) SyncChangeSerializer.DeserializeChanges(item.GetItem().Data), item.GetItem().Timestamp);
			}
			catch (ApiException ex)
			{
				Logger.Log("SendDistributorApiCall: Highlight call failed");
				if (ex.GetApiError() != ApiErrorEnum.ObjectNotFound)
					throw;
			}

			item.Commit();
		}

		// Licences, new highlights and highlight deletes have no upload call: dropped, so the queue
		// goes on.
		else
		{
			Logger.Log("SendDistributorApiCall: no call for {0} {1}, dropped", item.GetItem().Action, item.GetItem().ObjectType);
			item.Commit();
		}
	}
}
