/*
 * Declares a plain boolean attached property, ContextMenuOpened, with standard get and set
 * accessors so styles can react to it. Nothing in this class sets the value.
 */
using System.Windows;

namespace Snippets.UI.Helpers {
  class TreeViewContextMenuHighlighter : DependencyObject {
    public static readonly DependencyProperty ContextMenuOpenedProperty =
        DependencyProperty.RegisterAttached( "ContextMenuOpened", typeof( bool ), typeof( TreeViewContextMenuHighlighter ) );

    public static bool GetContextMenuOpened( DependencyObject obj ) {
      return (bool)obj.GetValue( ContextMenuOpenedProperty );
    }

    public static void SetContextMenuOpened( DependencyObject obj, bool value ) {
      obj.SetValue( ContextMenuOpenedProperty, value );
    }
  }
}
