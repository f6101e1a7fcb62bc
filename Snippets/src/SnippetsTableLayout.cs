/*
 * Saves and restores the sort direction and visibility of a snippet DataGrid through
 * SettingsStore. GetState reads the grid into a TableLayoutState, and PutState applies one back.
 * Every setting key is optional, and a missing value leaves that part of the grid as it is.
 * Columns are addressed by fixed index: 0 starred, 1 locked, 2 name, 3 highlight, 4 date added, 5
 * code length. The grid must therefore have at least six columns in that order.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

internal sealed class SnippetsTableLayout
{
	private readonly DataGrid _table;

	public SnippetsTableLayout(DataGrid table)
	{
		_table = table;
	}

	public void LoadColumnSettings()
	{
		var settings = ServiceLocator.Resolve<SettingsStore>();

		var state = new TableLayoutState();

		// Only keys that exist are copied. The other state fields stay null, and PutState skips
		// them.
		if (settings.IsExists(SettingKey.UI_SnippetsTable_Sort_IsLocked))
			state.sortLockedIndex = settings.UiSnippetsTableSortIsLocked;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Sort_IsStarred))
			state.sortStarredIndex = settings.UiSnippetsTableSortIsStarred;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Sort_Name))
			state.sortNameIndex = settings.UiSnippetsTableSortName;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Sort_Highlight_Name))
			state.sortHighlightIndex = settings.UiSnippetsTableSortHighlightName;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Sort_DateAdded))
			state.sortDateIndex = settings.UiSnippetsTableSortDateAdded;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Sort_CodeLength))
			state.sortLengthIndex = settings.UiSnippetsTableSortCodeLength;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Visible_IsLocked))
			state.visibleLocked = settings.UiSnippetsTableVisibleIsLocked;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Visible_IsStarred))
			state.visibleStarred = settings.UiSnippetsTableVisibleIsStarred;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Visible_Name))
			state.visibleName = settings.UiSnippetsTableVisibleName;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Visible_Highlight_Name))
			state.visibleHighlight = settings.UiSnippetsTableVisibleHighlightName;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Visible_DateAdded))
			state.visibleDate = settings.UiSnippetsTableVisibleDateAdded;

		if (settings.IsExists(SettingKey.UI_SnippetsTable_Visible_CodeLength))
			state.visibleLength = settings.UiSnippetsTableVisibleCodeLength;

		PutState(state);
	}

	public void SaveColumnSettings()
	{
		var settings = ServiceLocator.Resolve<SettingsStore>();

		// Sort keys are cleared first because GetState leaves unsorted columns null and those are
		// not written, so without this an old sort would return on the next load. Visibility keys
		// need no clearing, since GetState always sets all six and they are always written.
		settings.Delete(SettingKey.UI_SnippetsTable_Sort_IsLocked);
		settings.Delete(SettingKey.UI_SnippetsTable_Sort_IsStarred);
		settings.Delete(SettingKey.UI_SnippetsTable_Sort_Name);
		settings.Delete(SettingKey.UI_SnippetsTable_Sort_Highlight_Name);
		settings.Delete(SettingKey.UI_SnippetsTable_Sort_DateAdded);
		settings.Delete(SettingKey.UI_SnippetsTable_Sort_CodeLength);

		var state = GetState();

		if (state.sortLockedIndex.HasValue)
			settings.UiSnippetsTableSortIsLocked = state.sortLockedIndex.Value;

		if (state.sortStarredIndex.HasValue)
			settings.UiSnippetsTableSortIsStarred = state.sortStarredIndex.Value;

		if (state.sortNameIndex.HasValue)
			settings.UiSnippetsTableSortName = state.sortNameIndex.Value;

		if (state.sortHighlightIndex.HasValue)
			settings.UiSnippetsTableSortHighlightName = state.sortHighlightIndex.Value;

		if (state.sortDateIndex.HasValue)
			settings.UiSnippetsTableSortDateAdded = state.sortDateIndex.Value;

		if (state.sortLengthIndex.HasValue)
			settings.UiSnippetsTableSortCodeLength = state.sortLengthIndex.Value;

		if (state.visibleLocked.HasValue)
			settings.UiSnippetsTableVisibleIsLocked = state.visibleLocked.Value;

		if (state.visibleStarred.HasValue)
			settings.UiSnippetsTableVisibleIsStarred = state.visibleStarred.Value;

		if (state.visibleName.HasValue)
			settings.UiSnippetsTableVisibleName = state.visibleName.Value;

		if (state.visibleHighlight.HasValue)
			settings.UiSnippetsTableVisibleHighlightName = state.visibleHighlight.Value;

		if (state.visibleDate.HasValue)
			settings.UiSnippetsTableVisibleDateAdded = state.visibleDate.Value;

		if (state.visibleLength.HasValue)
			settings.UiSnippetsTableVisibleCodeLength = state.visibleLength.Value;
	}

	private TableLayoutState GetState()
	{
		var state = new TableLayoutState();

		foreach (var column in _table.Columns)
		{
			if (column.SortDirection != null)
			{
				// Stored as the ListSortDirection integer, where Ascending is 0 and Descending is
				// 1. For example, Name sorted descending gives sortNameIndex 1.
				var sortIndex = (int) column.SortDirection;

				// Template columns are matched by SortMemberPath and text columns by their Binding
				// path. A text column whose Binding is not a Binding throws InvalidCastException
				// on the cast.
				if ((column is DataGridTemplateColumn) && column.SortMemberPath == StringTable.Get(-644044561))
					state.sortLockedIndex = sortIndex;
				else if ((column is DataGridTemplateColumn) && column.SortMemberPath == StringTable.Get(-644033700))
					state.sortStarredIndex = sortIndex;
				else if ((column is DataGridTextColumn) && ((Binding) ((DataGridTextColumn) column).Binding).Path.Path == StringTable.Get(-644026809))
					state.sortNameIndex = sortIndex;
				else if ((column is DataGridTextColumn) && ((Binding) ((DataGridTextColumn) column).Binding).Path.Path == StringTable.Get(-644075490))
					state.sortHighlightIndex = sortIndex;

				if ((column is DataGridTextColumn) && ((Binding) ((DataGridTextColumn) column).Binding).Path.Path == StringTable.Get(-644032925))
					state.sortDateIndex = sortIndex;

				if ((column is DataGridTextColumn) && ((Binding) ((DataGridTextColumn) column).Binding).Path.Path == StringTable.Get(-644038456))
					state.sortLengthIndex = sortIndex;
			}
		}

		// Throws ArgumentOutOfRangeException if the grid has fewer than six columns.
		state.visibleStarred = _table.Columns[0].Visibility == Visibility.Visible;
		state.visibleLocked = _table.Columns[1].Visibility == Visibility.Visible;
		state.visibleName = _table.Columns[2].Visibility == Visibility.Visible;
		state.visibleHighlight = _table.Columns[3].Visibility == Visibility.Visible;
		state.visibleDate = _table.Columns[4].Visibility == Visibility.Visible;
		state.visibleLength = _table.Columns[5].Visibility == Visibility.Visible;

		return state;
	}

	private void PutState(TableLayoutState state)
	{
		// Existing sort descriptions and column arrows are cleared first, so only the loaded sort
		// applies.
		_table.Items.SortDescriptions.Clear();
		foreach (var column in _table.Columns)
			column.SortDirection = null;

		var doneSorting = false;

		// Local function that captures doneSorting, and a null direction leaves the column
		// unsorted. It sets both the column's SortDirection arrow and a SortDescription, and the
		// SortDescription is what orders the items view.
		void CommitColumn(int index, int? direction, string binding)
		{
			if (!direction.HasValue)
				return;

			var directionValue = (ListSortDirection) direction.Value;
			_table.Columns[index].SortDirection = directionValue;
			_table.Items.SortDescriptions.Add(new SortDescription(binding, directionValue));
			doneSorting = true;
		}

		// Descriptions are added in column order 0 to 5. When several columns are sorted, the
		// lower index becomes the primary sort key, whatever order they were sorted in.
		CommitColumn(0, state.sortStarredIndex, StringTable.Get(-644033700));
		CommitColumn(1, state.sortLockedIndex, StringTable.Get(-644044561));
		CommitColumn(2, state.sortNameIndex, StringTable.Get(-644026809));
		CommitColumn(3, state.sortHighlightIndex, StringTable.Get(-644075490));
		CommitColumn(4, state.sortDateIndex, StringTable.Get(-644032925));
		CommitColumn(5, state.sortLengthIndex, StringTable.Get(-644038456));

		// With no stored sort, the grid falls back to date added, descending. For example, a first
		// run with no saved keys ends up here.
		if (!doneSorting)
		{
			_table.Columns[4].SortDirection = ListSortDirection.Descending;
			_table.Items.SortDescriptions.Add(new SortDescription(StringTable.Get(-644032925), ListSortDirection.Descending));
		}

		// Visibility changes only when a value was loaded. Otherwise the column keeps its current
		// Visibility.
		if (state.visibleStarred.HasValue)
			_table.Columns[0].Visibility = state.visibleStarred.Value ? Visibility.Visible : Visibility.Collapsed;

		if (state.visibleLocked.HasValue)
			_table.Columns[1].Visibility = state.visibleLocked.Value ? Visibility.Visible : Visibility.Collapsed;

		if (state.visibleName.HasValue)
			_table.Columns[2].Visibility = state.visibleName.Value ? Visibility.Visible : Visibility.Collapsed;

		if (state.visibleHighlight.HasValue)
			_table.Columns[3].Visibility = state.visibleHighlight.Value ? Visibility.Visible : Visibility.Collapsed;

		if (state.visibleDate.HasValue)
			_table.Columns[4].Visibility = state.visibleDate.Value ? Visibility.Visible : Visibility.Collapsed;

		if (state.visibleLength.HasValue)
			_table.Columns[5].Visibility = state.visibleLength.Value ? Visibility.Visible : Visibility.Collapsed;
	}

	/// <summary>
	/// A null field means the setting was absent. Sort fields hold a ListSortDirection as an int.
	/// </summary>
	private struct TableLayoutState
	{
		public int? sortLockedIndex;
		public int? sortStarredIndex;
		public int? sortNameIndex;
		public int? sortHighlightIndex;
		public int? sortDateIndex;
		public int? sortLengthIndex;
		public bool? visibleLocked;
		public bool? visibleStarred;
		public bool? visibleName;
		public bool? visibleHighlight;
		public bool? visibleDate;
		public bool? visibleLength;
	}
}
