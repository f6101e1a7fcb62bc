using System;
using Snippets.Storage.SyncQueue;

/// <summary>
/// The queue of local changes waiting to be uploaded (registered as SyncQueueManager): rows are
/// added in order and handed out one at a time, oldest first.
/// </summary>
internal interface SyncTransport
{
	/// <summary>
	/// Opens the queue on the program's database; must run before anything else is called.
	/// </summary>
	void Initialize();

	/// <summary>
	/// Raised after items were added.
	/// </summary>
	event Action ItemAdded;

	void Enqueue(params SyncQueueItem[] items);

	/// <summary>
	/// A lease on the next item, or null when the queue is empty.
	/// </summary>
	SyncQueueLease NextOrNull();

	bool QueueEmpty { get; }
}
