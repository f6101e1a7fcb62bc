/*
 * Builds the state behind the distributors window, where a local add-in's highlight, label and
 * group filters are shown as ticks and saved back as key arrays. The constructor subscribes to the
 * callback events and both distributor containers. It then wraps the domain highlights, labels and
 * top-level sidebar groups as selectable items and picks a starting distributor. Setting
 * SelectedDistributor to a local distributor loads that distributor's filters into the tick flags.
 * Each user-change event reads the ticks back and overwrites the matching filter array. Dispose
 * undoes the subscriptions and must be called to detach from the callback interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Snippets.Distributing;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels.Distributing
{
    public class DistributorsWindowViewModel : ViewModelBase, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Stores the collaborators first, because the event handlers and the SelectedDistributor
        /// setter both use _callbackInterface.
        /// </summary>
        internal DistributorsWindowViewModel(IDistributorCallbacks callbackInterface, DomainViewModelsContainer rootContainer)
        {
            _callbackInterface = callbackInterface;
            _rootContainer = rootContainer;

            _callbackInterface.UserChangedGroupsList += CallbackInterface_UserChangedGroupsList;
            _callbackInterface.UserChangedLabelsList += CallbackInterface_UserChangedLabelsList;
            _callbackInterface.UserChangedHighlightsList += CallbackInterface_UserChangedHighlightsList;
            // Holds every value of the enum, in the order Enum.GetValues returns them, which is
            // the order of their underlying values.
            _filterSelectionTypes = Enum.GetValues(typeof(DistributorFilterSelectionTypeEnum)).Cast<DistributorFilterSelectionTypeEnum>().ToArray();

            _distributorsViewModelsContainer = new DistributorsViewModelsContainer();
            // Each Subscribe here is paired with an Unsubscribe in Dispose.
            _distributorsViewModelsContainer.Subscribe();
            _onlineDistributorsViewModelsContainer = new OnlineDistributorsViewModelsContainer();
            _onlineDistributorsViewModelsContainer.Subscribe();

            // Both inner collections are handed to one list so the view can bind to local and
            // online distributors together; Dispose releases it.
            _allDistributors = new CompositeList<DistributorBaseViewModel>(
                _distributorsViewModelsContainer.GetInnerCollection(),
                _onlineDistributorsViewModelsContainer.GetInnerCollection());

            // Highlights and labels are sorted by name, while groups keep the sidebar's own order.
            _highlights = _rootContainer.GetHighlightsViewModel().Highlights.Select(h => new SelectableHighlightViewModel(h)).OrderBy(h => h.Name).ToArray();
            _labels = _rootContainer.GetLabelsViewModel().Labels.Select(l => new SelectableLabelViewModel(l)).OrderBy(l => l.Name).ToArray();
            // Only items with no parent become roots here; their descendants come in through the
            // recursive Children of each wrapper.
            _groups = _rootContainer.GetSidebarViewModel().GetRootSidebarItems().Where(g => g.Parent == null).Select(g => new SelectableSidebarItemViewModel(g)).ToArray();

            // Local distributors take priority over online ones, and within a set the
            // alphabetically first DisplayName wins. If both sets are empty, SelectedDistributor
            // stays null and its setter never runs.
            if (_distributorsViewModelsContainer.GetInnerCollection().Any())
            {
                SelectedDistributor = _distributorsViewModelsContainer.GetInnerCollection().OrderBy(d => d.DisplayName).First();
            }
            else if (_onlineDistributorsViewModelsContainer.GetInnerCollection().Any())
            {
                SelectedDistributor = _onlineDistributorsViewModelsContainer.GetInnerCollection().OrderBy(d => d.DisplayName).First();
            }
        }

        #endregion

        #region Event Handlers

        private void CallbackInterface_UserChangedHighlightsList()
        {
            // Replaces the whole filter with the keys of all currently ticked highlights, in name
            // order, rather than adding or removing one key.
            SelectedLocalDistributor.FilteredHighlights = _highlights.Where(h => h.IsSelected).Select(h => h.GetHighlightKey()).ToArray();
        }

        private void CallbackInterface_UserChangedLabelsList()
        {
            SelectedLocalDistributor.FilteredLabels = _labels.Where(l => l.IsSelected).Select(l => l.GetLabelKey()).ToArray();
        }

        private void CallbackInterface_UserChangedGroupsList()
        {
            // Group ticks are spread over a tree, so they are collected recursively instead of
            // with a flat Where.
            SelectedLocalDistributor.FilteredGroups = GetSelectedGroupsKeys(_groups);
        }

        /// <summary>
        /// Walks depth first and adds a parent's key before its descendants' keys. Children are
        /// searched even when their parent is unticked. Example: A ticked with child B ticked, and
        /// C unticked with child D ticked, gives [A, B, D].
        /// </summary>
        private static string[] GetSelectedGroupsKeys(IEnumerable<SelectableSidebarItemViewModel> groups)
        {
            List<string> result = new List<string>();

            foreach(var group in groups)
            {
                if (group.IsSelected)
                {
                    result.Add(group.GetGroupKey());
                }

                result.AddRange(GetSelectedGroupsKeys(group.Children));
            }

            return result.ToArray();
        }

        #endregion

        #region Public Properties

        public IList<DistributorBaseViewModel> AllDistributors
        {
            get
            {
                return _allDistributors;
            }
        }

        public IList<OnlineDistributorViewModel> OnlineDistributors
        {
            get
            {
                return _onlineDistributorsViewModelsContainer.GetInnerCollection();
            }
        }

        public DistributorFilterSelectionTypeEnum[] FilterSelectionTypes
        {
            get
            {
                return _filterSelectionTypes;
            }
        }

        public SelectableSidebarItemViewModel[] GroupsTree
        {
            get
            {
                return _groups;
            }
        }

        public SelectableHighlightViewModel[] AllHighlights
        {
            get
            {
                return _highlights;
            }
        }

        public SelectableLabelViewModel[] AllLabels
        {
            get
            {
                return _labels;
            }
        }

        public DistributorBaseViewModel SelectedDistributor
        {
            get
            {
                return _selectedDistributor;
            }
            set
            {
                _selectedDistributor = value;
                // SelectedLocalDistributor and SelectedOnlineDistributor are derived from the same
                // field, so their bindings are told to refresh too.
                RaisePropertyChanged("SelectedDistributor");
                RaisePropertyChanged("SelectedLocalDistributor");
                RaisePropertyChanged("SelectedOnlineDistributor");

                // When the selection is an online distributor, no filters are loaded and the tick
                // flags keep whatever the previous local distributor left.
                if (SelectedLocalDistributor != null)
                {
                    // The panel shows its first tab again; the Fill calls below reload the ticks
                    // from the newly selected add-in.
                    _callbackInterface.SelectFirstTab();

                    if (_selectedDistributor != null)
                    {
                        FillSelectedHighlights(this.AllHighlights, this.SelectedLocalDistributor.FilteredHighlights);
                        FillSelectedLabels(this.AllLabels, this.SelectedLocalDistributor.FilteredLabels);
                        FillSelectedGroups(this.GroupsTree, this.SelectedLocalDistributor.FilteredGroups);
                    }
                }
            }
        }

        public DistributorViewModel SelectedLocalDistributor
        {
            get
            {
                return _selectedDistributor as DistributorViewModel;
            }
        }

        public OnlineDistributorViewModel SelectedOnlineDistributor
        {
            get
            {
                return _selectedDistributor as OnlineDistributorViewModel;
            }
        }

        private static void FillSelectedHighlights(IEnumerable<SelectableHighlightViewModel> highlights, IEnumerable<string> filteredHighlights)
        {
            foreach(var highlight in highlights)
            {
                // Contains scans the filter for each highlight, so this costs items times keys.
                highlight.IsSelected = filteredHighlights.Contains(highlight.GetHighlightKey());
            }
        }

        private static void FillSelectedLabels(IEnumerable<SelectableLabelViewModel> labels, IEnumerable<string> filteredLabels)
        {
            foreach (var label in labels)
            {
                label.IsSelected = filteredLabels.Contains(label.GetLabelKey());
            }
        }

        /// <summary>
        /// A parent and its children are set independently: ticking a group's key does not tick the
        /// groups below it.
        /// </summary>
        private static void FillSelectedGroups(IEnumerable<SelectableSidebarItemViewModel> groups, IEnumerable<string> filteredGroups)
        {
            foreach (var group in groups)
            {
                group.IsSelected = filteredGroups.Contains(group.GetGroupKey());
                FillSelectedGroups(group.Children, filteredGroups);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Searches local distributors only, comparing models with ==. With no match the current
        /// selection is left unchanged.
        /// </summary>
        public void SelectDistributorByModel(DistributorModel model)
        {
            var viewModel = _distributorsViewModelsContainer.GetInnerCollection().FirstOrDefault(d => d.Model == model);
            if (viewModel != null)
            {
                this.SelectedDistributor = viewModel;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Releases in roughly the reverse order of construction; afterwards the callback
            // events no longer reach this instance.
            _allDistributors.Dispose();
            _distributorsViewModelsContainer.Unsubscribe();
            _onlineDistributorsViewModelsContainer.Unsubscribe();

            _callbackInterface.UserChangedGroupsList -= CallbackInterface_UserChangedGroupsList;
            _callbackInterface.UserChangedLabelsList -= CallbackInterface_UserChangedLabelsList;
            _callbackInterface.UserChangedHighlightsList -= CallbackInterface_UserChangedHighlightsList;
        }

        #endregion

        #region Member Variables

        private readonly IDistributorCallbacks _callbackInterface;
        private readonly DomainViewModelsContainer _rootContainer;
        private readonly DistributorsViewModelsContainer _distributorsViewModelsContainer;
        private readonly OnlineDistributorsViewModelsContainer _onlineDistributorsViewModelsContainer;
        /// <summary>
        /// Presents both distributor containers' collections as one list for AllDistributors.
        /// </summary>
        private readonly CompositeList<DistributorBaseViewModel> _allDistributors;
        /// <summary>
        /// Either a local or an online distributor, or null; the two typed properties cast it with
        /// as.
        /// </summary>
        private DistributorBaseViewModel _selectedDistributor;
        private readonly DistributorFilterSelectionTypeEnum[] _filterSelectionTypes;
        private readonly SelectableHighlightViewModel[] _highlights;
        private readonly SelectableLabelViewModel[] _labels;
        /// <summary>
        /// Roots of the selectable group tree; deeper levels are reached only through Children.
        /// </summary>
        private readonly SelectableSidebarItemViewModel[] _groups;

        #endregion
    }
}
