using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Snippets.UI.Commands;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;
using Snippets.UI.ViewModels.Sidebar;

namespace Snippets.UI.Helpers {
  /// <summary>
  /// Drags selected snippets from the list or grid onto sidebar nodes, and folders, groups and
  /// labels within the sidebar. Drops run the main view model's MoveSnippetToSidebarItemCommand or
  /// MoveSidebarItemCommand; Dispose detaches every handler attached in the constructor.
  /// </summary>
  internal sealed class DragAndDropBehavior : IDisposable {
    const string SnippetsFormat = "Snippets.SnippetViewModels";

    const string SidebarElementFormat = "Snippets.SidebarElement";

    readonly TreeView _sidebarTree;

    readonly DataGrid _snippetsGrid;

    readonly ListBox _snippetsList;

    /// <summary>
    /// Where the left button went down on a list, grid or tree item; null when no drag can start.
    /// </summary>
    Point? _dragStart;

    SidebarElementViewModelBase _draggedElement;

    List<SnippetViewModel> _draggedSnippets;

    public DragAndDropBehavior(TreeView sidebarTree, DataGrid grid, ListBox list) {
      _sidebarTree = sidebarTree;
      _snippetsGrid = grid;
      _snippetsList = list;

      _sidebarTree.AllowDrop = true;
      _snippetsGrid.PreviewMouseLeftButtonDown += Snippets_PreviewMouseLeftButtonDown;
      _snippetsGrid.PreviewMouseMove += Snippets_PreviewMouseMove;
      _snippetsList.PreviewMouseLeftButtonDown += Snippets_PreviewMouseLeftButtonDown;
      _snippetsList.PreviewMouseMove += Snippets_PreviewMouseMove;
      _sidebarTree.PreviewMouseLeftButtonDown += Tree_PreviewMouseLeftButtonDown;
      _sidebarTree.PreviewMouseMove += Tree_PreviewMouseMove;
      _sidebarTree.DragEnter += Tree_DragOver;
      _sidebarTree.DragOver += Tree_DragOver;
      _sidebarTree.Drop += Tree_Drop;
    }

    public bool SnippetsAreDragging { get; private set; }

    public bool SidebarItemIsDragging { get; private set; }

    /// <summary>
    /// How a dragged sidebar element would be dropped on the item under the pointer; NoDrop when
    /// the move command refuses it.
    /// </summary>
    public SidebarItemDroppingTypeEnum CurrentDroppingType { get; private set; }

    MainWindowViewModel ViewModel {
      get { return _sidebarTree.DataContext as MainWindowViewModel; }
    }

    void Snippets_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      // Only a press on a row or list item can start a drag, not one on a header or scroll bar.
      var source = e.OriginalSource as UIElement;
      var onItem = VisualTreeHelperExt.FindVisualParent<DataGridRow>(source) != null ||
                   VisualTreeHelperExt.FindVisualParent<ListBoxItem>(source) != null;
      _dragStart = onItem ? e.GetPosition(null) : (Point?)null;
    }

