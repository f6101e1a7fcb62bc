using System.Collections.Generic;
using Snippets.Storage.Entities.Models;

/// <summary>
/// The entity store: snippets, sidebar items, labels, highlights, licences and the links of
/// snippets to sidebar items and labels, read from memory; changes go through the units of work
/// of a StorageUpdater.
/// </summary>
internal interface LinkRepository
{
	/// <summary>
	/// Reads everything from the database.
	/// </summary>
	void Load();

	IEnumerable<T> GetAll<T>() where T : class, IEntity;

	/// <summary>
	/// The entity with the key, or null.
	/// </summary>
	T Find<T>(string key) where T : class, IEntity;

	/// <summary>
	/// The first entity with the name, or null.
	/// </summary>
	T GetDefaultByName<T>(string name) where T : class, IEntity;

	bool LinkExists<T1, T2>(string key1, string key2) where T1 : class, IEntity
	                                                 where T2 : class, IEntity;

	IEnumerable<Link> GetLinks<T1, T2>() where T1 : class, IEntity
	                                    where T2 : class, IEntity;

	/// <summary>
	/// Same as GetLinks.
	/// </summary>
	IEnumerable<Link> __nbdf1d62b78ac53191060d3da<T1, T2>() where T1 : class, IEntity
	                                                       where T2 : class, IEntity;

	/// <summary>
	/// A new updater whose subscribers hear of every commit; of the updater's own commits only
	/// when <paramref name="notifyOwnCommits"/> is true.
	/// </summary>
	StorageUpdater CreateUpdater(bool notifyOwnCommits);

	void ReleaseUpdater(StorageUpdater updater);
}
