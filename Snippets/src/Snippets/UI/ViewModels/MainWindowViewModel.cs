/*
 * Backs the main window. It takes a storage updater from the LinkRepository and shares it with a
 * domain view-model container and a sidebar view model. It exposes a filtered collection view of
 * snippets for either list or grid mode, and a grouped, sorted view of highlights. When the
 * sidebar's selected node changes, it moves its collection-change subscription to the new node's
 * snippets, clears the search and refreshes the active view. Storage snapshots and settings
 * updates are turned into UI work or property-change notifications. Dispose writes the view modes
 * back to settings and undoes each subscription taken in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Snippets.UI.ViewModels.Domain;
using Snippets.UI.ViewModels.Sidebar;

namespace Snippets.UI.ViewModels
{
	public class MainWindowViewModel : ViewModelBase, IDisposable
	{
		public MainWindowViewModel(IViewFeedback viewFeedback)
		{
			_viewFeedback = viewFeedback;
									
			// The same updater instance is passed to the container and the sidebar; Dispose
			// removes the snapshot handler and hands the updater back through ReleaseUpdater, so
			// both calls must stay paired with these.
			_storageUpdater = ServiceLocator.Resolve<LinkRepository>().CreateUpdater(true);
			_storageUpdater.AddSnapshotHandler(StorageUpdatedHandler);
			_domainViewModelsContainer = new DomainViewModelsContainer(_storageUpdater);

			_sidebarViewModel = new SidebarViewModel(_storageUpdater, _domainViewModelsContainer);
			_sidebarViewModel.PropertyChanged += SidebarViewModel_PropertyChanged;

			// Every command receives this view model and is created once; the Commands getters
			// below return these same instances for the object's lifetime.
			_openSnippetsTableViewCommand = new SnippetsTableViewAction(this);
			_openSnippetsListViewCommand = new ShowSnippetsListCommand(this);
			_openEditParametersViewCommand = new EditParametersCommand(this);
			_openViewParametersViewCommand = new ViewParametersViewAction(this);
			_openOnlyCodeViewCommand = new OnlyCodeCommand(this);
			_newSnippetCommand = new OpenHighlightCommand(this);
			_removeSnippetCommand = new RemoveSnippetAction(this);
			_restoreSnippetCommand = new RestoreSnippetAction(this);
			_deleteSnippetCommand = new DeleteSnippetAction(this);
			_moveSidebarItemCommand = new SidebarItemDropCommand(this);
			_moveSnippetToSidebarItemCommand = new RemoveFromSidebarCommand(this);
			_applicationExitCommand = new ApplicationExitAction(this);
			_checkForUpdatesCommand = new CheckForUpdatesAction(this);
			_showAboutWindowCommand = new AboutCommand(this);
			_addLabelCommand = new AddLabelAction(this);
			_removeLinkToLabelCommand = new RemoveLinkToLabelAction(this);
			_mergeLabelsCommand = new MergeLabelsAction(this);
			_removeLinkToGroupCommand = new RemoveLinkToGroupAction(this);
			_exportSnippetCommand = new ExportSnippetCommand(this);
			_openPreferencesWindowCommand = new OpenPreferencesCommand(this);
			_openLabelsWindowCommand = new LabelsCommand(this);
			_openDistributorsWindowCommand = new DistributorsCommand(this);
			_shareSnippetCommand = new ShareCommand(this);
			_searchActivateCommand = new SearchCommand(this);
			_copyCodeCommand = new CopyCodeAction(this);
			_distributorLocalInstallCommand = new DistributorInstallationsCommand(this);

            // Dispose removes this with a new delegate over the same method and target, which
            // works because delegate equality compares target and method.
            ServiceLocator.Resolve<SettingsStore>().FieldUpdated += new Action<SettingKey>(Settings_FieldUpdated);

			// The persisted modes are stored as ints and cast to the enums here; Dispose casts
			// them back and saves them.
			_detailedView = (DetailedViewEnum)ServiceLocator.Resolve<SettingsStore>().UiInspectorViewMode;
			_snippetsView = (SnippetsViewEnum)ServiceLocator.Resolve<SettingsStore>().UiSnippetsViewMode;

			// The view wraps the container's live highlights list rather than a copy, so
			// StorageUpdatedHandler only needs to call Refresh after the list is reordered.
			_groupedAndSortedHighlightsView = new ListCollectionView((IList)_domainViewModelsContainer.HighlightsContainer.Highlights);
			// The view is grouped by IsHidden and sorted by IsHidden first, so each group's items
			// are contiguous. Within a group, items are sorted by Name.
			_groupedAndSortedHighlightsView.GroupDescriptions.Add(new PropertyGroupDescription("IsHidden"));
			_groupedAndSortedHighlightsView.SortDescriptions.Add(new SortDescription("IsHidden", ListSortDirection.Ascending));
			_groupedAndSortedHighlightsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			
			// The subscription and the snippet views are set up before grid column settings are
			// loaded, because loading them needs the grid view to exist already.
			SubscribeOnSnippetsCollection();
			SetSnippetsViews();
			if(SnippetsView == SnippetsViewEnum.Grid)
				ViewFeedback.LoadSnippetsGridColumnSettings();
			
		}

		/// <summary>
		/// Grid column settings are saved only in grid mode, since SetSnippetsViews leaves the grid
		/// view null otherwise. The updater is released last, after its snapshot handler has been
		/// removed.
		/// </summary>
		public void Dispose()
		{
			ServiceLocator.Resolve<SettingsStore>().UiInspectorViewMode = (int)DetailedView;
			ServiceLocator.Resolve<SettingsStore>().UiSnippetsViewMode = (int)SnippetsView;
			if (SnippetsView == SnippetsViewEnum.Grid)
				ViewFeedback.SaveSnippetsGridColumnSettings();
            UnsubscribeFromSnippetsCollection();
            ServiceLocator.Resolve<SettingsStore>().FieldUpdated -= new Action<SettingKey>(Settings_FieldUpdated);
			_sidebarViewModel.PropertyChanged -= SidebarViewModel_PropertyChanged;
			_sidebarViewModel.Dispose();
			_domainViewModelsContainer.Dispose();
			_storageUpdater.RemoveSnapshotHandler(StorageUpdatedHandler);
			ServiceLocator.Resolve<LinkRepository>().ReleaseUpdater(_storageUpdater);
		}

		#region CodeEditor

		public FontFamily CodeEditorFont
		{
			get
			{
				// A new FontFamily is built on each read; changes reach bindings only through the
				// notification raised in Settings_FieldUpdated.
				return new FontFamily(ServiceLocator.Resolve<SettingsStore>().UiCodeEditorFontName);
			}
		}

		public double CodeEditorFontSize
		{
			get
			{
				return ServiceLocator.Resolve<SettingsStore>().UiCodeEditorFontSize;
			}
		}

		public bool CodeEditorWordWrap
		{
			get
			{
				return ServiceLocator.Resolve<SettingsStore>().UiCodeEditorWordWrap;
			}
			set
			{
				// There is no equality check, so writing the current value still stores it and
				// still raises the notification.
				ServiceLocator.Resolve<SettingsStore>().UiCodeEditorWordWrap = value;
				RaisePropertyChanged("CodeEditorWordWrap");
			}
		}

		public string CodeEditorTheme
		{
			get
			{
				return ServiceLocator.Resolve<SettingsStore>().UiCodeEditorTheme;
			}
		}

        /// <summary>
        /// Translates a settings key into the name of the matching editor property; any other key
        /// is ignored.
        /// </summary>
        private void Settings_FieldUpdated(SettingKey key)
        {
            if (key == SettingKey.UI_CodeEditor_FontName)
                RaisePropertyChanged("CodeEditorFont");
            else if (key == SettingKey.UI_CodeEditor_FontSize)
                RaisePropertyChanged("CodeEditorFontSize");
            else if (key == SettingKey.UI_CodeEditor_WordWrap)
                RaisePropertyChanged("CodeEditorWordWrap");
            else if (key == SettingKey.UI_CodeEditor_Theme)
                RaisePropertyChanged("CodeEditorTheme");
        }
        #endregion CodeEditor

		internal StorageUpdater UIStorageUpdater
		{
			get
			{
				return _storageUpdater;
			}
		}

		internal DomainViewModelsContainer ViewModelsContainer
		{
			get
			{
				return _domainViewModelsContainer;
			}
		}

		public IViewFeedback ViewFeedback
		{
			get
			{
				return _viewFeedback;
			}
		}

		#region ViewsMode

		/// <summary>
		/// Builds exactly one view over the container's snippets and nulls the other, so at most
		/// one is live. Only the list view gets a sort, newest DateAdded first. If the mode is
		/// neither List nor Grid, both fields keep their previous values. Both names are raised so
		/// bindings pick up the new view and drop the nulled one.
		/// </summary>
		public void SetSnippetsViews()
		{
			if (SnippetsView == SnippetsViewEnum.List)
			{
				_snippetsListView = new ListCollectionView(_domainViewModelsContainer.SnippetsContainer.Snippets);
				_snippetsListView.Filter = SnippetsView_Filter;
				_snippetsListView.SortDescriptions.Add(new SortDescription("DateAdded", ListSortDirection.Descending));
				_snippetsGridView = null;
			}
			else if (SnippetsView == SnippetsViewEnum.Grid)
			{
				_snippetsGridView = new ListCollectionView(_domainViewModelsContainer.SnippetsContainer.Snippets);
				_snippetsGridView.Filter = SnippetsView_Filter;				
				_snippetsListView = null;
			}
            RaisePropertyChanged("SnippetsListView");
            RaisePropertyChanged("SnippetsGridView");
		}

		/// <summary>
		/// A snippet passes only if a sidebar node is selected and that node's Snippets contains
		/// it. With an empty search every such snippet passes; otherwise SnippetMatcher decides.
		/// For example, a node holding 3 snippets with SearchText "" shows all 3.
		/// </summary>
		private bool SnippetsView_Filter(object o)
		{
			var snippetViewModel = (SnippetViewModel)o;

            if (Sidebar.SelectedNode == null || !Sidebar.SelectedNode.Snippets.Contains(snippetViewModel))
				return false;

			if (string.IsNullOrEmpty(SearchText))
				return true;
			else
				return SnippetMatcher.Matches(snippetViewModel,SearchText);
		}

		/// <summary>
		/// Refreshes only the view for the current mode, so the filter runs again with the current
		/// node and search text; this relies on SetSnippetsViews having built that view.
		/// </summary>
		public void RefreshActiveSnippetsView()
		{

			if (SnippetsView == SnippetsViewEnum.List)
				_snippetsListView.Refresh();
			else if (SnippetsView == SnippetsViewEnum.Grid)
				_snippetsGridView.Refresh();
		}

		public ListCollectionView SnippetsListView
		{
			get
			{
				return _snippetsListView;
			}
		}

		public ListCollectionView SnippetsGridView
		{
			get
			{
				return _snippetsGridView;
			}
		}

		#endregion

		#region ViewModel and related Events

		/// <summary>
		/// The new node's collection is subscribed before the refresh so later changes to it also
		/// refresh the view. Clearing SearchText refreshes only when the text was non-empty,
		/// because the setter returns early on equal values; the explicit refresh covers the case
		/// where it was already empty.
		/// </summary>
		private void SidebarViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SelectedNode")
			{
				UnsubscribeFromSnippetsCollection();
				SubscribeOnSnippetsCollection();
				SearchText = string.Empty;
				RefreshActiveSnippetsView();
				_viewFeedback.SelectFirstSnippet();
			}
		}

		private void SubscribeOnSnippetsCollection()
		{
			// Only a Snippets collection that implements INotifyCollectionChanged is subscribed;
			// otherwise the field stays null and changes to that node don't refresh the view.
			_subscribedSnippetsCollection = Sidebar.SelectedNode == null ? null : Sidebar.SelectedNode.Snippets as INotifyCollectionChanged;
			if (_subscribedSnippetsCollection != null)
				_subscribedSnippetsCollection.CollectionChanged += SubscribedSnippetsCollection_CollectionChanged;
		}

		private void UnsubscribeFromSnippetsCollection()
		{
			if (_subscribedSnippetsCollection != null)
			{
				_subscribedSnippetsCollection.CollectionChanged -= SubscribedSnippetsCollection_CollectionChanged;
				// Nulling the field makes a second call a no-op. Both Dispose and the sidebar
				// handler call this.
				_subscribedSnippetsCollection = null;
			}
		}

		private void SubscribedSnippetsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// BeginInvoke queues the work on the UI dispatcher without waiting, so the refresh
			// runs after the collection change has finished, whichever thread raised it.
			ServiceLocator.CurrentApp().GetUiDispatcher().BeginInvoke(new Action(() =>
			{
				RefreshActiveSnippetsView();
				ViewFeedback.FocusSelectedSnippet();
			}));
		}

		#endregion

		#region selection related

		public SnippetViewModel SelectedSnippet
		{
			get
			{
				// Returns null both when nothing is selected and when more than one snippet is
				// selected.
				if (SelectedSnippets.Count > 1) return null;
				return SelectedSnippets.FirstOrDefault();
			}
			set
			{
				// Selection is delegated to the view, and the setter raises nothing itself;
				// RaiseSelectionChanged is how both selection properties get announced.
				ViewFeedback.SelectSnippet(value);
			}
		}

		public IList<SnippetViewModel> SelectedSnippets
		{
			get
			{
				// Each read asks the view again, so the result reflects the view's current
				// selection rather than a cached list.
				return ViewFeedback.SelectedSnippets();
			}
		}

		public void RaiseSelectionChanged()
		{
			RaisePropertyChanged("SelectedSnippet");
			RaisePropertyChanged("SelectedSnippets");
		}

		#endregion

		#region Details

		public DetailedViewEnum DetailedView
		{
			get
			{
				return _detailedView;
			}
			set
			{
				if (_detailedView == value) return;
				_detailedView = value;
				RaisePropertyChanged("DetailedView");
			}
		}

		#endregion

		#region SnippetsView

		public SnippetsViewEnum SnippetsView
		{
			get
			{
				return _snippetsView;
			}
			set
			{
				if (_snippetsView == value) return;

				// Order matters here. Columns of the outgoing grid are saved while its view still
				// exists. The views are then rebuilt, and columns are loaded only once a new grid
				// view exists. Switching from List to Grid, for example, skips the save, builds
				// the grid view, then loads its columns.
				if (_snippetsView == SnippetsViewEnum.Grid)
					ViewFeedback.SaveSnippetsGridColumnSettings();

				_snippetsView = value;
				RaisePropertyChanged("SnippetsView");
				SetSnippetsViews();

				if (value == SnippetsViewEnum.Grid)
					ViewFeedback.LoadSnippetsGridColumnSettings();
			}
		}

		#endregion

		#region Sidebar

		public SidebarViewModel Sidebar
		{
			get
			{
				return _sidebarViewModel;
			}
		}		

		#endregion Sidebar

		#region Licenses and Highlights collections

		public IList<LicenseViewModel> AllLicenses
		{
            get
            {
                return _domainViewModelsContainer.Licenses.ReadOnlyLicenses();
            }
		}

		public IList<HighlightViewModel> AllHighlights
		{
			get
			{
				return _domainViewModelsContainer.HighlightsContainer.Highlights;
			}
		}

		public ListCollectionView GroupedAndSortedHighlightsView
		{
			get
			{
				return _groupedAndSortedHighlightsView;
			}
		}

		#endregion Licenses and Highlights collections

		#region Model events handling

		/// <summary>
		/// Each branch runs only when the snapshot reports changed items of that kind. Invoke
		/// blocks the calling thread until the UI dispatcher has run the work. Only highlights get
		/// a view refresh afterwards; licenses are exposed directly through AllLicenses.
		/// </summary>
		private void StorageUpdatedHandler(DataSnapshot changes)
		{
			if (CollectionGuards.HasItems(changes.UpdateHighlights()))
				ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() =>
				{
					CollectionExtensions.Shuffle(_domainViewModelsContainer.HighlightsContainer.Highlights);
					_groupedAndSortedHighlightsView.Refresh();
				}));

			if (CollectionGuards.HasItems(changes.UpdateLicenses()))
				ServiceLocator.CurrentApp().GetUiDispatcher().Invoke(new Action(() =>
				{
					CollectionExtensions.Shuffle(_domainViewModelsContainer.Licenses.ReadOnlyLicenses());
				}));
		}
		#endregion Model events handling
		
		#region Search
		public string SearchText
		{
			get { return _searchText; }
			set
			{
				// Equal values are ignored; any real change refreshes the active view at once,
				// re-running the filter.
				if (_searchText == value) return;
				_searchText = value;
				RaisePropertyChanged("SearchText");
				RefreshActiveSnippetsView();
			}
		}
		#endregion Search

		public void FocusAllSnippetsElement()
		{
			// Selection goes through the sidebar item's IsSelected flag instead of setting a node
			// on this view model.
			Sidebar.AllSnippetsElement.IsSelected = true;
		}

		#region Commands

		public ICommand OpenSnippetsTableViewCommand
		{
			get
			{
				return _openSnippetsTableViewCommand;
			}
		}

		public ICommand OpenSnippetsListViewCommand
		{
			get
			{
				return _openSnippetsListViewCommand;
			}
		}

		public ICommand OpenEditParametersViewCommand
		{
			get
			{
				return _openEditParametersViewCommand;
			}
		}

		public ICommand OpenViewParametersViewCommand
		{
			get
			{
				return _openViewParametersViewCommand;
			}
		}

		public ICommand OpenOnlyCodeViewCommand
		{
			get
			{
				return _openOnlyCodeViewCommand;
			}
		}
		
		public ICommand NewSnippetCommand
		{
			get
			{
				return _newSnippetCommand;
			}
		}

		public ICommand RemoveSnippetCommand
		{
			get
			{
				return _removeSnippetCommand;
			}
		}

		public ICommand RestoreSnippetCommand
		{
			get
			{
				return _restoreSnippetCommand;
			}
		}

		public ICommand DeleteSnippetCommand
		{
			get
			{
				return _deleteSnippetCommand;
			}
		}

		public ICommand MoveSidebarItemCommand
		{
			get
			{
				return _moveSidebarItemCommand;
			}
		}

		public ICommand MoveSnippetToSidebarItemCommand
		{
			get
			{
				return _moveSnippetToSidebarItemCommand;
			}
		}

		public ICommand ApplicationExitCommand
		{
			get
			{
				return _applicationExitCommand;
			}
		}

		public ICommand CheckForUpdatesCommand
		{
			get
			{
				return _checkForUpdatesCommand;
			}
		}

		public ICommand ShowAboutWindowCommand
		{
			get
			{
				return _showAboutWindowCommand;
			}
		}

		public ICommand AddLabelCommand
		{
			get
			{
				return _addLabelCommand;
			}
		}

		public ICommand RemoveLinkToLabelCommand
		{
			get
			{
				return _removeLinkToLabelCommand;
			}
		}

		public ICommand MergeLabelsCommand
		{
			get
			{
				return _mergeLabelsCommand;
			}
		}

		public ICommand RemoveLinkToGroupCommand
		{
			get
			{
				return _removeLinkToGroupCommand;
			}
		}

		public ICommand ExportSnippetCommand
		{
			get
			{
				return _exportSnippetCommand;
			}
		}

		public ICommand OpenPreferencesWindowCommand
		{
			get
			{
				return _openPreferencesWindowCommand;
			}
		}

		public ICommand OpenLabelsWindowCommand
		{
			get
			{
				return _openLabelsWindowCommand;
			}
		}
		
		public ICommand OpenDistributorsWindowCommand
		{
			get
			{
				return _openDistributorsWindowCommand;
			}
		}

		public ICommand ShareSnippetCommand
		{
			get
			{
				return _shareSnippetCommand;
			}
		}

		public ICommand SearchActivateCommand
		{
			get
			{
				return _searchActivateCommand;
			}
		}

		public ICommand CopyCodeCommand
		{
			get
			{
				return _copyCodeCommand;
			}
		}

		public ICommand DistributorLocalInstallCommand
		{
			get
			{
				return _distributorLocalInstallCommand;
			}
		}

		#endregion Commands
		
		/// <summary>
		/// The readonly fields are set once in the constructor. Of the two snippet views,
		/// SetSnippetsViews leaves at most one non-null.
		/// </summary>
		private readonly IViewFeedback _viewFeedback;
		private readonly StorageUpdater _storageUpdater;
		private readonly DomainViewModelsContainer _domainViewModelsContainer;
		private readonly SidebarViewModel _sidebarViewModel;
		private ListCollectionView _snippetsListView;
		private ListCollectionView _snippetsGridView;
		private ListCollectionView _groupedAndSortedHighlightsView;
		/// <summary>
		/// Keeps the exact collection that was subscribed, so unsubscribing targets it even after
		/// the sidebar's SelectedNode has already moved on.
		/// </summary>
		private INotifyCollectionChanged _subscribedSnippetsCollection;
		private DetailedViewEnum _detailedView;
		private SnippetsViewEnum _snippetsView;
		private string _searchText;
		private readonly ICommand _openSnippetsTableViewCommand; 
		private readonly ICommand _openSnippetsListViewCommand;
		private readonly ICommand _openEditParametersViewCommand;
		private readonly ICommand _openViewParametersViewCommand;
		private readonly ICommand _openOnlyCodeViewCommand;
		private readonly ICommand _newSnippetCommand;
		private readonly ICommand _removeSnippetCommand;
		private readonly ICommand _restoreSnippetCommand;
		private readonly ICommand _deleteSnippetCommand;
		private readonly ICommand _moveSidebarItemCommand;
		private readonly ICommand _moveSnippetToSidebarItemCommand;
		private readonly ICommand _applicationExitCommand;
		private readonly ICommand _checkForUpdatesCommand;
		private readonly ICommand _showAboutWindowCommand;
		private readonly ICommand _addLabelCommand;
		private readonly ICommand _removeLinkToLabelCommand;
		private readonly ICommand _mergeLabelsCommand;
		private readonly ICommand _removeLinkToGroupCommand;
		private readonly ICommand _exportSnippetCommand;
		private readonly ICommand _openPreferencesWindowCommand;
		private readonly ICommand _openLabelsWindowCommand;
		private readonly ICommand _openDistributorsWindowCommand;
		private readonly ICommand _shareSnippetCommand;
		private readonly ICommand _searchActivateCommand;
		private readonly ICommand _copyCodeCommand;
		private readonly ICommand _distributorLocalInstallCommand;
	}
}
