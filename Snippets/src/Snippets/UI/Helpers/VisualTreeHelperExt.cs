using System.Windows;
using System.Windows.Media;

namespace Snippets.UI.Helpers {
  class VisualTreeHelperExt {
    /// <summary>   
    /// Finds a Parent of a given item on the visual tree.   
    /// </summary>   
    /// <typeparam name="T">The type of the queried item.</typeparam>   
    /// <param name="element">A direct or indirect child of the queried item.</param>   
    /// <returns>The first parent item that matches the submitted type parameter.    
    /// If not matching item can be found,     
    /// a null reference is being returned.</returns> 
    public static T FindVisualParent<T>( UIElement element )
        where T : UIElement {
      // The search starts with the element itself, so an element that is already of type T is
      // returned as is.
      UIElement parent = element;
      while ( parent != null ) {
        T correctlyTyped = parent as T;
        if ( correctlyTyped != null ) {
          return correctlyTyped;
        }
        parent = VisualTreeHelper.GetParent( parent ) as UIElement;
      }
      return default( T );
    }

    /// <summary>
    /// A depth-first search that includes the element itself and returns the first match, or null
    /// when there is none or the element is null.
    /// </summary>
    public static T FindVisualChild<T>( DependencyObject element )
        where T : DependencyObject {
      if ( element == null ) {
        return default( T );
      }
      if ( element is T ) {
        return (T)element;
      }
      for ( int i = 0; i < VisualTreeHelper.GetChildrenCount( element ); i++ ) {
        DependencyObject child = VisualTreeHelper.GetChild( element, i );
        T result = FindVisualChild<T>( child );
        if ( result != null ) {
          return result;
        }
      }
      return default( T );
    }
  }
}
