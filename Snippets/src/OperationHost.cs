using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Snippets.Distributing;
using Snippets.Distributing.SettingsFiles;
using Snippets.Storage.Entities.Models;

/// <summary>
/// Runs the calls into the add-ins: one <see cref="TaskQueue"/> per add-in, so each add-in gets its
/// calls one after another and in order. Only snippets the add-in's filter lets through are sent.
/// A critical failure of an add-in is reported as distributor-failed; every other report as an
/// operation message, with true for a message that is no error.
/// </summary>
internal sealed class OperationHost
{
	private readonly DistributorCatalog _catalog;
	private readonly SettingsFileStore _settings;
	private readonly StorageFileStore _storage;
	private readonly Dictionary<DistributorModel, TaskQueue> _queues = new Dictionary<DistributorModel, TaskQueue>();
	private event Action<DistributorModel> DistributorFailed;
	private event Action<DistributorModel, string, bool> OperationMessage;

	public OperationHost(DistributorCatalog catalog, SettingsFileStore settings, StorageFileStore storage)
	{
		_catalog = catalog;
		_settings = settings;
		_storage = storage;
	}

	/// <summary>
	/// The queue of an add-in that leaves the catalog goes with it.
	/// </summary>
	public void Start()
	{
		((INotifyCollectionChanged) _catalog.Imports).CollectionChanged += OnImportsChanged;
	}

	/// <summary>
	/// Calls still queued run to their end; their reports are no longer passed on.
	/// </summary>
	public void Stop()
	{
		((INotifyCollectionChanged) _catalog.Imports).CollectionChanged -= OnImportsChanged;
		lock (_queues)
		{
			foreach (var distributor in _queues.Keys.ToArray())
				RemoveQueue(distributor);
		}
	}

