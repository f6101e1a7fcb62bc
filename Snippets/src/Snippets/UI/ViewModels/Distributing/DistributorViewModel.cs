/*
 * Presents one installed add-in to the UI by wrapping its DistributorModel and forwarding every
 * read and write to the DistributingFeature resolved from ServiceLocator on each access, so this
 * class itself keeps only the model and four command objects. The constructor registers handlers
 * for state, filter and activation events and for the shared updated-distributors collection, and
 * each handler turns a notification into PropertyChanged for the properties that read that data.
 * Filter-backed properties fetch the whole StandardFilter, change one field and store it back.
 * Update properties combine FindOnlineDistributor with the feature's pending Operations list.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Snippets.Distributing;
using Snippets.Distributing.SettingsFiles;
using Snippets.Distributing.Updates;

namespace Snippets.UI.ViewModels.Distributing
{
    /// <summary>
    /// View model for an installed add-in. It reads state live from DistributingFeature, so each
    /// getter reflects the current shared state, and the subscriptions below must be undone in
    /// DerivedDispose.
    /// </summary>
    public class DistributorViewModel : DistributorBaseViewModel
    {
        public DistributorViewModel(DistributorModel model) : base(model.DistributorId, model.DisplayName, model.Version)
        {
            // Model is assigned before any handler is registered below, so a handler that runs
            // right away already has a model to compare against.
            Model = model;
            // The turn-on property holds a RevokeDistributionCommand and the turn-off property a
            // DistributeCommand; what each does is defined in those command classes.
            _distributorTurnOnCommand = new RevokeDistributionCommand(this);
            _distributorTurnOffCommand = new DistributeCommand(this);
            // CheckUpdatesCommand is also the type OnlineDistributorViewModel uses for its install
            // command; both receive the owning view model.
            _distributorCheckUpdatesCommand = new CheckUpdatesCommand(this);
            _distributorUninstallCommand = new ArchiveDistributionCommand(this);

            // Each registration here has a matching removal in DerivedDispose, and adding one here
            // without its removal there would leave it registered after disposal.
            ServiceLocator.Resolve<DistributingFeature>().AddSnippetStateChanged(this.OnDistributorStateChanged);
            ServiceLocator.Resolve<DistributingFeature>().AddSnippetFilterChanged(this.OnDistributorFilterChanged);
            // On the next line the updates list is cast to INotifyCollectionChanged, so its
            // runtime type must implement that interface or the cast throws.
            ServiceLocator.Resolve<DistributingFeature>().AddActivationHandler(this.OnWarningStateChanged);
            ((INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().UpdatedDistributors).CollectionChanged += UpdatesAvailable_CollectionChanged;
        }

        /// <summary>
        /// Only the constructor assigns it, and every handler compares incoming models to it with
        /// the != operator.
        /// </summary>
        public DistributorModel Model { get; private set; }

        #region Distributor Distribution State Changed Event Handlers

        /// <summary>
        /// The feature raises this for every add-in, so each view model ignores events for models
        /// other than its own.
        /// </summary>
        private void OnDistributorStateChanged(DistributorModel distributor)
        {
            // With several add-ins shown, each event raises Enabled only on the view model whose
            // Model matches.
            if (distributor != Model)
            {
                return;
            }

            // Enabled is the property that reads IsSnippetEnabled, so it is the one raised.
            RaisePropertyChanged("Enabled");
        }

        #endregion

        #region Distributor Filter State Changed Event Handlers

        /// <summary>
        /// A filter change can touch any field, so every filter-backed property is refreshed.
        /// </summary>
        private void OnDistributorFilterChanged(DistributorModel distributor)
        {
            if (distributor != Model)
            {
                return;
            }

            // These eight names match the eight filter-backed properties below, so a new filter
            // property must be added here too or its bindings miss changes made elsewhere.
            RaisePropertyChanged("HasTabTrigger");
            RaisePropertyChanged("AreStarred");
            RaisePropertyChanged("GroupsFilterType");
            RaisePropertyChanged("FilteredGroups");
            RaisePropertyChanged("HighlightsFilterType");
            RaisePropertyChanged("FilteredHighlights");
            RaisePropertyChanged("LabelsFilterType");
            RaisePropertyChanged("FilteredLabels");
        }

        #endregion

        #region Distributor Warning Changed Event Handlers

        private void OnWarningStateChanged(DistributorModel distributor)
        {
            if (distributor != Model)
            {
                return;
            }

            // IsWarningActive reads IsSnippetActivating, which is why the activation event
            // refreshes it.
            RaisePropertyChanged("IsWarningActive");
        }

        #endregion

        #region Update Availability Changed Event Handlers

        /// <summary>
        /// Any change to the shared updates list may concern this add-in, so the update properties
        /// are re-evaluated without checking which item changed.
        /// </summary>
        private void UpdatesAvailable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // All three properties call GetUpdate, so they are raised together.
            RaisePropertyChanged("IsUpdateCommandAvailable");
            RaisePropertyChanged("IsUpdateAvailable");
            RaisePropertyChanged("UpdateCommandToolTip");
        }

        /// <summary>
        /// Refreshes the command availability, which also reads the Operations list, and the
        /// tooltip; IsUpdateAvailable is not raised here.
        /// </summary>
        protected override void InstallationStateChanged()
        {
            RaisePropertyChanged("IsUpdateCommandAvailable");
            RaisePropertyChanged("UpdateCommandToolTip");
        }

        #endregion

        /// <summary>
        /// Uses the same method groups as the constructor, so each delegate compares equal to the
        /// one added and is removed.
        /// </summary>
        public override void DerivedDispose()
        {
            ServiceLocator.Resolve<DistributingFeature>().RemoveSnippetStateChanged(this.OnDistributorStateChanged);
            ServiceLocator.Resolve<DistributingFeature>().RemoveSnippetFilterChanged(this.OnDistributorFilterChanged);
            ServiceLocator.Resolve<DistributingFeature>().RemoveActivationHandler(this.OnWarningStateChanged);
            ((INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().UpdatedDistributors).CollectionChanged -= UpdatesAvailable_CollectionChanged;
        }

        #region Commands

        #region Distributor Turn On/Off Commands

        /// <summary>
        /// Returns the same command instance on every read.
        /// </summary>
        public ICommand DistributorTurnOnCommand
        {
            get
            {
                return _distributorTurnOnCommand;
            }
        }

        /// <summary>
        /// Returns the DistributeCommand built in the constructor.
        /// </summary>
        public ICommand DistributorTurnOffCommand
        {
            get
            {
                return _distributorTurnOffCommand;
            }
        }

        #endregion

        #region Check For Distributor Updates Command

        public ICommand DistributorCheckUpdatesCommand
        {
            get
            {
                return _distributorCheckUpdatesCommand;
            }
        }

        #endregion

        #region Distributor Uninstall Command

        public ICommand DistributorUninstallCommand
        {
            get
            {
                return _distributorUninstallCommand;
            }
        }

        #endregion

        #endregion

        #region Menu Item Actions

        #region Distributor Turn On/Off Actions

        /// <summary>
        /// The setter toggles and ignores the value it is given: it flips the current state,
        /// whatever true or false is passed.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return ServiceLocator.Resolve<DistributingFeature>().IsSnippetEnabled(Model);
            }
            set
            {
                // Reading Enabled queries the feature, so the branch follows the current shared
                // state, not a cached value.
                if (Enabled)
                {
                    ServiceLocator.Resolve<DistributingFeature>().DisableSnippet(Model);
                }
                else
                {
                    ServiceLocator.Resolve<DistributingFeature>().EnableSnippet(Model);
                }

                // Raised directly, so the binding refreshes even if the feature sends no
                // state-changed event for this change.
                RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Passes the model flag through unchanged; no change notification is raised for it.
        /// </summary>
        public bool IsStaticApp
        {
            get
            {
                return Model.IsStaticApp;
            }
        }

        /// <summary>
        /// Decodes the stored icon bytes on every read; if they cannot be decoded, a warning is
        /// logged and no icon is shown instead of the exception reaching the binding.
        /// </summary>
        public override BitmapSource Icon
        {
            get
            {
                // A null buffer means no icon and returns without logging, whereas passing null to
                // MemoryStream would throw and be logged as a failure.
                if (Model.Icon == null)
                {
                    return null;
                }

                try
                {
                    // BitmapFrame.Create picks its decoder from the bytes themselves.
                    return BitmapFrame.Create(new MemoryStream(Model.Icon));
                }
                catch (Exception ex)
                {
                    Logger.LogWarning("Failed to read distributor icon '{0}'. Exception: {1}", DisplayName, ex);
                    return null;
                }
            }
        }

        #endregion

        #region Distributor Filter Settings

        /// <summary>
        /// Filter settings are read and written as a whole through the feature. Each setter below
        /// fetches the filter, changes one field and stores it again, so the SetFilter call is what
        /// persists the change.
        /// </summary>
        private StandardFilter Filter
        {
            get
            {
                // A fresh filter is fetched on every access, so the setters read it once into a
                // local and store that same object.
                return ServiceLocator.Resolve<DistributingFeature>().GetFilter(Model);
            }
            set
            {
                ServiceLocator.Resolve<DistributingFeature>().SetFilter(Model, value);
            }
        }

        public bool HasTabTrigger
        {
            get
            {
                return this.Filter.HasTabTrigger;
            }
            set
            {
                // The other filter fields are carried over from the fetched filter, so only
                // HasTabTrigger differs in what is stored.
                var filter = this.Filter;
                filter.HasTabTrigger = value;
                this.Filter = filter;

                // Raised after SetFilter, so listeners read the stored value.
                this.RaisePropertyChanged("HasTabTrigger");
            }
        }

        public bool AreStarred
        {
            get
            {
                return this.Filter.AreStarred;
            }
            set
            {
                var filter = this.Filter;
                filter.AreStarred = value;
                this.Filter = filter;

                this.RaisePropertyChanged("AreStarred");
            }
        }

        public DistributorFilterSelectionTypeEnum GroupsFilterType
        {
            get
            {
                return this.Filter.GroupsFilterType;
            }
            set
            {
                var filter = this.Filter;
                filter.GroupsFilterType = value;
                this.Filter = filter;

                this.RaisePropertyChanged("GroupsFilterType");
            }
        }

        /// <summary>
        /// The array is stored as given; the window builds a new one from its ticked tree nodes,
        /// and an empty array means no group is ticked.
        /// </summary>
        public string[] FilteredGroups
        {
            get
            {
                return this.Filter.FilteredGroups;
            }
            set
            {
                var filter = this.Filter;
                filter.FilteredGroups = value;
                this.Filter = filter;

                this.RaisePropertyChanged("FilteredGroups");
            }
        }

        public DistributorFilterSelectionTypeEnum HighlightsFilterType
        {
            get
            {
                return this.Filter.HighlightsFilterType;
            }
            set
            {
                var filter = this.Filter;
                filter.HighlightsFilterType = value;
                this.Filter = filter;

                this.RaisePropertyChanged("HighlightsFilterType");
            }
        }

        public string[] FilteredHighlights
        {
            get
            {
                return this.Filter.FilteredHighlights;
            }
            set
            {
                var filter = this.Filter;
                filter.FilteredHighlights = value;
                this.Filter = filter;

                this.RaisePropertyChanged("FilteredHighlights");
            }
        }

        public DistributorFilterSelectionTypeEnum LabelsFilterType
        {
            get
            {
                return this.Filter.LabelsFilterType;
            }
            set
            {
                var filter = this.Filter;
                filter.LabelsFilterType = value;
                this.Filter = filter;

                this.RaisePropertyChanged("LabelsFilterType");
            }
        }

        public string[] FilteredLabels
        {
            get
            {
                return this.Filter.FilteredLabels;
            }
            set
            {
                var filter = this.Filter;
                filter.FilteredLabels = value;
                this.Filter = filter;

                this.RaisePropertyChanged("FilteredLabels");
            }
        }

        #endregion

        #region Distributor Preferences

        /// <summary>
        /// Passes through the model's control; this view model neither creates nor caches it.
        /// </summary>
        public FrameworkElement CustomPreferencesControl
        {
            get
            {
                return Model.CustomPreferencesControl;
            }
        }

        #endregion

        #endregion

        #region Warning Properties 

        public override bool IsWarningActive
        {
            get
            {
                // True while the feature reports this add-in as activating.
                return ServiceLocator.Resolve<DistributingFeature>().IsSnippetActivating(Model);
            }
        }

        #endregion

        #region Settings and Options

        public override string Category
        {
            get
            {
                // Fixed group name for installed add-ins; OnlineDistributorViewModel returns a
                // different one, which keeps the two kinds apart.
                return "My Installed Add-ins";
            }
        }

        #endregion  

        #region Update Availability Properties

        /// <summary>
        /// An update can be started only when one exists and no install step already carries this
        /// add-in's id, which keeps a second install of the same add-in from being queued.
        /// </summary>
        public bool IsUpdateCommandAvailable
        {
            get
            {
                // Example: with an online version found and an operation named after this
                // DistributorId queued, IsUpdateAvailable is true but this returns false; && skips
                // the Operations scan when no update exists.
                return IsUpdateAvailable
                    && ServiceLocator.Resolve<DistributingFeature>().Operations.All(i => i.Name != Model.DistributorId);
            }
        }

        public bool IsUpdateAvailable
        {
            get
            {
                return GetUpdate() != null;
            }
        }

        /// <summary>
        /// Empty when no update exists; otherwise names the online version, for example "version
        /// '2.1' online".
        /// </summary>
        public string UpdateCommandToolTip
        {
            get
            {
                OnlineDistributor update = GetUpdate();
                if (update == null)
                {
                    return string.Empty;
                }

                return string.Format("Update this installation with the version '{0}' online", update.Version);
            }
        }

        /// <summary>
        /// Looks up the online entry by DistributorId, and each update property calls this, so
        /// every read queries the feature anew.
        /// </summary>
        private OnlineDistributor GetUpdate()
        {
            return ServiceLocator.Resolve<DistributingFeature>().FindOnlineDistributor(Model.DistributorId);
        }

        #endregion

        /// <summary>
        /// Each command is created once in the constructor and never replaced.
        /// </summary>
        private readonly ICommand _distributorTurnOnCommand;
        private readonly ICommand _distributorTurnOffCommand;
        private readonly ICommand _distributorCheckUpdatesCommand;
        private readonly ICommand _distributorUninstallCommand;
    }
}
