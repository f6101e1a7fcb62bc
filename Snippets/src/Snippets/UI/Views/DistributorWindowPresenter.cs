using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Snippets.UI.ViewModels.Distributing;

namespace Snippets.UI.Views
{
	/// <summary>
	/// Joins the Distributors window to its view model (the DataContext, set before the window is
	/// shown): groups the list under each entry's category and shows the details panel that fits the
	/// selected entry, the installed add-in's or the online one's.
	/// </summary>
	internal sealed class DistributorWindowPresenter
	{
		private readonly DistributorsWindow _window;
		private DistributorsWindowViewModel _viewModel;

		public DistributorWindowPresenter(DistributorsWindow window)
		{
			_window = window;
		}

		public void Init()
		{
			_window.DistributorList.Items.GroupDescriptions.Add(new PropertyGroupDescription("Category"));

			_viewModel = _window.DataContext as DistributorsWindowViewModel;
			if (_viewModel == null)
				return;

			_viewModel.PropertyChanged += ViewModel_PropertyChanged;
			ShowSelection();
		}

		public void FormClosed()
		{
			if (_viewModel != null)
				_viewModel.PropertyChanged -= ViewModel_PropertyChanged;
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SelectedDistributor")
				ShowSelection();
		}

		/// <summary>
		/// With nothing selected neither panel shows, so no checklist click reaches the view model
		/// without an installed add-in to store it in.
		/// </summary>
		private void ShowSelection()
		{
			_window.DistributorPanel.Visibility = _viewModel.SelectedLocalDistributor != null ? Visibility.Visible : Visibility.Collapsed;
			_window.OnlineDistributorPanel.Visibility = _viewModel.SelectedOnlineDistributor != null ? Visibility.Visible : Visibility.Collapsed;

			if (_viewModel.SelectedDistributor != null)
				_window.DistributorList.ScrollIntoView(_viewModel.SelectedDistributor);
		}
	}
}
