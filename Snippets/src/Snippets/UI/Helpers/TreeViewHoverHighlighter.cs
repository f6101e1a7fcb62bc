/*
 * Provides a read-only attached boolean, IsMouseDirectlyOverItem, that is true only for the single
 * tree view item recorded as hovered. Its value comes from a coerce callback that compares the
 * item with a static field. Mouse enter and leave on any tree view item trigger a full
 * reevaluation. The previous item is cleared and invalidated, then the innermost item under the
 * pointer becomes current and is invalidated.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Snippets.UI.Helpers {
  /// <summary>
  /// This helper defines MVVM dependency properties that allow us to
  /// change style triggers in sidebar items.
  /// </summary>
  internal static class TreeViewHoverHighlighter {
    /// <summary>
    /// Holds last hovered item.
    /// </summary>
    static TreeViewItem _currentItem;

    static TreeViewHoverHighlighter() {
      _currentItem = null;

      IsMouseDirectlyOverItemKey = DependencyProperty.RegisterAttachedReadOnly( "IsMouseDirectlyOverItem", typeof( bool ), typeof( TreeViewHoverHighlighter ),
                                      new FrameworkPropertyMetadata( null, CalculateIsMouseDirectlyOverItem ) );
      IsMouseDirectlyOverItemProperty = IsMouseDirectlyOverItemKey.DependencyProperty;
      EventManager.RegisterClassHandler(typeof(TreeViewItem), UIElement.MouseEnterEvent, new MouseEventHandler(MouseMovingsHandler), true);
      EventManager.RegisterClassHandler(typeof(TreeViewItem), UIElement.MouseLeaveEvent, new MouseEventHandler(MouseMovingsHandler), true);
    }

    public static bool GetIsMouseDirectlyOverItem( DependencyObject obj ) {
      return (bool)obj.GetValue( IsMouseDirectlyOverItemProperty );
    }

    static object CalculateIsMouseDirectlyOverItem( DependencyObject item, object value ) {
      // Value is true only for the recorded item, so at most one item reads true after coercion.
      return item == _currentItem;
    }

    static void MouseMovingsHandler(object sender, MouseEventArgs args) {
      ReevaluateProperty();
    }

    static void ReevaluateProperty() {
      if ( _currentItem != null ) {
        var oldItem = _currentItem;
        // The field is cleared before invalidating so the old item coerces to false.
        _currentItem = null;
        oldItem.InvalidateProperty( IsMouseDirectlyOverItemProperty );
      }
      var currentElement = Mouse.DirectlyOver;
      var item = SidebarHelper.GetNearestContainer( currentElement );
      if ( item == null ) {
        return;
      }
      // Items with library, highlights or labels headers are never marked as hovered. With the
      // pointer over one of them, no item is highlighted.
      if ( item.Header is ViewModels.Sidebar.LibraryElementViewModel ||
           item.Header is ViewModels.Sidebar.HighlightsElementViewModel ||
           item.Header is ViewModels.Sidebar.LabelsElementViewModel ) {
        return;
      }

      _currentItem = item;
      _currentItem.InvalidateProperty( IsMouseDirectlyOverItemProperty );
    }

    #region Dependency properties

    static readonly DependencyPropertyKey IsMouseDirectlyOverItemKey;

    /// <summary>
    /// Use this object instead of TreeViewItem.IsMouseDirectlyOver property creation to retrieve
    /// hover state for sidebar items.
    /// </summary>
    public static readonly DependencyProperty IsMouseDirectlyOverItemProperty;

    #endregion
  }
}
