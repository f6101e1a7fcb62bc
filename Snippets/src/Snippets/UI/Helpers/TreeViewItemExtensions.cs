/*
 * Counts the TreeViewItem ancestors between an item and its TreeView in the visual tree, so a
 * top-level item returns 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Snippets.UI.Helpers {
  static class TreeViewItemExtensions {
    public static int GetDepth( this TreeViewItem item ) {
      DependencyObject parent = VisualTreeHelper.GetParent( item );
      int depth = 0;
      while ( parent != null && !( parent is TreeView ) ) {
        if ( parent is TreeViewItem ) {
          depth++;
        }
        parent = VisualTreeHelper.GetParent( parent );
      }
      return depth;
    }
  }
}
