using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Snippets.Storage.Entities.Models;
using Snippets.UI.ViewModels.Domain;

/// <summary>
/// Holds the view models of every stored entity for the main window: one live collection per
/// entity type, kept in step with the store through the given storage updater. Callers reach each
/// collection under several accessor names; the accessors of one collection all return the same
/// object (for highlights, labels and sidebar items that object is this container).
/// </summary>
public sealed class DomainViewModelsContainer : IDisposable
{
	private readonly StorageUpdater _storageUpdater;
	private readonly SnippetListViewModel _snippets;
	private readonly SidebarItemListViewModel _sidebarItems;
	private readonly LicenseListViewModel _licenses;
	private readonly ObservableCollection<HighlightViewModel> _highlights;
	private readonly ObservableCollection<LabelViewModel> _labels;
	private readonly ReadOnlyObservableCollection<LabelViewModel> _readOnlyLabels;

	internal DomainViewModelsContainer(StorageUpdater storageUpdater)
	{
		_storageUpdater = storageUpdater;

		_highlights = new ObservableCollection<HighlightViewModel>(
			ServiceLocator.Resolve<LinkRepository>().GetAll<Highlight>().Select(h => new HighlightViewModel(h, _storageUpdater, this)));
		_labels = new ObservableCollection<LabelViewModel>(
			ServiceLocator.Resolve<LinkRepository>().GetAll<Label>().Select(l => new LabelViewModel(l, _storageUpdater, this)));
		_readOnlyLabels = new ReadOnlyObservableCollection<LabelViewModel>(_labels);
		_storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);

		_licenses = new LicenseListViewModel(_storageUpdater);
		_snippets = new SnippetListViewModel(_storageUpdater, this);
		_sidebarItems = new SidebarItemListViewModel(_storageUpdater, this);
	}

	public void Dispose()
	{
		_storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);
		_sidebarItems.Release();
		_snippets.Shutdown();
		_licenses.Dispose();
		foreach (var label in _labels)
			label.Dispose();
		foreach (var highlight in _highlights)
			highlight.Dispose();
	}

	/// <summary>
	/// Adds the view models of added highlights and labels and drops those of removed ones, on the
	/// UI thread.
	/// </summary>
	private void StorageUpdatedHandler(DataSnapshot changes)
	{
		foreach (var highlight in changes.Highlights())
		{
			var vm = new HighlightViewModel(highlight, _storageUpdater, this);
			ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _highlights.Add(vm)));
		}
		foreach (var key in changes.RemovedHighlights())
		{
			var vm = _highlights.FirstOrDefault(h => h.Key == key);
			if (vm == null)
				continue;
			ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _highlights.Remove(vm)));
			vm.Dispose();
		}

		foreach (var label in changes.Labels())
		{
			var vm = new LabelViewModel(label, _storageUpdater, this);
			ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _labels.Add(vm)));
		}
		foreach (var key in changes.RemovedLabels())
		{
			var vm = _labels.FirstOrDefault(l => l.Key == key);
			if (vm == null)
				continue;
			ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() => _labels.Remove(vm)));
			vm.Dispose();
		}
	}

	#region Snippets

	internal SnippetListViewModel SnippetsContainer
	{
		get { return _snippets; }
	}

	internal SnippetListViewModel GetSnippetModels()
	{
		return _snippets;
	}

	internal SnippetListViewModel GetRoot()
	{
		return _snippets;
	}

	internal SnippetListViewModel GetMainViewModel()
	{
		return _snippets;
	}

	internal SnippetListViewModel GetSnippetsRoot()
	{
		return _snippets;
	}

	internal SnippetListViewModel Get()
	{
		return _snippets;
	}

	#endregion

	#region Highlights

	/// <summary>
	/// The highlight view models. The list is writable so that it can be told to show its items
	/// again (see CollectionExtensions.Shuffle); only this container adds and removes items.
	/// </summary>
	internal IList<HighlightViewModel> Highlights
	{
		get { return _highlights; }
	}

	internal DomainViewModelsContainer HighlightsContainer
	{
		get { return this; }
	}

	internal DomainViewModelsContainer GetHighlightModels()
	{
		return this;
	}

	internal DomainViewModelsContainer VariantsContainer()
	{
		return this;
	}

	internal DomainViewModelsContainer GetHighlightsViewModel()
	{
		return this;
	}

	#endregion

	#region Labels

	internal ReadOnlyObservableCollection<LabelViewModel> Labels
	{
		get { return _readOnlyLabels; }
	}

	internal DomainViewModelsContainer LabelsContainer()
	{
		return this;
	}

	internal DomainViewModelsContainer GetLabelModels()
	{
		return this;
	}

	internal DomainViewModelsContainer GetLabelsViewModel()
	{
		return this;
	}

	#endregion

	#region Sidebar items

	internal DomainViewModelsContainer GetSidebar()
	{
		return this;
	}

	internal DomainViewModelsContainer GetSidebarModels()
	{
		return this;
	}

	internal DomainViewModelsContainer GroupingContainer()
	{
		return this;
	}

	internal DomainViewModelsContainer GetSidebarViewModel()
	{
		return this;
	}

	/// <summary>
	/// The folder and group view models (filtered lists of them order them by Index).
	/// </summary>
	internal ReadOnlyObservableCollection<SidebarItemViewModelBase> GetAllItemsOrdered()
	{
		return _sidebarItems.ReadOnlyItems();
	}

	internal ReadOnlyObservableCollection<SidebarItemViewModelBase> GetSidebarItems()
	{
		return _sidebarItems.ReadOnlyItems();
	}

	internal ReadOnlyObservableCollection<SidebarItemViewModelBase> Groups()
	{
		return _sidebarItems.ReadOnlyItems();
	}

	internal ReadOnlyObservableCollection<SidebarItemViewModelBase> GetAllSidebarElements()
	{
		return _sidebarItems.ReadOnlyItems();
	}

	internal ReadOnlyObservableCollection<SidebarItemViewModelBase> GetRootSidebarItems()
	{
		return _sidebarItems.ReadOnlyItems();
	}

	#endregion

	#region Licenses

	internal LicenseListViewModel Licenses
	{
		get { return _licenses; }
	}

	internal LicenseListViewModel LicenseContainer()
	{
		return _licenses;
	}

	#endregion
}