    void Snippets_PreviewMouseMove(object sender, MouseEventArgs e) {
      if (!IsDragGesture(e)) {
        return;
      }
      _dragStart = null;
      var selected = sender == _snippetsGrid ? (IList)_snippetsGrid.SelectedItems : _snippetsList.SelectedItems;
      _draggedSnippets = selected.OfType<SnippetViewModel>().ToList();
      if (_draggedSnippets.Count == 0) {
        return;
      }
      SnippetsAreDragging = true;
      try {
        DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(SnippetsFormat, _draggedSnippets), DragDropEffects.Move);
      } finally {
        SnippetsAreDragging = false;
        _draggedSnippets = null;
      }
    }

    void Tree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      _dragStart = null;
      var item = SidebarHelper.GetNearestContainer(e.OriginalSource);
      _draggedElement = item == null ? null : item.Header as SidebarElementViewModelBase;
      // Only folders, groups and labels can be moved, and not while their name is being edited.
      if ((_draggedElement is SidebarItemViewModelBase || _draggedElement is LabelViewModel) && !_draggedElement.InEditState) {
        _dragStart = e.GetPosition(null);
      }
    }

    void Tree_PreviewMouseMove(object sender, MouseEventArgs e) {
      if (!IsDragGesture(e)) {
        return;
      }
      _dragStart = null;
      SidebarItemIsDragging = true;
      try {
        DragDrop.DoDragDrop(_sidebarTree, new DataObject(SidebarElementFormat, _draggedElement), DragDropEffects.Move);
      } finally {
        SidebarItemIsDragging = false;
        CurrentDroppingType = SidebarItemDroppingTypeEnum.None;
        _draggedElement = null;
      }
    }

    /// <summary>
    /// True once the left button is held and the pointer has left the system's drag threshold.
    /// </summary>
    bool IsDragGesture(MouseEventArgs e) {
      if (!_dragStart.HasValue) {
        return false;
      }
      if (e.LeftButton != MouseButtonState.Pressed) {
        _dragStart = null;
        return false;
      }
      Vector moved = e.GetPosition(null) - _dragStart.Value;
      return Math.Abs(moved.X) >= SystemParameters.MinimumHorizontalDragDistance ||
             Math.Abs(moved.Y) >= SystemParameters.MinimumVerticalDragDistance;
    }

    void Tree_DragOver(object sender, DragEventArgs e) {
      // Drags this behavior did not start (text, files) are left to the window's own handlers.
      if (!SnippetsAreDragging && !SidebarItemIsDragging) {
        return;
      }
      object parameter;
      ICommand command = GetDropCommand(e, out parameter);
      e.Effects = command != null && command.CanExecute(parameter) ? DragDropEffects.Move : DragDropEffects.None;
      if (SidebarItemIsDragging && e.Effects == DragDropEffects.None) {
        CurrentDroppingType = SidebarItemDroppingTypeEnum.NoDrop;
      }
      e.Handled = true;
    }

    void Tree_Drop(object sender, DragEventArgs e) {
      if (!SnippetsAreDragging && !SidebarItemIsDragging) {
        return;
      }
      object parameter;
      ICommand command = GetDropCommand(e, out parameter);
      if (command != null && command.CanExecute(parameter)) {
        command.Execute(parameter);
      }
      e.Handled = true;
    }

    /// <summary>
    /// The command and parameter for a drop on the sidebar node under the pointer, or null when
    /// the pointer is not over a node.
    /// </summary>
    ICommand GetDropCommand(DragEventArgs e, out object parameter) {
      parameter = null;
      var item = SidebarHelper.GetNearestContainer(e.OriginalSource);
      var target = item == null ? null : item.Header as SidebarElementViewModelBase;
      var viewModel = ViewModel;
      if (target == null || viewModel == null) {
        return null;
      }
      if (SnippetsAreDragging) {
        var commandParameter = new SidebarCommandParameter();
        commandParameter.Snippets = _draggedSnippets;
        commandParameter.SetSelectedElement(target);
        parameter = commandParameter;
        return viewModel.MoveSnippetToSidebarItemCommand;
      }
      CurrentDroppingType = GetDroppingType(item, target, e);
      parameter = new SidebarDropContext {
        Source = _draggedElement,
        Target = target,
        DropType = CurrentDroppingType
      };
      return viewModel.MoveSidebarItemCommand;
    }

    /// <summary>
    /// Folders and the library take the middle half of their row as "put into" and the outer
    /// quarters as "insert before/after"; other nodes split their row in halves.
    /// </summary>
    static SidebarItemDroppingTypeEnum GetDroppingType(TreeViewItem item, SidebarElementViewModelBase target, DragEventArgs e) {
      // The header part excludes the children, so the position is measured on the node's own row.
      var header = item.Template == null ? null : item.Template.FindName("PART_Header", item) as FrameworkElement;
      FrameworkElement row = header ?? item;
      double y = e.GetPosition(row).Y;
      double height = row.ActualHeight;
      if (target is FolderViewModel || target is LibraryElementViewModel) {
        if (y < height / 4) {
          return SidebarItemDroppingTypeEnum.InsertBefore;
        }
        if (y > height * 3 / 4) {
          return SidebarItemDroppingTypeEnum.InsertAfter;
        }
        return SidebarItemDroppingTypeEnum.PutInto;
      }
      return y < height / 2 ? SidebarItemDroppingTypeEnum.InsertBefore : SidebarItemDroppingTypeEnum.InsertAfter;
    }

    public void Dispose() {
      _snippetsGrid.PreviewMouseLeftButtonDown -= Snippets_PreviewMouseLeftButtonDown;
      _snippetsGrid.PreviewMouseMove -= Snippets_PreviewMouseMove;
      _snippetsList.PreviewMouseLeftButtonDown -= Snippets_PreviewMouseLeftButtonDown;
      _snippetsList.PreviewMouseMove -= Snippets_PreviewMouseMove;
      _sidebarTree.PreviewMouseLeftButtonDown -= Tree_PreviewMouseLeftButtonDown;
      _sidebarTree.PreviewMouseMove -= Tree_PreviewMouseMove;
      _sidebarTree.DragEnter -= Tree_DragOver;
      _sidebarTree.DragOver -= Tree_DragOver;
      _sidebarTree.Drop -= Tree_Drop;
    }
  }
}
