/*
 * Routes selection, scrolling and focus requests to whichever of two snippet views, a ListBox or a
 * DataGrid, the main view model reports as active, so callers need not know which one is shown.
 * The constructor subscribes to selection and key events on both controls, and Dispose removes the
 * same four handlers. Both selection handlers store the last non-negative selected index in a
 * shared field, which MoveSelectionToNextSnippet later uses to pick a row, and then notify the
 * main view model. The selection, scroll and focus methods log exceptions instead of throwing
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Snippets.UI.ViewModels.Domain;
using Snippets.UI.ViewModels;

namespace Snippets.UI.Helpers {
  internal class LinkedSelectionBehavior : IDisposable {
    /// <summary>
    /// Last non-negative selected index reported by either control. It starts at 0, and because -1
    /// is never stored, clearing the selection keeps the previous position.
    /// </summary>
    int _lastSelectedIndex;

    readonly ListBox _snippetsList;

    readonly DataGrid _snippetsGrid;

    public LinkedSelectionBehavior(ListBox snippetsList, DataGrid snippetsGrid) {
      _snippetsList = snippetsList;
      _snippetsGrid = snippetsGrid;

      _snippetsList.SelectionChanged += SnippetsList_SelectionChanged;
      // The list also uses the grid's key handler, so Delete works in both views. The arrow-key
      // part of that handler only acts when the grid view is active.
      _snippetsList.PreviewKeyDown += PreviewKeyDownHandler_Grid;
      _snippetsGrid.SelectedCellsChanged += SnippetsGrid_SelectedCellsChanged;
      _snippetsGrid.PreviewKeyDown += PreviewKeyDownHandler_Grid;
    }

    /// <summary>
    /// Returns null when the view is neither Grid nor List, or when reading the items throws, for
    /// example if an item is not a SnippetViewModel. Callers must handle null as well as an empty
    /// list.
    /// </summary>
    public IList<SnippetViewModel> SelectedSnippets() {
      try {
        if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.Grid) {
          return _snippetsGrid.SelectedItems.Cast<SnippetViewModel>().ToList();
        } else if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.List) {
          return _snippetsList.SelectedItems.Cast<SnippetViewModel>().ToList();
        }
        return null;
      } catch (Exception e) {
        Logger.LogError(Resources.String_391, e);
        return null;
      }
    }

    public void UnSelectSnippet(SnippetViewModel snippet) {
      try {
        if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.Grid) {
          // A snippet is removed only when more than one is selected, so this method never leaves
          // the view with nothing selected.
          if (_snippetsGrid.SelectedItems.Count > 1) {
            _snippetsGrid.SelectedItems.Remove(snippet);
          }
        } else if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.List) {
          if (_snippetsList.SelectedItems.Count > 1) {
            _snippetsList.SelectedItems.Remove(snippet);
          }
        }
      } catch (Exception e) {
        Logger.LogError(Resources.String_391, e);
      }
    }

    public void SelectSnippet(SnippetViewModel snippet) {
      try {
        if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.Grid) {
          // Nothing is changed when the snippet is already the only selection. Otherwise the
          // selection is cleared before the single item is set.
          if (_snippetsGrid.SelectedItems.Count != 1 || _snippetsGrid.SelectedItem != snippet) {
            _snippetsGrid.SelectedItems.Clear();
            _snippetsGrid.SelectedItem = snippet;
          }
        } else if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.List) {
          if (_snippetsList.SelectedItems.Count != 1 || _snippetsList.SelectedItem != snippet) {
            _snippetsList.SelectedItems.Clear();
            _snippetsList.SelectedItem = snippet;
          }
        }
      } catch (Exception e) {
        Logger.LogError(Resources.String_391, e);
      }
    }

    public void SelectSnippets(IEnumerable<SnippetViewModel> snippets) {
      try {
        if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.Grid) {
          // Clearing first makes the selection exactly the given sequence. An empty sequence
          // leaves nothing selected.
          _snippetsGrid.SelectedItems.Clear();
          foreach (var snippet in snippets) {
            _snippetsGrid.SelectedItems.Add(snippet);
          }
        } else if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.List) {
          _snippetsList.SelectedItems.Clear();
          foreach (var snippet in snippets) {
            _snippetsList.SelectedItems.Add(snippet);
          }
        }
      } catch (Exception e) {
        Logger.LogError(Resources.String_391, e);
      }
    }

    public void SelectFirstSnippet() {
      try {
        if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.Grid) {
          // An empty view is left alone rather than given index 0.
          if (_snippetsGrid.Items.Count > 0) {
            _snippetsGrid.SelectedItems.Clear();
            _snippetsGrid.SelectedIndex = 0;
          }
        } else if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.List) {
          if (_snippetsList.Items.Count > 0) {
            _snippetsList.SelectedItems.Clear();
            _snippetsList.SelectedIndex = 0;
          }
        }
      } catch (Exception e) {
        Logger.LogError(Resources.String_391, e);
      }
    }

    public void ScrollToSelectedSnippet() {
      try {
        if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.Grid) {
          if (_snippetsGrid.SelectedItem != null) {
            _snippetsGrid.ScrollIntoView(_snippetsGrid.SelectedItem);
          }
        } else if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.List) {
          if (_snippetsList.SelectedItem != null) {
            _snippetsList.ScrollIntoView(_snippetsList.SelectedItem);
          }
        }
      } catch (Exception e) {
        Logger.LogError(Resources.String_391, e);
      }
    }

    public void MoveSelectionToNextSnippet() {
      try {
        if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.Grid) {
          if (_snippetsGrid.Items.Count > 0) {
            // The remembered index is pulled back by one step when it is past the end. With 5
            // items and a remembered index of 5, row 4 is selected. With a remembered index of 2,
            // row 2 stays selected.
            _snippetsGrid.SelectedIndex = _lastSelectedIndex >= _snippetsGrid.Items.Count
                                            ? _lastSelectedIndex - 1
                                            : _lastSelectedIndex;
            // Moves the current cell to the first column of the selected row so the grid's cell
            // cursor matches the selection. This needs at least one column.
            _snippetsGrid.CurrentCell = new DataGridCellInfo(_snippetsGrid.SelectedItem, _snippetsGrid.Columns[0]);
          }
        } else if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.List) {
          if (_snippetsList.Items.Count > 0) {
            _snippetsList.SelectedIndex = _lastSelectedIndex >= _snippetsList.Items.Count
                                            ? _lastSelectedIndex - 1
                                            : _lastSelectedIndex;
          }
        }
      } catch (Exception e) {
        Logger.LogError(Resources.String_391, e);
      }
    }

    /// <summary>
    /// Focuses current selected snippet.
    /// </summary>
    public void FocusSelectedSnippet() {
      try {
        // Works on the list only, whatever view is active. When no container exists yet for the
        // selected index, focusing is deferred until the generator reports that its containers are
        // ready.
        var listBoxItem = _snippetsList.ItemContainerGenerator.ContainerFromIndex( _snippetsList.SelectedIndex ) as ListBoxItem;
        if (listBoxItem != null) {
          listBoxItem.Focus();
        } else {
          _snippetsList.ItemContainerGenerator.StatusChanged += ItemContainer_GeneratorOnStatusChanged;
        }
      } catch (Exception e) {
        Logger.LogError(Resources.String_391, e);
      }
    }

    /// <summary>
    /// This is necessary because there is now way to call FocusSelectedSnippet
    /// right after changing source collection. Item container generator has to finish
    /// generating container items first.
    /// </summary>
    void ItemContainer_GeneratorOnStatusChanged(object sender, EventArgs eventArgs) {
      try {
        // Other generator statuses keep the subscription. On ContainersGenerated the handler
        // unsubscribes, so the deferred focus runs once, and it returns early when nothing is
        // selected.
        if (_snippetsList.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
          _snippetsList.ItemContainerGenerator.StatusChanged -= ItemContainer_GeneratorOnStatusChanged;
          if (_snippetsList.SelectedIndex == -1) {
            return;
          }
          var listBoxItem = _snippetsList.ItemContainerGenerator.ContainerFromIndex( _snippetsList.SelectedIndex ) as ListBoxItem;
          if (listBoxItem != null) {
            listBoxItem.Focus();
          }
        }
      } catch (Exception e) {
        Logger.LogError(Resources.String_391, e);
      }
    }

    void PreviewKeyDownHandler_Grid(object sender, KeyEventArgs e) {
      try {
        // Delete tries RemoveSnippetCommand first and falls back to DeleteSnippetCommand. If
        // neither can execute, the key stays unhandled.
        if (e.Key == Key.Delete) {
          if (ServiceLocator.CurrentApp().GetMainViewModel().RemoveSnippetCommand.CanExecute(null)) {
            ServiceLocator.CurrentApp().GetMainViewModel().RemoveSnippetCommand.Execute(null);
            e.Handled = true;
          } else if (ServiceLocator.CurrentApp().GetMainViewModel().DeleteSnippetCommand.CanExecute(null)) {
            ServiceLocator.CurrentApp().GetMainViewModel().DeleteSnippetCommand.Execute(null);
            e.Handled = true;
          }
        } else if (ServiceLocator.CurrentApp().GetMainViewModel().SnippetsView == SnippetsViewEnum.Grid) {
          // In grid view, Up and Down are always marked handled, even at either end, so the grid's
          // own navigation never runs. For example, with 3 items and row 2 selected, Down changes
          // nothing.
          if (e.Key == Key.Up) {
            if (_snippetsGrid.SelectedIndex > 0) {
              _snippetsGrid.SelectedIndex--;
              ScrollToSelectedSnippet();
            }
            e.Handled = true;
          } else if (e.Key == Key.Down) {
            if (_snippetsGrid.Items.Count > _snippetsGrid.SelectedIndex + 1) {
              _snippetsGrid.SelectedIndex++;
              ScrollToSelectedSnippet();
            }
            e.Handled = true;
          }
        }
      } catch (Exception ex) {
        Logger.LogError(Resources.String_391, ex);
      }
    }

    void SnippetsList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      // A -1 index (no selection) is not stored, but the view model is still notified.
      if (_snippetsList.SelectedIndex != -1) {
        _lastSelectedIndex = _snippetsList.SelectedIndex;
      }
      ServiceLocator.CurrentApp().GetMainViewModel().RaiseSelectionChanged();
    }

    /// <summary>
    /// The grid uses SelectedCellsChanged as its trigger, updating the same shared index as the
    /// list.
    /// </summary>
    void SnippetsGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e) {
      if (_snippetsGrid.SelectedIndex != -1) {
        _lastSelectedIndex = _snippetsGrid.SelectedIndex;
      }
      ServiceLocator.CurrentApp().GetMainViewModel().RaiseSelectionChanged();
    }

    /// <summary>
    /// Detaches exactly the four handlers added in the constructor.
    /// </summary>
    public void Dispose() {
      _snippetsList.SelectionChanged -= SnippetsList_SelectionChanged;
      _snippetsList.PreviewKeyDown -= PreviewKeyDownHandler_Grid;
      _snippetsGrid.SelectedCellsChanged -= SnippetsGrid_SelectedCellsChanged;
      _snippetsGrid.PreviewKeyDown -= PreviewKeyDownHandler_Grid;
    }
  }
}
