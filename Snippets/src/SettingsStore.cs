using System;
using Snippets.Sync;
using Snippets.TaskbarAndTray;

/// <summary>
/// The program's settings (registered as DatabaseSettingsStore): typed values with their
/// defaults, read from memory and written to the database in the background. FieldUpdated is
/// raised with the key of every value set.
/// </summary>
internal interface SettingsStore
{
	event Action< SettingKey > FieldUpdated;

	/// <summary>
	/// Loads the stored settings; must run before anything else is called.
	/// </summary>
	void Initialize();

	bool IsExists( SettingKey field );
	void Delete( SettingKey field );

	/// <summary>
	/// Writes every queued setting to the database before it returns.
	/// </summary>
	void Flush();

	bool AppSuppressCrashDialog { get; set; }
	bool InstallSuppressDefaultSnippetsGenerationWindow { get; set; }

	bool SyncIsEnabled { get; set; }
	bool SyncIsUserAskedAboutSynchronization { get; set; }
	string SyncAccessToken { get; set; }
	string SyncServerAddress { get; set; }
	bool SyncIsFirstSynchronizationOccured { get; set; }
	int SyncLastProcessedUpdateKey { get; set; }
	int SyncUserId { get; set; }
	long SyncLastSyncTime { get; set; }
	ProxyUsingEnum SyncProxyUsing { get; set; }
	string SyncManualProxyAddress { get; set; }
	int SyncManualProxyPort { get; set; }

	double UiMainWindowLeft { get; set; }
	double UiMainWindowTop { get; set; }
	double UiMainWindowWidth { get; set; }
	double UiMainWindowHeight { get; set; }
	int UiMainWindowState { get; set; }
	double UiSidebarWidth { get; set; }
	bool UiSidebarLibraryExpanded { get; set; }
	bool UiSidebarHighlightsExpanded { get; set; }
	bool UiSidebarLabelsExpanded { get; set; }
	int UiInspectorViewMode { get; set; }
	int UiSnippetsViewMode { get; set; }
	double UiSnippetsTableHeight { get; set; }
	double UiSnippetsListWidth { get; set; }
	int UiSnippetsTableSortIsLocked { get; set; }
	int UiSnippetsTableSortIsStarred { get; set; }
	int UiSnippetsTableSortName { get; set; }
	int UiSnippetsTableSortHighlightName { get; set; }
	int UiSnippetsTableSortDateAdded { get; set; }
	int UiSnippetsTableSortCodeLength { get; set; }
	bool UiSnippetsTableVisibleIsLocked { get; set; }
	bool UiSnippetsTableVisibleIsStarred { get; set; }
	bool UiSnippetsTableVisibleName { get; set; }
	bool UiSnippetsTableVisibleHighlightName { get; set; }
	bool UiSnippetsTableVisibleDateAdded { get; set; }
	bool UiSnippetsTableVisibleCodeLength { get; set; }
	string UiSnippetsExportFolder { get; set; }
	TaskbarTrayVisibilityEnum UiTaskbarTrayVisibility { get; set; }
	int UiAssistantMaxRecentItems { get; set; }
	string UiAssistantRootItemKey { get; set; }
	HotKey UiHotKeysNewSnippet { get; set; }
	HotKey UiHotKeysPopupSearch { get; set; }
	string UiCodeEditorFontName { get; set; }
	double UiCodeEditorFontSize { get; set; }
	bool UiCodeEditorWordWrap { get; set; }
	string UiCodeEditorTheme { get; set; }
	DateTime DistributingLastUpdatesCheck { get; set; }

	/// <summary>
	/// True once the program signed in to the sync service (an access token or a user id is stored).
	/// </summary>
	bool HasAccount();

	void SetIncludeCrashData( bool value );

	/// <summary>
	/// Whether the user info may be fetched: sync is on.
	/// </summary>
	bool __nf620bd0cfe774ae6ce3e4e31();

	/// <summary>
	/// Stores the user id the sync service reported.
	/// </summary>
	void __nd49261705e0292830edab85c( int userId );

	/// <summary>
	/// Stores the e-mail address the sync service reported.
	/// </summary>
	void __nc454d59deb52bc7ac17d2df2( string email );
}
