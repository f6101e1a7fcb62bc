/// <summary>
/// The names of the stored settings. A setting is stored under its member name (ToString), so a
/// member must not be renamed once settings were stored under it.
/// </summary>
internal enum SettingKey
{
	/// <summary>
	/// None takes the value 0, the enum's default, so an unassigned SettingKey field reads as None
	/// rather than as a real setting.
	/// </summary>
	None,

	Install_DatabaseSuccessfullyCreated,
	Install_SuppressDefaultSnippetsGenerationWindow,

	App_Version,
	App_SuppressCrashDialog,
	/// <summary>
	/// SettingsStore has no property for this key; it is written only through SetIncludeCrashData.
	/// </summary>
	App_IncludeCrashData,

	Sync_IsEnabled,
	Sync_IsUserAskedAboutSynchronization,
	/// <summary>
	/// ServiceBase.ResetLogin deletes this key. If SessionTokenProvider finds the key stored but
	/// HasCorrectCookie is false, it resets the login and turns sync off.
	/// </summary>
	Sync_AccessToken,
	Sync_IsFirstSynchronizationOccured,
	Sync_LastProcessedUpdateKey,
	Sync_UserId,
	Sync_UserEMail,
	Sync_ServerAddress,
	Sync_LastSyncTime,
	Sync_ProxyUsing,
	Sync_ManualProxyAddress,
	Sync_ManualProxyPort,

	UI_MainWindow_Left,
	UI_MainWindow_Top,
	UI_MainWindow_Width,
	UI_MainWindow_Height,
	UI_MainWindow_WindowState,

	UI_Sidebar_Width,
	UI_Sidebar_Library_Expanded,
	UI_Sidebar_Highlights_Expanded,
	UI_Sidebar_Labels_Expanded,

	UI_InspectorViewMode,
	UI_SnippetsViewMode,
	UI_SnippetsTable_Height,
	UI_SnippetsList_Width,

	/// <summary>
	/// The matching SettingsStore properties hold these sort settings as int, while the Visible
	/// keys below are bool.
	/// </summary>
	UI_SnippetsTable_Sort_IsLocked,
	UI_SnippetsTable_Sort_IsStarred,
	UI_SnippetsTable_Sort_Name,
	UI_SnippetsTable_Sort_Highlight_Name,
	UI_SnippetsTable_Sort_DateAdded,
	UI_SnippetsTable_Sort_CodeLength,

	UI_SnippetsTable_Visible_IsLocked,
	UI_SnippetsTable_Visible_IsStarred,
	UI_SnippetsTable_Visible_Name,
	UI_SnippetsTable_Visible_Highlight_Name,
	UI_SnippetsTable_Visible_DateAdded,
	UI_SnippetsTable_Visible_CodeLength,

	UI_SnippetsExportFolder,
	UI_TaskbarTrayVisibility,
	UI_Assistant_MaxRecentItems,
	UI_Assistant_RootItemKey,
	UI_HotKeys_NewSnippet,
	UI_HotKeys_PopupSearch,

	UI_CodeEditor_FontName,
	UI_CodeEditor_FontSize,
	UI_CodeEditor_WordWrap,
	UI_CodeEditor_Theme,

	Distributing_LastUpdatesCheck
}
