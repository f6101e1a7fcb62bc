#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Storage.Entities.Models;

#endregion

/// <summary>
/// This object observes the local storage and reports which snippets were changed
/// and which were moved to the trash.
/// </summary>
internal sealed class SnippetCache : IDisposable
{
	#region State Variables

	/// <summary>
	/// Connection to the storage.
	/// </summary>
	private readonly StorageUpdater _storage;

	/// <summary>
	/// Looks up the entities by key.
	/// </summary>
	private readonly LinkRepository _repository;

	/// <summary>
	/// Collects the storage changes and processes them on its own.
	/// </summary>
	private readonly BatchWriter<DataSnapshot> _processChangesSafeThrottle;

	/// <summary>
	/// State of the trash, needs to be remembered before the database there-in changes.
	/// </summary>
	private HashSet<string> _trashedSnippets;

	#endregion
	#region Construction, Destruction

	/// <summary>
	/// Initializes a new instance of the <see cref="SnippetCache"/> class.
	/// </summary>
	/// <param name="storage">
	/// Connection to the storage.
	/// </param>
	internal SnippetCache(StorageUpdater storage)
	{
		_storage = storage;
		_repository = ServiceLocator.Resolve<LinkRepository>();
		_processChangesSafeThrottle = new BatchWriter<DataSnapshot>(ProcessChangesSafe);
	}

	#endregion
	#region Public Events

	/// <summary>
	/// Occurs whenever a snippet has been changed.
	/// </summary>
	public void AddSnippetUpdatedHandler(Action<Snippet> changeHandler)
	{
		InternalChange = (Action<Snippet>)Delegate.Combine(InternalChange, changeHandler);
	}
	public void RemoveSnippetUpdatedHandler(Action<Snippet> changeHandler)
	{
		InternalChange = (Action<Snippet>)Delegate.Remove(InternalChange, changeHandler);
	}
	private Action<Snippet> InternalChange;

	/// <summary>
	/// Occurs when a snippet is moved to the trash.
	/// </summary>
	public void AddSnippetTrashedHandler(Action<Snippet> deletedHandler)
	{
		InternalDeleted = (Action<Snippet>)Delegate.Combine(InternalDeleted, deletedHandler);
	}
	public void RemoveSnippetTrashedHandler(Action<Snippet> deletedHandler)
	{
		InternalDeleted = (Action<Snippet>)Delegate.Remove(InternalDeleted, deletedHandler);
	}
	private Action<Snippet> InternalDeleted;

	/// <summary>
	/// Calls the speciifed handler
	/// </summary>
	private void OnChanged(Snippet snippet)
	{
		var handler = InternalChange;
		if (handler != null) handler(snippet);
	}

	/// <summary>
	/// Calls the specified handler
	/// </summary>
	private void OnDeleted(Snippet snippet)
	{
		var handler = InternalDeleted;
		if (handler != null) handler(snippet);
	}

	#endregion
	#region Public Methods

	/// <summary>
	/// Remembers the trashed snippets and registers this object with the storage.
	/// </summary>
	public void Start()
	{
		// The trash state must be captured before observing commits; otherwise the first change
		// could not tell a new trash move from an old one.
		_trashedSnippets = new HashSet<string>();
		foreach (Snippet snippet in _repository.GetAll<Snippet>().Where(s => s.IsInTrash))
		{
			_trashedSnippets.Add(snippet.Key);
		}
		_storage.AddSnapshotHandler(QueueChanges);
	}

	/// <summary>
	/// Remove ourselves from the listening object
	/// </summary>
	public void Stop()
	{
		_storage.RemoveSnapshotHandler(QueueChanges);
		_trashedSnippets.Clear();
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Passes the changes as given to the observer on to the batch writer.
	/// </summary>
	/// <param name="delta">The changes as passed to the observer</param>
	private void QueueChanges(DataSnapshot delta)
	{
		// Changes are handed to the batch writer so commit observers return quickly and processing
		// happens on its own.
		_processChangesSafeThrottle.Enqueue(delta);
	}

	/// <summary>
	/// Processes all the changes and reports the snippets that were changed or trashed.
	/// </summary>
	/// <param name="delta">The changes to process</param>
	private void ProcessChangesSafe(DataSnapshot delta)
	{
		foreach (Snippet snippet in delta.Snippets())
		{
			// A snippet added already in the trash is recorded and reported as trashed once here;
			// the field-change pass below then sees it as known.
			if (snippet.IsInTrash)
			{
				_trashedSnippets.Add(snippet.Key);
				OnDeleted(snippet);
			}
			else
				OnChanged(snippet);
		}

		foreach (NameValuePair modifiedField in delta.UpdateSnippets())
		{
			var snippet = _repository.Find<Snippet>(modifiedField.GetName());
			if (null == snippet) continue;
			// A snippet newly found in the trash raises OnDeleted once; later edits while still
			// trashed raise OnChanged.
			if (snippet.IsInTrash && !_trashedSnippets.Contains(snippet.Key))
			{
				_trashedSnippets.Add(snippet.Key);    //First time we modify the snippet we need to determine it IsInTrash state
				OnDeleted(snippet);
				continue;
			}
			// A snippet edited after leaving the trash is reported as changed and forgotten from
			// the trash set.
			if (!snippet.IsInTrash && _trashedSnippets.Contains(snippet.Key))
			{
				_trashedSnippets.Remove(snippet.Key);     //If the snippet was in the trash but is edited then we need to remove.
				OnChanged(snippet);
				continue;
			}

			//Otherwise save in the normal manner.
			OnChanged(snippet);
		}

		foreach (string entityKey in delta.RemovedSnippets())
		{
			// Keys in this list are dropped from the trash set, so a later trash move is reported
			// again.
			_trashedSnippets.Remove(entityKey);
		}

		//Multiple post commit operations can act on the sidebar
		var sidebars = new HashSet<string>();
		foreach (Link link in delta.AddedLinksBetweenSnippetsAndSidebarItems()) sidebars.Add(link.Key1);
		foreach (Link link in delta.RemovedLinksBetweenSnippetsAndSidebarItems()) sidebars.Add(link.Key1);
		foreach (Link link in delta.AddedLinksBetweenSnippetsAndLabels()) sidebars.Add(link.Key1);
		foreach (Link link in delta.RemovedLinksBetweenSnippetsAndLabels()) sidebars.Add(link.Key1);

		foreach (string sidebarKey in sidebars)
		{
			Snippet snippet = _repository.Find<Snippet>(sidebarKey);
			if (null != snippet) OnChanged(snippet);
		}
	}

	#endregion

	#region IDisposable Members

	public void Dispose()
	{
		// No commit is queued into the stopped writer, even when Stop was not called first.
		_storage.RemoveSnapshotHandler(QueueChanges);
		_processChangesSafeThrottle.Stop();
	}

	#endregion
}
