/*
 * A presenter holds the window's logic: it is created and initialised on load and told when the
 * window closes. The distributor list gets focus each time the window is activated.
 */
using System;
using System.Windows;

namespace Snippets.UI.Views
{
	public sealed partial class DistributorsWindow : Window
	{
		private DistributorWindowPresenter _presenter;

		public DistributorsWindow()
		{
			this.InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this._presenter = new DistributorWindowPresenter(this);
			this._presenter.Init();
		}

		private void OnClosed(object sender, EventArgs e)
		{
			// Assumes Loaded ran first; otherwise _presenter is still null here.
			this._presenter.FormClosed();
		}

		private void OnActivated(object sender, EventArgs e)
		{
			this.DistributorList.Focus();
		}
	}
}
