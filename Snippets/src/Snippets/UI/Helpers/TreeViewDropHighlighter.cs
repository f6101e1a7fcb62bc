/*
 * Exposes two read-only attached properties, DroppingType and IsDraggingActive, whose values come
 * from coerce callbacks that return static fields rather than per-element values. Class handlers
 * registered in the static constructor update those fields during drag and drop. After each change
 * they invalidate the property on the single current target item, which makes it coerce again and
 * update its style triggers. DragEnter picks the target, GiveFeedback from a tree view, data grid
 * or list box works out the dropping type from the attached DragAndDropBehavior, and DragLeave or
 * Drop resets both fields. SetDragDropBehavior must be called before feedback arrives while a
 * target is set.
 */
using System.Windows;
using System.Windows.Controls;
using Snippets.UI.Commands;

namespace Snippets.UI.Helpers {
  /// <summary>
  /// This helper defines MVVM dependency properties that allow us to
  /// change style triggers in sidebar items.
  /// </summary>
  internal static class TreeViewDropHighlighter {
    /// <summary>
    /// The one tree view item currently highlighted as a drop target, or null. Only this item is
    /// invalidated when the shared values change.
    /// </summary>
    static TreeViewItem _currentPossibleDropTarget;

    static DragAndDropBehavior _dragDropBehavior;

    /// <summary>
    /// Determines what type descendant that is currently hovered may be.
    /// </summary>
    static SidebarItemDroppingTypeEnum _droppingType;

    /// <summary>
    /// Indicates whether any dragging of any object is currently active.
    /// </summary>
    static bool _isDraggingActive;

    static TreeViewDropHighlighter() {
      _currentPossibleDropTarget = null;
      // The default value is null. The coerce callback ignores the stored value and returns the
      // static field instead.
      DroppingTypeKey = DependencyProperty.RegisterAttachedReadOnly( "DroppingType", typeof( SidebarItemDroppingTypeEnum ),
                                                                     typeof( TreeViewDropHighlighter ),
                                                                     new FrameworkPropertyMetadata( null,
                                                                                                    CalculateDroppingType ) );
      DroppingTypeProperty = DroppingTypeKey.DependencyProperty;
      IsDraggingActiveKey = DependencyProperty.RegisterAttachedReadOnly( "IsDraggingActive", typeof( bool ), typeof( TreeViewDropHighlighter ),
                                      new FrameworkPropertyMetadata( null, CalculateIsDraggingActive ) );
      IsDraggingActiveProperty = IsDraggingActiveKey.DependencyProperty;
      // Register for feedback event.
      EventManager.RegisterClassHandler( typeof( TreeView ),
                                         UIElement.GiveFeedbackEvent, new GiveFeedbackEventHandler( OnGiveFeedback ), true );
      // Every class handler passes true for handled events, so it still runs after another handler
      // has marked the event handled.
      EventManager.RegisterClassHandler( typeof( DataGrid ),
                                         UIElement.GiveFeedbackEvent, new GiveFeedbackEventHandler( OnGiveFeedback ), true );
      EventManager.RegisterClassHandler( typeof( ListBox ),
                                         UIElement.GiveFeedbackEvent, new GiveFeedbackEventHandler( OnGiveFeedback ), true );
      // Register events on tree view items.
      EventManager.RegisterClassHandler( typeof( TreeViewItem ),
                                         UIElement.DragEnterEvent, new DragEventHandler( OnDragEnter ), true );
      EventManager.RegisterClassHandler( typeof( TreeViewItem ),
                                         UIElement.DragLeaveEvent, new DragEventHandler( OnDragLeave ), true );
      // Drop reuses the leave handler, so a completed drop clears the highlight in the same way as
      // leaving the item.
      EventManager.RegisterClassHandler( typeof( TreeViewItem ),
                                         UIElement.DropEvent, new DragEventHandler( OnDragLeave ), true );
    }

    public static SidebarItemDroppingTypeEnum GetDroppingType( DependencyObject obj ) {
      return (SidebarItemDroppingTypeEnum)obj.GetValue( DroppingTypeProperty );
    }

    /// <summary>
    /// Both arguments are ignored, so an item shows whatever the shared field held when it was last
    /// invalidated.
    /// </summary>
    static object CalculateDroppingType( DependencyObject item, object value ) {
      return _droppingType;
    }

    public static bool GetIsDraggingActive( DependencyObject obj ) {
      return (bool)obj.GetValue( IsDraggingActiveProperty );
    }

    static object CalculateIsDraggingActive( DependencyObject item, object value ) {
      return _isDraggingActive;
    }

    /// <summary>
    /// Attaches dragging behavior object to be able to determine what type of items are currently being dragged.
    /// </summary>
    public static void SetDragDropBehavior( DragAndDropBehavior behavior ) {
      _dragDropBehavior = behavior;
    }

    static void OnDragEnter( object sender, DragEventArgs e ) {
      var item = SidebarHelper.GetNearestContainer( e.OriginalSource );
      // DragEnter bubbles up through nested items. Only the innermost container of the original
      // source takes the target, so an outer parent item does not replace it.
      if ( item != sender ) {
        return;
      }
      _currentPossibleDropTarget = item;
      _isDraggingActive = true;
      _currentPossibleDropTarget.InvalidateProperty( IsDraggingActiveProperty );
    }

    static void OnGiveFeedback( object sender, GiveFeedbackEventArgs e ) {
      if ( _currentPossibleDropTarget == null ) {
        return;
      }
      var droppingType = SidebarItemDroppingTypeEnum.None;
      // When snippets are dragged, the type is Add or NoDrop depending on whether the target
      // allowed any effect. When a sidebar item is dragged, the behavior's own type is used.
      // Otherwise the type is None.
      if ( _dragDropBehavior.SnippetsAreDragging ) {
        droppingType = ( e.Effects == DragDropEffects.None )
                                           ? SidebarItemDroppingTypeEnum.NoDrop
                                           : SidebarItemDroppingTypeEnum.Add;
      } else if ( _dragDropBehavior.SidebarItemIsDragging ) {
        droppingType = _dragDropBehavior.CurrentDroppingType;
      }
      // GiveFeedback fires repeatedly during a drag, so the item is invalidated only when the type
      // actually changes.
      if ( droppingType != _droppingType ) {
        _droppingType = droppingType;
        _currentPossibleDropTarget.InvalidateProperty( DroppingTypeProperty );
      }
    }

    static void OnDragLeave( object sender, DragEventArgs e ) {
      // A leave from any other item, such as a parent item when the pointer moves into its child,
      // is ignored.
      if ( sender != _currentPossibleDropTarget ) {
        return;
      }
      _droppingType = SidebarItemDroppingTypeEnum.None;
      _isDraggingActive = false;

      if ( _currentPossibleDropTarget != null ) {
        // The shared values are reset first, so the old item coerces to None and false when it is
        // invalidated.
        var oldItem = _currentPossibleDropTarget;
        _currentPossibleDropTarget = null;
        oldItem.InvalidateProperty( DroppingTypeProperty );
        oldItem.InvalidateProperty( IsDraggingActiveProperty );
      }
    }

    #region Dependency properties

    static readonly DependencyPropertyKey DroppingTypeKey;

    public static readonly DependencyProperty DroppingTypeProperty;

    static readonly DependencyPropertyKey IsDraggingActiveKey;

    public static readonly DependencyProperty IsDraggingActiveProperty;

    #endregion
  }
}
