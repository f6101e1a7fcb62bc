/*
 * Keeps every entity and link of the user database in memory and writes each commit back through
 * the data store in one call. Load must run first: it resolves IDataStore and fills EntityCache,
 * and every read after it goes to the cache, not the database. Commit hands a ChangeSet to the
 * cache, turns the DataSnapshot it returns into insert, update and delete statements, runs them,
 * then passes the same snapshot to the registered updaters. The updater list and the commit path
 * have separate locks, so updaters can be created or released while a commit is writing.
 */
using System.Collections.Generic;
using System.Linq;
using Snippets.Storage.Entities.Models;

/// <summary>
/// The entity store over the user database: Load reads every entity and link into EntityCache;
/// a commit applies a ChangeSet to the cache, writes what really changed (repairs included) to
/// the database in one batch and hands the DataSnapshot to the subscribers of the updaters.
/// </summary>
internal sealed class LinkStore : LinkRepository
{
	/// <summary>
	/// The link queries alias their two key columns to Key1 and Key2, so both link tables load into
	/// the one Link type; "Index" is quoted because INDEX is an SQL keyword.
	/// </summary>
	private const string SelectSnippets = "SELECT Key, Name, Comment, Author, SourceCode, DateAdded_Utc, DateModified_Utc, DateLastUsed_Utc, DateRemoved_Utc, ExpanderTrigger, ExpandExecOutput, ExportFileName, IsLocked, IsStarred, RelatedUrl, CopyWithLicense, HighlightKey, LicenseKey FROM Snippets";
	private const string SelectSidebarItems = "SELECT Key, ParentKey, \"Index\", Name, Type_Int, IsExpanded, SmartGroupFilter FROM SidebarItems";
	private const string SelectLabels = "SELECT Key, Name FROM Labels";
	private const string SelectHighlights = "SELECT Key, Name, Config, IsDefault, IsHidden FROM Highlights";
	private const string SelectLicenses = "SELECT Key, Name, Text FROM Licenses";
	private const string SelectSidebarItemLinks = "SELECT SnippetKey AS Key1, SidebarItemKey AS Key2 FROM SnippetSidebarItems";
	private const string SelectLabelLinks = "SELECT SnippetKey AS Key1, LabelKey AS Key2 FROM SnippetLabels";

	/// <summary>
	/// The placeholders carry the property names, so an entity or a Link is passed as the
	/// statement's parameters as it stands.
	/// </summary>
	private const string InsertSnippet = "INSERT INTO Snippets (Key, Name, Comment, Author, SourceCode, DateAdded_Utc, DateModified_Utc, DateLastUsed_Utc, DateRemoved_Utc, ExpanderTrigger, ExpandExecOutput, ExportFileName, IsLocked, IsStarred, RelatedUrl, CopyWithLicense, HighlightKey, LicenseKey) VALUES (@Key, @Name, @Comment, @Author, @SourceCode, @DateAdded_Utc, @DateModified_Utc, @DateLastUsed_Utc, @DateRemoved_Utc, @ExpanderTrigger, @ExpandExecOutput, @ExportFileName, @IsLocked, @IsStarred, @RelatedUrl, @CopyWithLicense, @HighlightKey, @LicenseKey)";
	private const string InsertSidebarItem = "INSERT INTO SidebarItems (Key, ParentKey, \"Index\", Name, Type_Int, IsExpanded, SmartGroupFilter) VALUES (@Key, @ParentKey, @Index, @Name, @Type_Int, @IsExpanded, @SmartGroupFilter)";
	private const string InsertLabel = "INSERT INTO Labels (Key, Name) VALUES (@Key, @Name)";
	private const string InsertHighlight = "INSERT INTO Highlights (Key, Name, Config, IsDefault, IsHidden) VALUES (@Key, @Name, @Config, @IsDefault, @IsHidden)";
	private const string InsertLicense = "INSERT INTO Licenses (Key, Name, Text) VALUES (@Key, @Name, @Text)";
	private const string InsertSidebarItemLink = "INSERT INTO SnippetSidebarItems (SnippetKey, SidebarItemKey) VALUES (@Key1, @Key2)";
	private const string InsertLabelLink = "INSERT INTO SnippetLabels (SnippetKey, LabelKey) VALUES (@Key1, @Key2)";