	private void OnImportsChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (e.OldItems == null)
			return;
		lock (_queues)
		{
			foreach (DistributorModel distributor in e.OldItems)
				RemoveQueue(distributor);
		}
	}

	private void RemoveQueue(DistributorModel distributor)
	{
		TaskQueue queue;
		if (!_queues.TryGetValue(distributor, out queue))
			return;
		queue.RemoveMessageHandler(OnQueueMessage);
		queue.RemoveFinishedHandler(OnQueueFinished);
		_queues.Remove(distributor);
	}

	public void AddDistributorFailedHandler(Action<DistributorModel> handler)
	{
		DistributorFailed += handler;
	}

	public void RemoveDistributorFailedHandler(Action<DistributorModel> handler)
	{
		DistributorFailed -= handler;
	}

	public void AddOperationMessageHandler(Action<DistributorModel, string, bool> handler)
	{
		OperationMessage += handler;
	}

	public void RemoveOperationMessageHandler(Action<DistributorModel, string, bool> handler)
	{
		OperationMessage -= handler;
	}

	/// <summary>
	/// Switching an add-in on: it is loaded, gets its preferences, sets itself up in its target and
	/// gets every snippet its filter lets through.
	/// </summary>
	public void Install(DistributorModel distributor)
	{
		Load(distributor);
		Enqueue(distributor, new ProductWorkItem(() => distributor.Host.Install()));
		Sync(distributor);
	}

	public void Uninstall(DistributorModel distributor)
	{
		Enqueue(distributor, new ProductWorkItem(() => distributor.Host.Uninstall()));
		Enqueue(distributor, new WorkItem(() => distributor.Host.Unload()));
	}

	/// <summary>
	/// Takes the add-in out of the catalog (unloading its AppDomain) after the calls queued for it.
	/// </summary>
	public void Unmount(DistributorModel distributor)
	{
		Enqueue(distributor, new WorkItem(() => _catalog.Unmount(distributor)));
	}

	/// <summary>
	/// Sends the saved preferences, then the snippets again, since the filter may have changed with them.
	/// </summary>
	public void ApplyPreferences(DistributorModel distributor)
	{
		var preferences = ToDictionary(_settings.GetCustomPreferences(distributor).Pairs.Select(p => new KeyValuePair<string, string>(p.Key, p.Value)));
		Enqueue(distributor, new WorkItem(() => distributor.Host.ApplyPreferences(preferences)));
		Sync(distributor);
	}

	public void LoadDistributors(IEnumerable<DistributorModel> distributors)
	{
		foreach (var distributor in distributors.ToArray())
			Load(distributor);
	}

	public void SyncDistributors(IEnumerable<DistributorModel> distributors)
	{
		foreach (var distributor in distributors.ToArray())
			Sync(distributor);
	}

	public void UnloadDistributors(IEnumerable<DistributorModel> distributors)
	{
		foreach (var distributor in distributors.ToArray())
			Enqueue(distributor, new WorkItem(() => distributor.Host.Unload()));
	}

	public void HandleSnippetUpdated(IEnumerable<DistributorModel> distributors, Snippet snippet)
	{
		var data = ToDistributedSnippet(snippet);
		foreach (var distributor in distributors.ToArray())
		{
			if (Matches(_settings.GetFilter(distributor), snippet))
				Enqueue(distributor, new WorkItem(() => distributor.Host.SnippetUpdated(data)));
		}
	}

	public void HandleSnippetTrashed(IEnumerable<DistributorModel> distributors, Snippet snippet)
	{
		var data = ToDistributedSnippet(snippet);
		foreach (var distributor in distributors.ToArray())
			Enqueue(distributor, new WorkItem(() => distributor.Host.SnippetTrashed(data)));
	}

	private void Load(DistributorModel distributor)
	{
		var storage = ToDictionary(_storage.GetDistributorStorage(distributor).Pairs.Select(p => new KeyValuePair<string, string>(p.Key, p.Value)));
		var preferences = ToDictionary(_settings.GetCustomPreferences(distributor).Pairs.Select(p => new KeyValuePair<string, string>(p.Key, p.Value)));
		Enqueue(distributor, new WorkItem(() => distributor.Host.Load(storage)));
		Enqueue(distributor, new WorkItem(() => distributor.Host.ApplyPreferences(preferences)));
	}

	/// <summary>
	/// The snippets are read when the call runs, so it sends the store as it is then.
	/// </summary>
	private void Sync(DistributorModel distributor)
	{
		Enqueue(distributor, new WorkItem(() =>
			{
				var filter = _settings.GetFilter(distributor);
				var snippets = ServiceLocator.Resolve<LinkRepository>().GetAll<Snippet>()
					.Where(s => !s.IsInTrash && Matches(filter, s))
					.Select(ToDistributedSnippet)
					.ToArray();
				distributor.Host.Sync(snippets);
			}));
	}

	/// <summary>
	/// An Exclude list lets through snippets with none of its keys, an Include list those with any,
	/// so an empty Exclude list keeps nothing out.
	/// </summary>
	private static bool Matches(StandardFilter filter, Snippet snippet)
	{
		if (filter.HasTabTrigger && string.IsNullOrEmpty(snippet.ExpanderTrigger))
			return false;
		if (filter.AreStarred && !snippet.IsStarred)
			return false;
		if (!Passes(filter.HighlightsFilterType, filter.FilteredHighlights, () => new[] {snippet.HighlightKey}))
			return false;
		if (!Passes(filter.LabelsFilterType, filter.FilteredLabels, () => ServiceLocator.Resolve<LinkRepository>().GetLinks<Snippet, Label>().Where(l => l.Key1 == snippet.Key).Select(l => l.Key2)))
			return false;
		return Passes(filter.GroupsFilterType, filter.FilteredGroups, () => ServiceLocator.Resolve<LinkRepository>().GetLinks<Snippet, SidebarItem>().Where(l => l.Key1 == snippet.Key).Select(l => l.Key2));
	}

	/// <summary>
	/// The snippet's keys are read only when the list can decide anything.
	/// </summary>
	private static bool Passes(DistributorFilterSelectionTypeEnum type, string[] filtered, Func<IEnumerable<string>> keys)
	{
		filtered = filtered ?? new string[0];
		if (type == DistributorFilterSelectionTypeEnum.Exclude && filtered.Length == 0)
			return true;
		bool any = keys().Any(filtered.Contains);
		return type == DistributorFilterSelectionTypeEnum.Exclude ? !any : any;
	}

	private static DistributedSnippet ToDistributedSnippet(Snippet snippet)
	{
		return new DistributedSnippet
			{
				Key = snippet.Key,
				Name = snippet.Name,
				Comment = snippet.Comment,
				Author = snippet.Author,
				SourceCode = snippet.SourceCode,
				ExpanderTrigger = snippet.ExpanderTrigger,
				HighlightKey = snippet.HighlightKey,
				IsStarred = snippet.IsStarred,
				DateModified = snippet.DateModified
			};
	}

	private static Dictionary<string, string> ToDictionary(IEnumerable<KeyValuePair<string, string>> pairs)
	{
		var result = new Dictionary<string, string>();
		foreach (var pair in pairs)
			result[pair.Key] = pair.Value;
		return result;
	}

	private void Enqueue(DistributorModel distributor, WorkItem item)
	{
		TaskQueue queue;
		lock (_queues)
		{
			if (!_queues.TryGetValue(distributor, out queue))
			{
				queue = new TaskQueue(distributor);
				queue.AddMessageHandler(OnQueueMessage);
				queue.AddFinishedHandler(OnQueueFinished);
				_queues[distributor] = queue;
			}
		}
		queue.Enqueue(item);
	}

	/// <summary>
	/// The queue tells whether a message is an error; the handlers here are told whether it is not.
	/// </summary>
	private void OnQueueMessage(DistributorModel distributor, string message, bool isError)
	{
		var handler = OperationMessage;
		if (handler != null)
			handler(distributor, message, !isError);
	}

	private void OnQueueFinished(DistributorModel distributor)
	{
		var handler = DistributorFailed;
		if (handler != null)
			handler(distributor);
	}
}
