/*
 * Turns three routed click events into plain Action callbacks: one for the tree, one for the first
 * list and one for the second list. Subscribers can join through the three UserChanged events or
 * call the Add/Remove methods directly. Both paths change the same private delegate fields, so a
 * handler added one way can be removed the other way. SelectFirstTab only marks DistributorTab as
 * selected.
 */
namespace Snippets.UI.Views.Controls
{
	using System;
	using System.Windows;

	/// <summary>
	/// Interaction logic for DistributorView.xaml
	/// </summary>
	public sealed partial class DistributorView : IDistributorCallbacks
	{
		/// <summary>
		/// Multicast delegate that stays null until a handler is added; adding the same handler
		/// twice makes it run twice per click.
		/// </summary>
		private Action firstListClicked;

		private Action secondListClicked;

		private Action treeClicked;

		public DistributorView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The tree holds the groups, the first list the highlights, the second the labels.
		/// </summary>
		public event Action UserChangedGroupsList
		{
			add { AddTreeClicked(value); }
			remove { RemoveTreeClicked(value); }
		}

		public event Action UserChangedHighlightsList
		{
			add { AddFirstListClicked(value); }
			remove { RemoveFirstListClicked(value); }
		}

		public event Action UserChangedLabelsList
		{
			add { AddSecondListClicked(value); }
			remove { RemoveSecondListClicked(value); }
		}

		public void SelectFirstTab()
		{
			DistributorTab.IsSelected = true;
		}

		public void AddFirstListClicked(Action handler)
		{
			firstListClicked += handler;
		}

		public void RemoveFirstListClicked(Action handler)
		{
			firstListClicked -= handler;
		}

		public void AddSecondListClicked(Action handler)
		{
			secondListClicked += handler;
		}

		public void RemoveSecondListClicked(Action handler)
		{
			secondListClicked -= handler;
		}

		public void AddTreeClicked(Action handler)
		{
			treeClicked += handler;
		}

		public void RemoveTreeClicked(Action handler)
		{
			treeClicked -= handler;
		}

		/// <summary>
		/// Null-conditional invoke turns a click with no subscribers into a no-op.
		/// </summary>
		private void FirstListClick(object sender, RoutedEventArgs e)
		{
			firstListClicked?.Invoke();
		}

		private void TreeClick(object sender, RoutedEventArgs e)
		{
			treeClicked?.Invoke();
		}

		private void SecondListClick(object sender, RoutedEventArgs e)
		{
			secondListClicked?.Invoke();
		}
	}
}