	/// <summary>
	/// Each update sets every column but the key, so an edit to one field still writes the whole
	/// row as the cache holds it.
	/// </summary>
	private const string UpdateSnippet = "UPDATE Snippets SET Name = @Name, Comment = @Comment, Author = @Author, SourceCode = @SourceCode, DateAdded_Utc = @DateAdded_Utc, DateModified_Utc = @DateModified_Utc, DateLastUsed_Utc = @DateLastUsed_Utc, DateRemoved_Utc = @DateRemoved_Utc, ExpanderTrigger = @ExpanderTrigger, ExpandExecOutput = @ExpandExecOutput, ExportFileName = @ExportFileName, IsLocked = @IsLocked, IsStarred = @IsStarred, RelatedUrl = @RelatedUrl, CopyWithLicense = @CopyWithLicense, HighlightKey = @HighlightKey, LicenseKey = @LicenseKey WHERE Key = @Key";
	private const string UpdateSidebarItem = "UPDATE SidebarItems SET ParentKey = @ParentKey, \"Index\" = @Index, Name = @Name, Type_Int = @Type_Int, IsExpanded = @IsExpanded, SmartGroupFilter = @SmartGroupFilter WHERE Key = @Key";
	private const string UpdateLabel = "UPDATE Labels SET Name = @Name WHERE Key = @Key";
	private const string UpdateHighlight = "UPDATE Highlights SET Name = @Name, Config = @Config, IsDefault = @IsDefault, IsHidden = @IsHidden WHERE Key = @Key";
	private const string UpdateLicense = "UPDATE Licenses SET Name = @Name, Text = @Text WHERE Key = @Key";

	private const string DeleteSnippet = "DELETE FROM Snippets WHERE Key = @Value";
	private const string DeleteSidebarItem = "DELETE FROM SidebarItems WHERE Key = @Value";
	private const string DeleteLabel = "DELETE FROM Labels WHERE Key = @Value";
	private const string DeleteHighlight = "DELETE FROM Highlights WHERE Key = @Value";
	private const string DeleteLicense = "DELETE FROM Licenses WHERE Key = @Value";
	/// <summary>
	/// These four remove every link of a row and run just before that row's own delete.
	/// </summary>
	private const string DeleteSidebarItemLinksOfSnippet = "DELETE FROM SnippetSidebarItems WHERE SnippetKey = @Value";
	private const string DeleteLabelLinksOfSnippet = "DELETE FROM SnippetLabels WHERE SnippetKey = @Value";
	private const string DeleteSidebarItemLinksOfSidebarItem = "DELETE FROM SnippetSidebarItems WHERE SidebarItemKey = @Value";
	private const string DeleteLabelLinksOfLabel = "DELETE FROM SnippetLabels WHERE LabelKey = @Value";
	private const string DeleteSidebarItemLink = "DELETE FROM SnippetSidebarItems WHERE SnippetKey = @Key1 AND SidebarItemKey = @Key2";
	private const string DeleteLabelLink = "DELETE FROM SnippetLabels WHERE SnippetKey = @Key1 AND LabelKey = @Key2";

	/// <summary>
	/// Held across cache apply and database write, so two commits never interleave and the database
	/// receives them in the order the cache applied them.
	/// </summary>
	private readonly object _commitLock = new object();
	private readonly List<StorageUpdater> _updaters = new List<StorageUpdater>();
	/// <summary>
	/// Both stay null until Load runs; every read and commit before that throws
	/// NullReferenceException.
	/// </summary>
	private IDataStore _dataStore;
	private EntityCache _cache;

