using System;
using System.Windows;
using System.Windows.Controls;

namespace Snippets.UI.Helpers {
  /// <summary>
  /// Keeps the grid's selected rows drawn in the active selection colours while the grid does not
  /// have keyboard focus; Dispose restores the system's inactive selection colours.
  /// </summary>
  internal sealed class InactiveSelectionBehavior : IDisposable {
    readonly DataGrid _grid;

    public InactiveSelectionBehavior(DataGrid grid) {
      _grid = grid;
      // The cells look up the inactive brushes dynamically, so overriding the keys in the grid's
      // own resources changes only this grid.
      _grid.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = SystemColors.HighlightBrush;
      _grid.Resources[SystemColors.InactiveSelectionHighlightTextBrushKey] = SystemColors.HighlightTextBrush;
    }

    public void Dispose() {
      _grid.Resources.Remove(SystemColors.InactiveSelectionHighlightBrushKey);
      _grid.Resources.Remove(SystemColors.InactiveSelectionHighlightTextBrushKey);
    }
  }
}
