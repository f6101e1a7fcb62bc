using System;
using System.Windows;

namespace Snippets.UI.Views
{
	public sealed partial class DistributorsWindow : Window
	{
		private DistributorWindowPresenter _controller;

		public DistributorsWindow()
		{
			this.InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Created on Loaded so the presenter sees a fully built window.
			this._controller = new DistributorWindowPresenter(this);
			this._controller.Init();
		}

		private void OnClosed(object sender, EventArgs e)
		{
			// Assumes Loaded ran first; otherwise _controller is still null here.
			this._controller.FormClosed();
		}

		private void OnActivated(object sender, EventArgs e)
		{
			this.DistributorList.Focus();
		}
	}
}
