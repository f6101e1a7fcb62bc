/*
 * Tests for the database-backed settings store: typed properties read their defaults until
 * written, each write raises FieldUpdated with its SettingKey, values written through one member
 * are read through another, and Flush pushes queued writes to the data store. The static
 * constructor runs TestServices.Register once, before the first test of the class. Each test
 * builds its store through NewStore, which keeps it in _store so that Dispose can flush it once
 * the test ends.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Snippets.TaskbarAndTray;
using Xunit;

public class SettingsStoreTests : IDisposable
{
    /// <summary>
    /// Holds the store that NewStore built last; it stays null in a test that built none, and
    /// Dispose then flushes nothing.
    /// </summary>
    private DatabaseSettingsStore _store;

    static SettingsStoreTests()
    {
        // Provides the ServiceLocator registrations the tests rely on, among them the IDataStore
        // that the Flush test casts to TestDataStore.
        TestServices.Register();
    }

    private DatabaseSettingsStore NewStore()
    {
        _store = new DatabaseSettingsStore();
        // Every test uses the store only after Initialize has run.
        _store.Initialize();
        return _store;
    }

    // Writes of one test reach the shared data store before the next test counts statements.
    public void Dispose()
    {
        if (_store != null) _store.Flush();
    }

    [Fact]
    public void TypedValuesReadTheirDefaultsUntilSetThenWhatWasSet()
    {
        var store = NewStore();
        // Each property has its own default: the three sidebar flags read true, true and false, so
        // a single shared fallback would fail one of them.
        Assert.True(store.UiSidebarLibraryExpanded);
        Assert.True(store.UiSidebarHighlightsExpanded);
        Assert.False(store.UiSidebarLabelsExpanded);
        Assert.Equal(5, store.UiAssistantMaxRecentItems);
        Assert.Equal(8080, store.SyncManualProxyPort);
        Assert.Equal(12d, store.UiCodeEditorFontSize);
        Assert.Equal(1, store.UiSnippetsViewMode);
        Assert.Equal(DefaultSettings.FontFamilyDefaultValue, store.UiCodeEditorFontName);
        Assert.Equal(DefaultSettings.ThemeDefaultValue, store.UiCodeEditorTheme);
        Assert.Equal(TaskbarTrayVisibilityEnum.TrayAndTaskbar, store.UiTaskbarTrayVisibility);
        Assert.False(store.UiHotKeysPopupSearch.IsEnabled);

        // The later Assert.Equal compares this instance with what the store returns, so it passes
        // on the same instance or on HotKey equality.
        var hotKey = new HotKey { IsEnabled = true, Modifiers = ModifierKeys.Control | ModifierKeys.Shift };
        store.UiSidebarLibraryExpanded = false;
        store.UiCodeEditorFontSize = 14.5;
        store.UiTaskbarTrayVisibility = TaskbarTrayVisibilityEnum.TrayOnly;
        store.UiHotKeysPopupSearch = hotKey;

        Assert.False(store.UiSidebarLibraryExpanded);
        Assert.Equal(14.5, store.UiCodeEditorFontSize);
        Assert.Equal(TaskbarTrayVisibilityEnum.TrayOnly, store.UiTaskbarTrayVisibility);
        Assert.Equal(hotKey, store.UiHotKeysPopupSearch);
    }

    [Fact]
    public void EachWriteRaisesFieldUpdatedWithTheKeyItsListenersWatch()
    {
        SettingsStore store = NewStore();
        var raised = new List<SettingKey>();
        // Keys are appended in the order they are raised, so the assertion checks both which keys
        // are raised and their order.
        store.FieldUpdated += raised.Add;

        store.SyncIsEnabled = true;                           // SyncBootstrapper
        store.UiTaskbarTrayVisibility = TaskbarTrayVisibilityEnum.TaskbarOnly; // MainWindow, tray icon
        store.UiCodeEditorTheme = "Bright (Visual Studio 2010)"; // main window view model
        store.SyncLastSyncTime = 42;                           // preferences window
        // A write through __nd49261705e0292830edab85c raises Sync_UserId, the key that SyncUserId
        // is read from.
        store.__nd49261705e0292830edab85c(7);

        Assert.Equal(new[] { SettingKey.Sync_IsEnabled, SettingKey.UI_TaskbarTrayVisibility, SettingKey.UI_CodeEditor_Theme, SettingKey.Sync_LastSyncTime, SettingKey.Sync_UserId }, raised.ToArray());
    }

    [Fact]
    public void ValuesWrittenUnderOneNameAreReadUnderTheOther()
    {
        SettingsStore store = NewStore();
        Assert.False(store.HasAccount());

        // The user info worker stores the id; the crash dialog and HasAccount read it.
        store.__nd49261705e0292830edab85c(7);
        Assert.Equal(7, store.SyncUserId);
        Assert.True(store.HasAccount());

        // The preferences switch sync on; the user info worker's gate reads it; a failed sign-in turns it off.
        store.SyncIsEnabled = true;
        // __nf620bd0cfe774ae6ce3e4e31 follows whatever SyncIsEnabled last stored, both when it is
        // switched on and when it is switched off.
        Assert.True(store.__nf620bd0cfe774ae6ce3e4e31());
        store.SyncIsEnabled = false;
        Assert.False(store.__nf620bd0cfe774ae6ce3e4e31());

        // The grid layout clears a stored sort before it stores the current one.
        store.UiSnippetsTableSortName = 1;
        Assert.True(store.IsExists(SettingKey.UI_SnippetsTable_Sort_Name));
        store.Delete(SettingKey.UI_SnippetsTable_Sort_Name);
        Assert.False(store.IsExists(SettingKey.UI_SnippetsTable_Sort_Name));
    }

    [Fact]
    public void FlushWritesEveryQueuedSettingBeforeItReturns()
    {
        var dataStore = (TestDataStore)ServiceLocator.Resolve<IDataStore>();
        SettingsStore store = NewStore();
        int before;
        // The count is taken under the same lock TestDataStore holds while it records statements,
        // and before the three writes, so only the statements those writes add are counted.
        lock (dataStore.Statements) before = dataStore.Statements.Count;

        store.UiMainWindowLeft = 10;
        store.UiMainWindowTop = 20;
        store.UiSnippetsViewMode = 2;
        store.Flush();

        // The expected result is exactly three more statements, one for each written setting, all
        // recorded by the time Flush returns.
        lock (dataStore.Statements) Assert.Equal(before + 3, dataStore.Statements.Count);
    }
}