	public void Load()
	{
		_dataStore = ServiceLocator.Resolve<IDataStore>();
		// Each call builds a new cache from the seven queries, so calling Load again discards
		// whatever the cache held and rereads everything.
		_cache = new EntityCache(_dataStore.QueryCommand<Snippet>(SelectSnippets),
		                           _dataStore.QueryCommand<SidebarItem>(SelectSidebarItems),
		                           _dataStore.QueryCommand<Label>(SelectLabels),
		                           _dataStore.QueryCommand<Highlight>(SelectHighlights),
		                           _dataStore.QueryCommand<License>(SelectLicenses),
		                           _dataStore.QueryCommand<Link>(SelectSidebarItemLinks),
		                           _dataStore.QueryCommand<Link>(SelectLabelLinks));
	}

	public IEnumerable<T> GetAll<T>() where T : class, IEntity
	{
		return _cache.GetAll<T>();
	}

	public T Find<T>(string key) where T : class, IEntity
	{
		return _cache.Find<T>(key);
	}

	public T GetDefaultByName<T>(string name) where T : class, IEntity
	{
		// Scans the cached entities in order; the name match is exact and case-sensitive, and with
		// duplicate names the first one the cache yields wins.
		return _cache.GetAll<T>().FirstOrDefault(entity => entity.Name == name);
	}

	public bool LinkExists<T1, T2>(string key1, string key2) where T1 : class, IEntity
	                                                        where T2 : class, IEntity
	{
		return _cache.AreLinked<T1, T2>(key1, key2);
	}

	public IEnumerable<Link> GetLinks<T1, T2>() where T1 : class, IEntity
	                                           where T2 : class, IEntity
	{
		return _cache.GetLinks<T1, T2>();
	}

	public IEnumerable<Link> __nbdf1d62b78ac53191060d3da<T1, T2>() where T1 : class, IEntity
	                                                              where T2 : class, IEntity
	{
		// Delegates to GetLinks, so both return the same links.
		return GetLinks<T1, T2>();
	}

	public StorageUpdater CreateUpdater(bool notifyOwnCommits)
	{
		// Registered before it is returned, so the updater hears of every commit from now until
		// ReleaseUpdater.
		var updater = new StorageUpdater(this, notifyOwnCommits);
		lock (_updaters)
			_updaters.Add(updater);
		return updater;
	}

	public void ReleaseUpdater(StorageUpdater updater)
	{
		// Removing an updater that was never registered, or was already released, does nothing.
		lock (_updaters)
			_updaters.Remove(updater);
	}

	/// <summary>
	/// Commits are written one after another. Subscribers are called on the committing thread,
	/// after the store is written and unlocked.
	/// </summary>
	internal void Commit(StorageUpdater origin, ChangeSet changes)
	{
		DataSnapshot snapshot;
		lock (_commitLock)
		{
			snapshot = _cache.Apply(changes);
			var statements = BuildStatements(snapshot);
			// A commit that changes nothing skips the database call but still notifies the
			// subscribers below.
			if (statements.Count > 0)
				_dataStore.ExecuteCommands(statements.ToArray());
		}

		// Copied under the lock so a subscriber can create or release updaters during notification
		// without changing the list being walked.
		StorageUpdater[] updaters;
		lock (_updaters)
			updaters = _updaters.ToArray();

		foreach (var updater in updaters)
		{
			// An updater made with notifyOwnCommits false hears of commits from every other
			// updater but not its own.
			if (updater != origin || updater.NotifiesOwnCommits)
				updater.RaiseSnapshot(snapshot);
		}
	}

