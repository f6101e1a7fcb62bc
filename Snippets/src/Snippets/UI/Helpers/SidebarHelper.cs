using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Snippets.UI.Helpers {
  internal static class SidebarHelper {
    /// <summary>
    /// Recursively looks for the nearest tree view item and returns it.
    /// </summary>
    /// <param name="element">Item to start search with.</param>
    public static TreeViewItem GetNearestContainer(object element) {
      // Walks up the visual tree until it reaches a TreeViewItem. It stops with null at a TreeView
      // or at any object that is not a DependencyObject, such as null itself.
      while ( !( element is TreeViewItem ) ) {
        if ( !( element is DependencyObject ) || element is TreeView ) {
          return null;
        }
        try {
          element = VisualTreeHelper.GetParent( (DependencyObject)element );
        } catch ( System.InvalidOperationException ) {
          return null;
        }
      }
      return (TreeViewItem)element;
    }
  }
}
