using System;

/// <summary>
/// One writer of the entity store (the UI, sync, the demo import): opens units of work and tells
/// its subscribers what each commit to the store changed.
/// </summary>
internal sealed class StorageUpdater
{
	private readonly LinkStore _store;
	private readonly bool _notifyOwnCommits;
	private readonly object _syncRoot = new object();
	private Action<DataSnapshot> _snapshotHandlers;

	internal StorageUpdater(LinkStore store, bool notifyOwnCommits)
	{
		_store = store;
		_notifyOwnCommits = notifyOwnCommits;
	}

	public EntityContext BeginTransaction()
	{
		return new EntityContext(this);
	}

	public void AddSnapshotHandler(Action<DataSnapshot> handler)
	{
		lock (_syncRoot)
			_snapshotHandlers = (Action<DataSnapshot>)Delegate.Combine(_snapshotHandlers, handler);
	}

	public void RemoveSnapshotHandler(Action<DataSnapshot> handler)
	{
		lock (_syncRoot)
			_snapshotHandlers = (Action<DataSnapshot>)Delegate.Remove(_snapshotHandlers, handler);
	}

	internal bool NotifiesOwnCommits
	{
		get { return _notifyOwnCommits; }
	}

	internal void Commit(ChangeSet changes)
	{
		_store.Commit(this, changes);
	}

	internal void RaiseSnapshot(DataSnapshot snapshot)
	{
		var handlers = _snapshotHandlers;
		if (handlers != null)
			handlers(snapshot);
	}
}
