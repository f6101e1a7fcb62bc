/*
 * Keeps the sync queue in the data store and hands out one item at a time. NextOrNull moves the
 * entries of objects with pending links to the front, then leases the front item and records its
 * ID in _lockId. Commit deletes that row and raises QueueCleared when nothing is left; Rollback
 * only clears _lockId, so the item stays queued. Initialize must run before any other member,
 * because it sets _storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Database.SnippetsDatabase;
using Snippets.Storage.SyncQueue;

/// <summary>
/// Handle on one leased item; Commit and Rollback call back into the manager that issued it.
/// </summary>
internal sealed class SyncQueueLease
{
	public SyncQueueLease(SyncQueueItem item, Action onSuccess, Action onFail)
	{
		SetItem(item);

		_onSuccess = onSuccess;
		_onFail = onFail;
	}

	private SyncQueueItem _item;

	public SyncQueueItem GetItem()
	{
		return _item;
	}

	private void SetItem(SyncQueueItem item)
	{
		_item = item;
	}

	private readonly Action _onSuccess;
	private readonly Action _onFail;

	public void Commit()
	{
		_onSuccess();
	}

	public void Rollback()
	{
		_onFail();
	}
}

internal sealed class SyncQueueManager : SyncTransport
{
	private IDataStore _storage;
	private readonly object _lockObject = new object();
	/// <summary>
	/// ID of the leased row, or null when no lease is open; there is one for the whole manager.
	/// </summary>
	private long? _lockId;

	public SyncQueueManager()
	{
	}

	#region Overrides

	/// <summary>
	/// Resets _lockId, dropping any lease still open.
	/// </summary>
	public void Initialize()
	{
		_storage = ServiceLocator.Resolve<IDataStore>();
		_lockId = null;
	}

	public event Action ItemAdded;

	public event Action QueueCleared;

	/// <summary>
	/// Items are written in a single command before ItemAdded fires; this does not take the lock.
	/// </summary>
	public void Enqueue(params SyncQueueItem[] items)
	{
		_storage.ExecuteCommands(new[] { new ApiCall(UpdateCommands.AddToSyncQueue, items)});
		this.RaiseItemAdded();
	}

	public SyncQueueLease NextOrNull()
	{
		try
		{
			lock (_lockObject)
			{
				// An empty queue returns null without raising QueueCleared.
				if (NoItemsLeft())
					return null;

				AddCreatesBeforeLinks();

				// Emptiness is checked a second time after the reorder, and only here does an
				// empty queue raise QueueCleared.
				if (NoItemsLeft())
				{
					RaiseQueueCleared();
					return null;
				}

				// Single throws unless exactly one row comes back; the catch below then clears
				// _lockId.
				var item =
					_storage.QueryCommand<SyncQueueItem>(UpdateCommands.SelectSingleSyncItem).Single();
				_lockId = item.ID;
				return new SyncQueueLease(item, CommitLease, ReleaseLease);
			}
		}
		catch
		{
			_lockId = null;
			throw;
		}
	}

	public bool QueueEmpty
	{
		get
		{
			lock (_lockObject)
			{
				return NoItemsLeft();
			}
		}
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Deletes the row whose ID is in _lockId, not the lease's own item. The finally block clears
	/// _lockId even if the delete throws.
	/// </summary>
	private void CommitLease()
	{
		try
		{
			bool queueCleared;
			lock (_lockObject)
			{
				if (_lockId != null)
				{
					_storage.ExecuteCommands(new[] { new ApiCall(UpdateCommands.DeleteSyncItemById,
					                                              new ValueBox<long>(_lockId.Value)) });
				}
				queueCleared = NoItemsLeft();
			}
			// The event is raised outside the lock, so handlers may call back into the manager.
			if (queueCleared)
			{
				RaiseQueueCleared();
			}
		}
		finally
		{
			ReleaseLease();
		}
	}

	/// <summary>
	/// Rollback goes here as well; the item stays in the queue.
	/// </summary>
	private void ReleaseLease()
	{
		_lockId = null;
	}

	private void RaiseQueueCleared()
	{
		if (QueueCleared != null)
		{
			QueueCleared();
		}
	}

	private void RaiseItemAdded()
	{
		if (ItemAdded != null)
		{
			ItemAdded();
		}
	}

	private bool NoItemsLeft()
	{
		return _storage.QueryCommand<long>(UpdateCommands.SelectSyncQueueItemsCount).Single() == 0;
	}

	/// <summary>
	/// Groups the queued items by ObjectKey. For a key that has a Link entry and a Create entry,
	/// every entry of that key is moved, links included; without a Create, only the non-link
	/// entries are moved. Example: a key with Create 5 and Link 9 moves both; a key with Edit 3 and
	/// Link 4 moves only 3.
	/// </summary>
	private void AddCreatesBeforeLinks()
	{
		var items = _storage.QueryCommand<SyncQueueItem>(UpdateCommands.GetAllSyncQueueItems).ToList();

		var queueContainedKeys = new HashSet<string>();
		foreach (var item in items)
		{
			queueContainedKeys.Add(item.ObjectKey);
		}

		var idsToMoveFirst = new HashSet<long>();
		foreach (var key in queueContainedKeys)
		{
			var connected = items.Where(q => q.ObjectKey == key).ToArray();
			if (connected.Any(q => q.Action == QueueOperation.Link))
			{
				if (connected.Any(q => q.Action == QueueOperation.Create))
				{
					foreach (var id in connected.Select(q => q.ID))
					{
						idsToMoveFirst.Add(id);
					}
				}
				else
				{
					foreach (var id in connected.Where(q => q.Action != QueueOperation.Link).Select(q => q.ID))
					{
						idsToMoveFirst.Add(id);
					}
				}
			}
		}

		// The IDs are deduplicated by the HashSet before batching.
		MoveToFront(idsToMoveFirst.Select(q => q.ToString()).ToArray());
	}

	/// <summary>
	/// Splits the IDs into batches of 100, each formatted into the SQL resource as a comma list.
	/// Example: 250 IDs give 3 batches of 100, 100 and 50. With no IDs, an empty array is executed.
	/// </summary>
	private void MoveToFront(string[] ids)
	{
		// Rounds up: 200 gives 2, 201 gives 3.
		var count = (ids.Length % 100 == 0) ? ids.Length / 100 : (ids.Length / 100) + 1;
		var result = new string[count];
		var passed = 0;
		for (var i = 0; i < count; i++)
		{
			var inner = ((ids.Length - passed) / 100 > 0) ? 100 : ids.Length - passed;


			result[i] = String.Format(Snippets.Resources.SyncQueueIDsClearanceSql,
			                          String.Join(",", ids, passed, inner));
			passed += 100;
		}
		_storage.ExecuteCommands(result);

	}
	#endregion
}
