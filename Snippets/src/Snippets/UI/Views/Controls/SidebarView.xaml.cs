/*
 * Handles events from the sidebar tree. It copies the tree's selection into the main view model's
 * sidebar. On each right-button press it builds a context menu for the item under the pointer. F2
 * or a double-click starts in-place renaming. Each handler first finds the tree item container for
 * the event's source, then reads that container's header as a sidebar element, and stops if either
 * one is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Snippets.UI.Helpers;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Sidebar;

namespace Snippets.UI.Views.Controls
{
    public sealed partial class SidebarView
    {
        public SidebarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Library, highlights and labels entries clear the sidebar's selected node instead of
        /// becoming it. A selected item that is not a sidebar element also ends up as null.
        /// </summary>
        private void SourcesSelectionChanged(Object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            var newValue = sidebarTree.SelectedItem as SidebarElementViewModelBase;
            MainWindowViewModel mainWindowViewModel = ServiceLocator.CurrentApp().GetMainViewModel();
            if (newValue is LibraryElementViewModel || newValue is HighlightsElementViewModel || newValue is LabelsElementViewModel)
            {
                mainWindowViewModel.Sidebar.SelectedNode = null;
                return;
            }
            mainWindowViewModel.Sidebar.SelectedNode = newValue;
        }

        /// <summary>
        /// The menu is rebuilt on every press, before the button is released, so it reflects the
        /// item's state at that moment.
        /// </summary>
        private void TreeViewItemPreviewMouseRightButtonDown(Object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = SidebarHelper.GetNearestContainer(e.OriginalSource);
            if (treeViewItem == null)
                return;
            var item = treeViewItem.Header as SidebarElementViewModelBase;
            if (item == null)
                return;
            treeViewItem.ContextMenu = ContextMenuBuilder.BuildContextMenu(item);
        }

        private void TreeViewItemPreviewMouseRightButtonUp(Object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = SidebarHelper.GetNearestContainer(e.OriginalSource);
            if (treeViewItem == null)
                return;
            var item = treeViewItem.Header as SidebarElementViewModelBase;
            if (item == null)
                return;
            // When the builder produced no menu, marking the release as handled stops it from
            // routing any further.
            e.Handled = (treeViewItem.ContextMenu == null);
        }

        private void TreeViewItemKeyDown(Object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
                e.Handled = StartEditing(e.OriginalSource);
        }

        private void TreeViewItemPreviewMouseDoubleClick(Object sender, MouseButtonEventArgs e)
        {
            e.Handled = StartEditing(e.OriginalSource);
        }

        /// <summary>
        /// Returns true only when the item accepts edit mode, so F2 and double-click are consumed
        /// only then and otherwise keep their normal handling.
        /// </summary>
        private Boolean StartEditing(Object source)
        {
            TreeViewItem treeViewItem = SidebarHelper.GetNearestContainer(source);
            if (treeViewItem == null)
                return false;
            var item = treeViewItem.Header as SidebarElementViewModelBase;
            if (item == null)
                return false;
            if (item.CanBeEdited)
            {
                item.InEditState = true;
                return true;
            }
            return false;
        }
    }
}
