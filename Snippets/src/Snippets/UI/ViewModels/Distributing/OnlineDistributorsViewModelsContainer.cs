using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Snippets.Distributing.Updates;

namespace Snippets.UI.ViewModels.Distributing
{
    /// <summary>
    /// One view model per add-in the online gallery offers and that is not installed, kept in step
    /// with the feature's list from Subscribe to Unsubscribe, on the UI thread. Unsubscribe disposes
    /// the view models.
    /// </summary>
    internal sealed class OnlineDistributorsViewModelsContainer
    {
        #region Public Methods

        public void Subscribe()
        {
            _subscribed = true;
            ((INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().AvailableDistributors).CollectionChanged += AvailableDistributors_CollectionChanged;
            Update();
        }

        public void Unsubscribe()
        {
            _subscribed = false;
            ((INotifyCollectionChanged)ServiceLocator.Resolve<DistributingFeature>().AvailableDistributors).CollectionChanged -= AvailableDistributors_CollectionChanged;

            foreach (var viewModel in _viewModels)
            {
                viewModel.Dispose();
            }
            _viewModels.Clear();
            _models.Clear();
        }

        public ObservableCollection<OnlineDistributorViewModel> GetInnerCollection()
        {
            return _viewModels;
        }

        #endregion

        #region Event Handlers

        private void AvailableDistributors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ServiceLocator.CurrentApp().GetUiDispatcher().BeginInvoke(new Action(Update));
        }

        /// <summary>
        /// A gallery entry equal to one already listed keeps its view model, so a new reading of the
        /// gallery does not disturb the selection.
        /// </summary>
        private void Update()
        {
            if (!_subscribed)
            {
                return;
            }

            var models = ServiceLocator.Resolve<DistributingFeature>().AvailableDistributors.ToArray();

            for (int i = _models.Count - 1; i >= 0; i--)
            {
                if (!models.Contains(_models[i]))
                {
                    var viewModel = _viewModels[i];
                    _models.RemoveAt(i);
                    _viewModels.RemoveAt(i);
                    viewModel.Dispose();
                }
            }

            foreach (var model in models.Where(m => !_models.Contains(m)))
            {
                _models.Add(model);
                _viewModels.Add(new OnlineDistributorViewModel(model));
            }
        }

        #endregion

        #region Member Variables

        // The gallery entry of each view model, at the same index.
        private readonly List<OnlineDistributor> _models = new List<OnlineDistributor>();
        private readonly ObservableCollection<OnlineDistributorViewModel> _viewModels = new ObservableCollection<OnlineDistributorViewModel>();
        private bool _subscribed;

        #endregion
    }
}
