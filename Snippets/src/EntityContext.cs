using System;
using System.Collections.Generic;
using Snippets.Storage.Entities.Models;

/// <summary>
/// A unit of work: collects added, edited and removed entities and links, and commits them to
/// the store together. Property names are model property names. After Commit the context is empty
/// and can collect again.
/// </summary>
internal sealed class EntityContext
{
	private readonly StorageUpdater _updater;
	private ChangeSet _changes = new ChangeSet();

	internal EntityContext(StorageUpdater updater)
	{
		_updater = updater;
	}

	public void Insert<T>(T entity) where T : class, IEntity
	{
		if (entity is Snippet)
			_changes.AddedSnippets().Add((Snippet)(object)entity);
		else if (entity is SidebarItem)
			_changes.AddedSidebarItems().Add((SidebarItem)(object)entity);
		else if (entity is Label)
			_changes.AddedLabels().Add((Label)(object)entity);
		else if (entity is Highlight)
			_changes.AddedHighlights().Add((Highlight)(object)entity);
		else if (entity is License)
			_changes.AddedLicenses().Add((License)(object)entity);
		else
			throw new NotSupportedException(string.Format("Entities of type {0} are not stored.", typeof(T)));
	}

	public void SetProperty<T>(string key, string propertyName, object value) where T : class, IEntity
	{
		List<NameValuePair> updates;
		if (typeof(T) == typeof(Snippet))
			updates = _changes.UpdateSnippets();
		else if (typeof(T) == typeof(SidebarItem))
			updates = _changes.UpdateSidebarItems();
		else if (typeof(T) == typeof(Label))
			updates = _changes.UpdateLabels();
		else if (typeof(T) == typeof(Highlight))
			updates = _changes.UpdateHighlights();
		else if (typeof(T) == typeof(License))
			updates = _changes.UpdateLicenses();
		else
			throw new NotSupportedException(string.Format("Entities of type {0} are not stored.", typeof(T)));

		updates.Add(new NameValuePair(key, propertyName, value));
	}

	/// <summary>
	/// Same as SetProperty.
	/// </summary>
	public void __n0a67987cefec116196ae01c5<T>(string key, string propertyName, object value) where T : class, IEntity
	{
		SetProperty<T>(key, propertyName, value);
	}

	public void Remove<T>(string key) where T : class, IEntity
	{
		if (typeof(T) == typeof(Snippet))
			_changes.RemovedSnippets().Add(key);
		else if (typeof(T) == typeof(SidebarItem))
			_changes.RemovedSidebarItems().Add(key);
		else if (typeof(T) == typeof(Label))
			_changes.RemovedLabels().Add(key);
		else if (typeof(T) == typeof(Highlight))
			_changes.RemovedHighlights().Add(key);
		else if (typeof(T) == typeof(License))
			_changes.RemovedLicenses().Add(key);
		else
			throw new NotSupportedException(string.Format("Entities of type {0} are not stored.", typeof(T)));
	}

	/// <summary>
	/// Links a snippet with a sidebar item or a label, in either order of the types.
	/// </summary>
	public void LinkWith<T1, T2>(string key1, string key2) where T1 : class, IEntity
	                                                      where T2 : class, IEntity
	{
		AddLink<T1, T2>(key1, key2, true);
	}

	/// <summary>
	/// Same as LinkWith.
	/// </summary>
	public void __n94c8122ba022325bdaf3b3ba<T1, T2>(string key1, string key2) where T1 : class, IEntity
	                                                                         where T2 : class, IEntity
	{
		LinkWith<T1, T2>(key1, key2);
	}

	public void UnlinkWith<T1, T2>(string key1, string key2) where T1 : class, IEntity
	                                                        where T2 : class, IEntity
	{
		AddLink<T1, T2>(key1, key2, false);
	}

	/// <summary>
	/// Same as UnlinkWith.
	/// </summary>
	public void __n4182c33e6142617e23f86f9f<T1, T2>(string key1, string key2) where T1 : class, IEntity
	                                                                         where T2 : class, IEntity
	{
		UnlinkWith<T1, T2>(key1, key2);
	}

	/// <summary>
	/// Writes the collected changes to the database and the cache and tells the subscribers.
	/// </summary>
	public void Commit()
	{
		var changes = _changes;
		_changes = new ChangeSet();
		_updater.Commit(changes);
	}

	private void AddLink<T1, T2>(string key1, string key2, bool added)
	{
		// Links are kept as (snippet, other) pairs.
		if (typeof(T2) == typeof(Snippet) && typeof(T1) != typeof(Snippet))
		{
			AddLink<T2, T1>(key2, key1, added);
			return;
		}

		if (typeof(T1) == typeof(Snippet) && typeof(T2) == typeof(SidebarItem))
			(added ? _changes.AddedLinksBetweenSnippetsAndSidebarItems() : _changes.RemovedLinksBetweenSnippetsAndSidebarItems()).Add(new Link(key1, key2));
		else if (typeof(T1) == typeof(Snippet) && typeof(T2) == typeof(Label))
			(added ? _changes.AddedLinksBetweenSnippetsAndLabels() : _changes.RemovedLinksBetweenSnippetsAndLabels()).Add(new Link(key1, key2));
		else
			throw new NotSupportedException(string.Format("{0} and {1} are not linkable.", typeof(T1), typeof(T2)));
	}
}
