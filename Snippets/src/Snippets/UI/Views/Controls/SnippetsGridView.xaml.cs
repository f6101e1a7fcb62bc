/*
 * Lets the user show or hide the snippet grid's columns. A right-click inside the column header
 * area opens a freshly built menu with one checkable entry per column, and each entry's check
 * state mirrors its column's visibility at that moment. Toggling an entry changes the visibility
 * of the column stored in its Tag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Snippets.UI.Views.Controls
{
    public sealed partial class SnippetsGridView : UserControl
    {
        public SnippetsGridView()
        {
            InitializeComponent();
        }

        private void SnippetListMouseDown(Object sender, MouseButtonEventArgs e)
        {
            // The walk up the visual tree decides whether the click landed in the header row;
            // marking the event handled stops further handling of that right-click.
            if ((e.RightButton == MouseButtonState.Pressed) && RecurseForParent(e.OriginalSource, typeof(DataGridColumnHeadersPresenter)))
            {
                e.Handled = true;

                var cm = new ContextMenu();
                // Indexes 0 to 5 must match the order of columnsGrid's columns, because each entry
                // looks up its column by position.
                cm.Items.Add(CreateColumnHeaderContextMenuItem(0, "Starred"));
                cm.Items.Add(CreateColumnHeaderContextMenuItem(1, "Locked"));
                cm.Items.Add(CreateColumnHeaderContextMenuItem(2, "Title"));
                cm.Items.Add(CreateColumnHeaderContextMenuItem(3, "[Highlight]"));
                cm.Items.Add(CreateColumnHeaderContextMenuItem(4, "Created on"));
                cm.Items.Add(CreateColumnHeaderContextMenuItem(5, "Size"));
                cm.IsOpen = true;
            }
        }

        private MenuItem CreateColumnHeaderContextMenuItem(Int32 columnIndex, String name)
        {
            var menuItem = new MenuItem();
            // Tag carries the column itself, so the toggle handler needs no index lookup.
            menuItem.Tag = columnsGrid.Columns[columnIndex];
            menuItem.Header = name;
            menuItem.IsCheckable = true;
            // IsChecked is set before the handlers are attached, so this initial value does not
            // trigger a toggle.
            menuItem.IsChecked = (columnsGrid.Columns[columnIndex].Visibility == Visibility.Visible);
            menuItem.Checked += ToggleColumnHeaderMenuClick;
            menuItem.Unchecked += ToggleColumnHeaderMenuClick;
            // The highlight entry is listed but cannot be toggled.
            if ((String)menuItem.Header == "[Highlight]")
                menuItem.IsEnabled = false;
            return menuItem;
        }

        private void ToggleColumnHeaderMenuClick(Object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                var column = (DataGridColumn)menuItem.Tag;
                if (menuItem.IsChecked)
                {
                    column.Visibility = Visibility.Visible;
                }
                else
                {
                    // A column is hidden only while more than one column is visible, so at least
                    // one always stays. For example, if only Title is visible, the count is 1 and
                    // Title stays shown.
                    if (columnsGrid.Columns.Where(x => x.Visibility == Visibility.Visible).Count() > 1)
                        column.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The walk starts at the item's parent, not the item itself, and needs the exact type, not
        /// a subclass. Reaching a Window ends the walk with false.
        /// </summary>
        private static Boolean RecurseForParent(Object item, Type type)
        {
            do
            {
                item = VisualTreeHelper.GetParent((DependencyObject)item);
                if (item is Window)
                    return false;
            } while (item.GetType() != type);
            return true;
        }
    }
}
