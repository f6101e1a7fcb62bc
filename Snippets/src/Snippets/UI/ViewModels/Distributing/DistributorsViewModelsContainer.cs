using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Snippets.UI.ViewModels.Distributing
{
    /// <summary>
    /// One view model per mounted add-in, kept in step with the feature's add-ins from Subscribe to
    /// Unsubscribe. The catalog changes on worker threads, so the list follows on the UI thread.
    /// Unsubscribe disposes the view models.
    /// </summary>
    internal sealed class DistributorsViewModelsContainer
    {
        #region Public Methods

        public void Subscribe()
        {
            _subscribed = true;
            ((INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().Distributors).CollectionChanged += Distributors_CollectionChanged;
            Update();
        }

        public void Unsubscribe()
        {
            _subscribed = false;
            ((INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().Distributors).CollectionChanged -= Distributors_CollectionChanged;

            foreach (var viewModel in _viewModels)
            {
                viewModel.Dispose();
            }
            _viewModels.Clear();
        }

        public ObservableCollection<DistributorViewModel> GetInnerCollection()
        {
            return _viewModels;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Queued rather than waited for: the catalog raises this while holding its lock.
        /// </summary>
        private void Distributors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ServiceLocator.CurrentApp().GetUiDispatcher().BeginInvoke(new Action(Update));
        }

        /// <summary>
        /// Drops the view models of add-ins no longer mounted and adds one for each new add-in.
        /// </summary>
        private void Update()
        {
            if (!_subscribed)
            {
                return;
            }

            var models = ServiceLocator.Resolve<DistributingFeature>().Distributors.ToArray();

            foreach (var viewModel in _viewModels.Where(v => !models.Contains(v.Model)).ToArray())
            {
                _viewModels.Remove(viewModel);
                viewModel.Dispose();
            }

            foreach (var model in models.Where(m => _viewModels.All(v => v.Model != m)))
            {
                _viewModels.Add(new DistributorViewModel(model));
            }
        }

        #endregion

        #region Member Variables

        private readonly ObservableCollection<DistributorViewModel> _viewModels = new ObservableCollection<DistributorViewModel>();
        private bool _subscribed;

        #endregion
    }
}
