using System;
using System.Collections.Specialized;
using System.Windows.Media.Imaging;

namespace Snippets.UI.ViewModels.Distributing
{
    /// <summary>
    /// An entry of the Distributors window's list: an installed add-in or one offered online. It
    /// tells the subclass when the installs under way change (InstallationStateChanged); Dispose drops
    /// that subscription and then the subclass's own (DerivedDispose).
    /// </summary>
    public abstract class DistributorBaseViewModel : ViewModelBase, IDisposable
    {
        #region Constructors

        protected DistributorBaseViewModel(string distributorId, string displayName, Version version)
        {
            _distributorId = distributorId;
            _displayName = displayName;
            _version = version;

            ((INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().Operations).CollectionChanged += Operations_CollectionChanged;
        }

        #endregion

        #region Public Properties

        public string DistributorId
        {
            get
            {
                return _distributorId;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        public Version Version
        {
            get
            {
                return _version;
            }
        }

        public abstract BitmapSource Icon { get; }

        public abstract bool IsWarningActive { get; }

        /// <summary>
        /// The heading the window's list shows the entry under.
        /// </summary>
        public abstract string Category { get; }

        #endregion

        #region Public Methods

        public Version GetVersion()
        {
            return _version;
        }

        #endregion

        #region Installation State

        private void Operations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InstallationStateChanged();
        }

        /// <summary>
        /// An install or update started or ended; it may concern this add-in.
        /// </summary>
        protected virtual void InstallationStateChanged()
        {
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            ((INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().Operations).CollectionChanged -= Operations_CollectionChanged;
            DerivedDispose();
        }

        public virtual void DerivedDispose()
        {
        }

        #endregion

        #region Member Variables

        private readonly string _distributorId;
        private readonly string _displayName;
        private readonly Version _version;

        #endregion
    }
}
