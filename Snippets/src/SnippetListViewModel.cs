/*
 * Keeps a UI-bound list of snippet view models in step with storage. It loads every stored Snippet
 * at construction and then applies each DataSnapshot, adding its snippets and removing entries
 * whose Key matches a removed id. List changes go through the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Domain;

internal sealed class SnippetListViewModel
{
	private readonly StorageUpdater _storage;
	private readonly DomainViewModelsContainer _rootContainer;

	private readonly ObservableCollection<SnippetViewModel> _snippets;
	private ReadOnlyObservableCollection<SnippetViewModel> _rsnippets;

	/// <summary>
	/// Constructs the collection.
	/// </summary>
	public SnippetListViewModel(StorageUpdater storage, DomainViewModelsContainer rootContainer)
	{
		_storage = storage;
		_rootContainer = rootContainer;
		_snippets = new ObservableCollection<SnippetViewModel>();
		Snippets = new ReadOnlyObservableCollection<SnippetViewModel>(_snippets);

		foreach (var snippet in ServiceLocator.Resolve<LinkRepository>().GetAll<Snippet>())
			Put(snippet);

		_storage.AddSnapshotHandler(Handle);
	}

	public void Shutdown()
	{
		// Unsubscribed first, so no snapshot can add entries while the existing ones are disposed.
		// The list itself is not cleared.
		_storage.RemoveSnapshotHandler(Handle);
		foreach (var snippet in _snippets)
			snippet.Dispose();
	}

	/// <summary>
	/// Gets the snippets.
	/// </summary>
	public ReadOnlyObservableCollection<SnippetViewModel> Snippets
	{
		get { return _rsnippets; }
		private set { _rsnippets = value; }
	}

	private void Handle(DataSnapshot snapshot)
	{
		// Within one snapshot, adds run before removals. Removed ids with no matching entry are
		// skipped.
		foreach (var snippet in snapshot.Snippets())
			Put(snippet);

		foreach (var id in snapshot.RemovedSnippets())
		{
			var snippet = _snippets.FirstOrDefault(s => s.Key == id);

			if (snippet != null)
				Remove(snippet);
		}
	}

	private void Put(Snippet snippet)
	{
		var viewModel = new SnippetViewModel(snippet, _storage, _rootContainer);

		// Invoke runs synchronously on the dispatcher. Put does no lookup by Key, so each call
		// appends one entry.
		ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _snippets.Add(viewModel)));
	}

	private void Remove(SnippetViewModel snippet)
	{
		ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _snippets.Remove(snippet)));
		snippet.Dispose();
	}
}