	/// <summary>
	/// Statements in an order that keeps references valid: new rows, edited rows (whole rows as
	/// the cache now holds them), removed rows with their links, then added and removed links in
	/// the order the cache applied them.
	/// </summary>
	private List<ApiCall> BuildStatements(DataSnapshot snapshot)
	{
		var statements = new List<ApiCall>();

		// Licences and highlights go in before snippets, since a new snippet row can refer to them
		// through LicenseKey and HighlightKey.
		statements.AddRange(snapshot.Licenses().Select(entity => new ApiCall(InsertLicense, entity)));
		statements.AddRange(snapshot.Highlights().Select(entity => new ApiCall(InsertHighlight, entity)));
		statements.AddRange(snapshot.Labels().Select(entity => new ApiCall(InsertLabel, entity)));
		statements.AddRange(snapshot.SidebarItems().Select(entity => new ApiCall(InsertSidebarItem, entity)));
		statements.AddRange(snapshot.Snippets().Select(entity => new ApiCall(InsertSnippet, entity)));

		// AddUpdates rereads each edited entity from the cache, so several edits to one entity in
		// a commit become one update with its latest values.
		AddUpdates<License>(statements, snapshot.UpdateLicenses(), UpdateLicense);
		AddUpdates<Highlight>(statements, snapshot.UpdateHighlights(), UpdateHighlight);
		AddUpdates<Label>(statements, snapshot.UpdateLabels(), UpdateLabel);
		AddUpdates<SidebarItem>(statements, snapshot.UpdateSidebarItems(), UpdateSidebarItem);
		AddUpdates<Snippet>(statements, snapshot.UpdateSnippets(), UpdateSnippet);

		// The links of a removed row go first; the cache lists them with the link changes.
		AddRemovals(statements, snapshot.RemovedSnippets(), DeleteSidebarItemLinksOfSnippet, DeleteLabelLinksOfSnippet, DeleteSnippet);
		// Removing snippet S gives three statements in this order: delete S's sidebar item links,
		// delete its label links, delete its row.
		AddRemovals(statements, snapshot.RemovedSidebarItems(), DeleteSidebarItemLinksOfSidebarItem, DeleteSidebarItem);
		AddRemovals(statements, snapshot.RemovedLabels(), DeleteLabelLinksOfLabel, DeleteLabel);
		AddRemovals(statements, snapshot.RemovedHighlights(), DeleteHighlight);
		AddRemovals(statements, snapshot.RemovedLicenses(), DeleteLicense);

		// Links come last, so the snippet, sidebar item and label rows they join already exist.
		statements.AddRange(snapshot.AddedLinksBetweenSnippetsAndSidebarItems().Select(link => new ApiCall(InsertSidebarItemLink, link)));
		statements.AddRange(snapshot.RemovedLinksBetweenSnippetsAndSidebarItems().Select(link => new ApiCall(DeleteSidebarItemLink, link)));
		statements.AddRange(snapshot.AddedLinksBetweenSnippetsAndLabels().Select(link => new ApiCall(InsertLabelLink, link)));
		statements.AddRange(snapshot.RemovedLinksBetweenSnippetsAndLabels().Select(link => new ApiCall(DeleteLabelLink, link)));

		return statements;
	}

	private static void AddRemovals(List<ApiCall> statements, IEnumerable<string> keys, params string[] sql)
	{
		// Every key gets one statement per SQL text, in the order the texts were passed.
		foreach (var key in keys)
			statements.AddRange(sql.Select(statement => new ApiCall(statement, new ValueBox<string>(key))));
	}

	/// <summary>
	/// Each edit's GetName is taken as the entity key, and Distinct keeps one update per key.
	/// </summary>
	private void AddUpdates<T>(List<ApiCall> statements, IEnumerable<NameValuePair> edits, string sql) where T : class, IEntity
	{
		// An entity removed in the same commit is not in the cache any more; its row goes anyway.
		foreach (var key in edits.Select(edit => edit.GetName()).Distinct())
		{
			var entity = _cache.Find<T>(key);
			if (entity != null)
				statements.Add(new ApiCall(sql, entity));
		}
	}
}
