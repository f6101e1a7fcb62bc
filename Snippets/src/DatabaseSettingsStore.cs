/*
 * Keeps application settings as string key/value rows. Initialize loads every row into an
 * in-memory concurrent dictionary keyed by the SettingKey name, and every getter reads from that
 * dictionary. Writes go through typed Set helpers. Each helper turns its value into text, queues a
 * statement on the batch writer, updates the dictionary at once and raises FieldUpdated. Each
 * public property pairs one SettingKey with a typed getter and a default; the default is returned
 * when the key is missing or its text does not parse. Initialize must run before any other member,
 * because the data store, dictionary and writer are all null until then.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Snippets.Sync;
using Snippets.TaskbarAndTray;
using Snippets.UI.ViewModels;

/// <summary>
/// After Initialize, reads never query the database. A value set in this session is therefore
/// visible to getters at once, whether or not its statement has been executed yet.
/// </summary>
internal sealed class DatabaseSettingsStore : SettingsStore
{
	/// <summary>
	/// Resolved in Initialize; after the initial load it is used only by WriteStatement.
	/// </summary>
	private IDataStore dataStore;
	/// <summary>
	/// Raw stored text keyed by SettingKey.ToString(). Setters never store null: SetString maps
	/// null to empty, and the other setters pass ToString results or the literals true and false.
	/// </summary>
	private ConcurrentDictionary< string, string > primitives;
	/// <summary>
	/// Takes SQL text from the setters and Delete; the writer executes it through the
	/// WriteStatement callback rather than inside the setter call.
	/// </summary>
	private BatchWriter< string > batchWriter;

	/// <summary>
	/// Raised by Set after the dictionary is updated, so a handler that reads the property sees the
	/// new value. Delete does not raise it.
	/// </summary>
	public event Action< SettingKey > FieldUpdated;

	/// <summary>
	/// Leaves every field null; Initialize must be called before any other member.
	/// </summary>
	public DatabaseSettingsStore()
	{
	}

	#region public void Initialize()
	public void Initialize()
	{
		dataStore = ServiceLocator.Resolve< IDataStore >();
		// Loads every stored row as a key/value pair, using a query text fetched from StringTable.
		// The ConcurrentDictionary constructor throws ArgumentException if two rows share a key.
		IEnumerable< KeyValuePair< string, string > > rows = dataStore.QueryCommand< KeyValuePair< string, string > >( StringTable.Get( -644024384 ) );
		primitives = new ConcurrentDictionary< string, string >( rows );
		// The writer calls WriteStatement for each queued statement, which relies on dataStore
		// having been resolved above.
		batchWriter = new BatchWriter< string >( WriteStatement );
	}
	#endregion

	#region public bool IsExists( SettingKey field )
	public bool IsExists( SettingKey field )
	{
		// True for any stored text, including an empty string. So a string setting that was set to
		// null counts as existing once written.
		return !( Get( field ) == null );
	}
	#endregion
	#region public void Delete( SettingKey field )
	public void Delete( SettingKey field )
	{
		// None is ignored: no statement is queued and the dictionary is left as it was.
		if ( field == SettingKey.None )
			return;

		string keyAsString = field.ToString();
		string sql = String.Format( StringTable.Get( -644024328 ), keyAsString );
		batchWriter.Enqueue( sql );

		string removed;
		// Removed from the dictionary right away, so getters fall back to their defaults even
		// before the queued statement runs. Removing a key that is not there changes nothing.
		primitives.TryRemove( keyAsString, out removed );
	}
	#endregion

	#region private string Get( SettingKey field )
	/// <summary>
	/// Shared lookup behind every getter. Returns null when the key was never loaded or set, or has
	/// been deleted.
	/// </summary>
	private string Get( SettingKey field )
	{
		string keyAsString = field.ToString();
		string value;
		if ( primitives.TryGetValue( keyAsString, out value ) )
			return value;
		return null;
	}
	#endregion
	#region private void Set( SettingKey field, string value )
	private void Set( SettingKey field, string value )
	{
		string keyAsString = field.ToString();
		// Single quotes are doubled so the value fits inside a quoted SQL literal; for example,
		// it's becomes it''s. The value must be non-null, since Replace is called on it, and every
		// setter here passes non-null text.
		string sql = String.Format( StringTable.Get( -644024403 ), keyAsString, value.Replace( "'", "''" ) );
		batchWriter.Enqueue( sql );

		// The indexer adds or overwrites, so a first write and a later change take the same path.
		primitives[ keyAsString ] = value;

		// Raised on every Set, even when the new text equals the old text.
		OnFieldUpdated( field );
	}
	#endregion
	#region private bool GetBool( SettingKey field, bool defaultValue )
	private bool GetBool( SettingKey field, bool defaultValue )
	{
		string value = Get( field );

		if ( value != null )
			return ( value.ToLower() == "true" );

		return defaultValue;
	}
	#endregion
	#region private void SetBool( SettingKey field, bool value )
	private void SetBool( SettingKey field, bool value )
	{
		// Stored as lowercase literals, matching what GetBool compares against.
		Set( field, value ? "true" : "false" );
	}
	#endregion
	#region private string GetString( SettingKey field )
	private string GetString( SettingKey field )
	{
		// A missing string setting reads as empty, never as null.
		return GetString( field, String.Empty );
	}
	#endregion
	#region private string GetString( SettingKey field, string defaultValue )
	private string GetString( SettingKey field, string defaultValue )
	{
		// An empty stored string is returned as it is; the default replaces only a missing key.
		return Get( field ) ?? defaultValue;
	}
	#endregion
	#region private void SetString( SettingKey field, string value )
	private void SetString( SettingKey field, string value )
	{
		// Null is written as empty text. It therefore reads back as empty rather than as the
		// default, and IsExists then reports true.
		Set( field, value ?? String.Empty );
	}
	#endregion
	#region private double GetDouble( SettingKey field, double defaultValue )
	private double GetDouble( SettingKey field, double defaultValue )
	{
		string value = Get( field );

		double parsedValue;
		// TryParse fails on null as well as on bad text, so a missing key and an unreadable value
		// both give the default. It uses the current culture, as does SetDouble's ToString.
		if ( !Double.TryParse( value, out parsedValue ) )
			return defaultValue;

		return parsedValue;
	}
	#endregion
	#region private void SetDouble( SettingKey field, double value )
	private void SetDouble( SettingKey field, double value )
	{
		// For example, 12.5 is written as 12.5 under a culture with a dot decimal separator and as
		// 12,5 under a culture with a comma.
		Set( field, value.ToString() );
	}
	#endregion
	#region private int GetInt( SettingKey field, int defaultValue )
	private int GetInt( SettingKey field, int defaultValue )
	{
		string value = Get( field );

		int parsedValue;
		// Missing, non-numeric or out-of-range text, such as 3000000000, gives the default.
		if ( !Int32.TryParse( value, out parsedValue ) )
			return defaultValue;

		return parsedValue;
	}
	#endregion
	#region private void SetInt( SettingKey field, int value )
	private void SetInt( SettingKey field, int value )
	{
		Set( field, value.ToString() );
	}
	#endregion
	#region private long GetLong( SettingKey field )
	/// <summary>
	/// Unlike the other numeric getters, this one takes no default: missing or unparsable text
	/// gives 0.
	/// </summary>
	private long GetLong( SettingKey field )
	{
		string value = Get( field );

		long parsedValue;
		if ( !Int64.TryParse( value, out parsedValue ) )
			return 0;

		return parsedValue;
	}
	#endregion
	#region private void SetLong( SettingKey field, long value )
	private void SetLong( SettingKey field, long value )
	{
		Set( field, value.ToString() );
	}
	#endregion
	#region private HotKey GetHotKey( SettingKey field, HotKey defaultValue )
	private HotKey GetHotKey( SettingKey field, HotKey defaultValue )
	{
		string value = GetString( field );
		// Missing or empty text returns the caller's default without calling HotKey.Parse.
		if ( String.IsNullOrEmpty( value ) )
			return defaultValue;

		return HotKey.Parse( value );
	}
	#endregion
	#region private void SetHotKey( SettingKey field, HotKey value )
	private void SetHotKey( SettingKey field, HotKey value )
	{
		// Goes through SetString, so a null from HotKey.GetString is stored as empty and later
		// reads back as the default.
		SetString( field, HotKey.GetString( value ) );
	}
	#endregion
	#region private DateTime GetDateTime( SettingKey field )
	private DateTime GetDateTime( SettingKey field )
	{
		string value = GetString( field );

		// DateTime.MinValue stands for missing, empty or unparsable text. Only a successfully
		// parsed value goes through DateTimeUtils.Normalize.
		if ( String.IsNullOrEmpty( value ) )
			return DateTime.MinValue;

		DateTime parsedValue;
		if ( !DateTime.TryParse( value, out parsedValue ) )
			return DateTime.MinValue;

		return DateTimeUtils.Normalize( parsedValue );
	}
	#endregion
	#region private void SetDateTime( SettingKey field, DateTime value )
	private void SetDateTime( SettingKey field, DateTime value )
	{
		// Written in the current culture's default date format, which GetDateTime reads back with
		// DateTime.TryParse.
		SetString( field, value.ToString() );
	}
	#endregion

	#region public bool InstallDatabaseSuccessfullyCreated
	/// <summary>
	/// Each property below maps to one SettingKey. The getter's last argument is the value returned
	/// when the key is missing or unreadable.
	/// </summary>
	public bool InstallDatabaseSuccessfullyCreated
	{
		get { return GetBool( SettingKey.Install_DatabaseSuccessfullyCreated, false ); }
		set { SetBool( SettingKey.Install_DatabaseSuccessfullyCreated, value ); }
	}
	#endregion
	#region public bool InstallSuppressDefaultSnippetsGenerationWindow
	public bool InstallSuppressDefaultSnippetsGenerationWindow
	{
		get { return GetBool( SettingKey.Install_SuppressDefaultSnippetsGenerationWindow, false ); }
		set { SetBool( SettingKey.Install_SuppressDefaultSnippetsGenerationWindow, value ); }
	}
	#endregion
	#region public string AppVersion
	public string AppVersion
	{
		get { return GetString( SettingKey.App_Version ); }
		set { SetString( SettingKey.App_Version, value ); }
	}
	#endregion
	#region public bool AppSuppressCrashDialog
	public bool AppSuppressCrashDialog
	{
		get { return GetBool( SettingKey.App_SuppressCrashDialog, false ); }
		set { SetBool( SettingKey.App_SuppressCrashDialog, value ); }
	}
	#endregion
	#region public bool SyncIsEnabled
	public bool SyncIsEnabled
	{
		get { return GetBool( SettingKey.Sync_IsEnabled, false ); }
		set { SetBool( SettingKey.Sync_IsEnabled, value ); }
	}
	#endregion
	#region public bool SyncIsUserAskedAboutSynchronization
	public bool SyncIsUserAskedAboutSynchronization
	{
		get { return GetBool( SettingKey.Sync_IsUserAskedAboutSynchronization, false ); }
		set { SetBool( SettingKey.Sync_IsUserAskedAboutSynchronization, value ); }
	}
	#endregion
	#region public string SyncAccessToken
	public string SyncAccessToken
	{
		get { return GetString( SettingKey.Sync_AccessToken ); }
		set { SetString( SettingKey.Sync_AccessToken, value ); }
	}
	#endregion
	#region public bool SyncIsFirstSynchronizationOccured
	public bool SyncIsFirstSynchronizationOccured
	{
		get { return GetBool( SettingKey.Sync_IsFirstSynchronizationOccured, false ); }
		set { SetBool( SettingKey.Sync_IsFirstSynchronizationOccured, value ); }
	}
	#endregion
	#region public int SyncLastProcessedUpdateKey
	public int SyncLastProcessedUpdateKey
	{
		get { return GetInt( SettingKey.Sync_LastProcessedUpdateKey, 0 ); }
		set { SetInt( SettingKey.Sync_LastProcessedUpdateKey, value ); }
	}
	#endregion
	#region public int SyncUserId
	public int SyncUserId
	{
		get { return GetInt( SettingKey.Sync_UserId, 0 ); }
		set { SetInt( SettingKey.Sync_UserId, value ); }
	}
	#endregion
	#region public string SyncUserEMail
	public string SyncUserEMail
	{
		get { return GetString( SettingKey.Sync_UserEMail ); }
		set { SetString( SettingKey.Sync_UserEMail, value ); }
	}
	#endregion
	#region public string SyncServerAddress
	/// <summary>
	/// The address of the online service; empty means the local one on this machine.
	/// </summary>
	public string SyncServerAddress
	{
		get { return GetString( SettingKey.Sync_ServerAddress ); }
		set { SetString( SettingKey.Sync_ServerAddress, value ); }
	}
	#endregion
	#region public long SyncLastSyncTime
	public long SyncLastSyncTime
	{
		get { return GetLong( SettingKey.Sync_LastSyncTime ); }
		set { SetLong( SettingKey.Sync_LastSyncTime, value ); }
	}
	#endregion
	#region public ProxyUsingEnum SyncProxyUsing
	public ProxyUsingEnum SyncProxyUsing
	{
		// Stored as the enum's integer. A missing or non-numeric value gives System, and any
		// stored integer is cast back even if the enum has no member for it.
		get { return (ProxyUsingEnum)GetInt( SettingKey.Sync_ProxyUsing, (int)ProxyUsingEnum.System ); }
		set { SetInt( SettingKey.Sync_ProxyUsing, (int)value ); }
	}
	#endregion
	#region public string SyncManualProxyAddress
	public string SyncManualProxyAddress
	{
		get { return GetString( SettingKey.Sync_ManualProxyAddress ); }
		set { SetString( SettingKey.Sync_ManualProxyAddress, value ); }
	}
	#endregion
	#region public int SyncManualProxyPort
	public int SyncManualProxyPort
	{
		// Reads as 8080 until a port is saved.
		get { return GetInt( SettingKey.Sync_ManualProxyPort, 8080 ); }
		set { SetInt( SettingKey.Sync_ManualProxyPort, value ); }
	}
	#endregion
	#region public double UiMainWindowLeft
	public double UiMainWindowLeft
	{
		// Window geometry reads as 0 when it was never saved, so a fresh store reports a
		// zero-sized window at the origin.
		get { return GetDouble( SettingKey.UI_MainWindow_Left, 0 ); }
		set { SetDouble( SettingKey.UI_MainWindow_Left, value ); }
	}
	#endregion
	#region public double UiMainWindowTop
	public double UiMainWindowTop
	{
		get { return GetDouble( SettingKey.UI_MainWindow_Top, 0 ); }
		set { SetDouble( SettingKey.UI_MainWindow_Top, value ); }
	}
	#endregion
	#region public double UiMainWindowWidth
	public double UiMainWindowWidth
	{
		get { return GetDouble( SettingKey.UI_MainWindow_Width, 0 ); }
		set { SetDouble( SettingKey.UI_MainWindow_Width, value ); }
	}
	#endregion
	#region public double UiMainWindowHeight
	public double UiMainWindowHeight
	{
		get { return GetDouble( SettingKey.UI_MainWindow_Height, 0 ); }
		set { SetDouble( SettingKey.UI_MainWindow_Height, value ); }
	}
	#endregion
	#region public int UiMainWindowState
	public int UiMainWindowState
	{
		// A plain int with 0 as its default; no enum cast is applied here.
		get { return GetInt( SettingKey.UI_MainWindow_WindowState, 0 ); }
		set { SetInt( SettingKey.UI_MainWindow_WindowState, value ); }
	}
	#endregion
	#region public double UiSidebarWidth
	public double UiSidebarWidth
	{
		get { return GetDouble( SettingKey.UI_Sidebar_Width, 0 ); }
		set { SetDouble( SettingKey.UI_Sidebar_Width, value ); }
	}
	#endregion
	#region public bool UiSidebarLibraryExpanded
	public bool UiSidebarLibraryExpanded
	{
		// The library and highlights sections default to expanded (true); the labels section
		// defaults to collapsed.
		get { return GetBool( SettingKey.UI_Sidebar_Library_Expanded, true ); }
		set { SetBool( SettingKey.UI_Sidebar_Library_Expanded, value ); }
	}
	#endregion
	#region public bool UiSidebarHighlightsExpanded
	public bool UiSidebarHighlightsExpanded
	{
		get { return GetBool( SettingKey.UI_Sidebar_Highlights_Expanded, true ); }
		set { SetBool( SettingKey.UI_Sidebar_Highlights_Expanded, value ); }
	}
	#endregion
	#region public bool UiSidebarLabelsExpanded
	public bool UiSidebarLabelsExpanded
	{
		get { return GetBool( SettingKey.UI_Sidebar_Labels_Expanded, false ); }
		set { SetBool( SettingKey.UI_Sidebar_Labels_Expanded, value ); }
	}
	#endregion
	#region public int UiInspectorViewMode
	public int UiInspectorViewMode
	{
		// The default is the integer value of DetailedViewEnum.EditParameters, but the property
		// exposes the raw int.
		get { return GetInt( SettingKey.UI_InspectorViewMode, (int)DetailedViewEnum.EditParameters ); }
		set { SetInt( SettingKey.UI_InspectorViewMode, value ); }
	}
	#endregion
	#region public int UiSnippetsViewMode
	public int UiSnippetsViewMode
	{
		get { return GetInt( SettingKey.UI_SnippetsViewMode, (int)SnippetsViewEnum.Grid ); }
		set { SetInt( SettingKey.UI_SnippetsViewMode, value ); }
	}
	#endregion
	#region public double UiSnippetsTableHeight
	public double UiSnippetsTableHeight
	{
		get { return GetDouble( SettingKey.UI_SnippetsTable_Height, 0 ); }
		set { SetDouble( SettingKey.UI_SnippetsTable_Height, value ); }
	}
	#endregion
	#region public double UiSnippetsListWidth
	public double UiSnippetsListWidth
	{
		get { return GetDouble( SettingKey.UI_SnippetsList_Width, 0 ); }
		set { SetDouble( SettingKey.UI_SnippetsList_Width, value ); }
	}
	#endregion
	#region public int UiSnippetsTableSortIsLocked
	public int UiSnippetsTableSortIsLocked
	{
		// The sort settings are plain ints that default to 0.
		get { return GetInt( SettingKey.UI_SnippetsTable_Sort_IsLocked, 0 ); }
		set { SetInt( SettingKey.UI_SnippetsTable_Sort_IsLocked, value ); }
	}
	#endregion
	#region public int UiSnippetsTableSortIsStarred
	public int UiSnippetsTableSortIsStarred
	{
		get { return GetInt( SettingKey.UI_SnippetsTable_Sort_IsStarred, 0 ); }
		set { SetInt( SettingKey.UI_SnippetsTable_Sort_IsStarred, value ); }
	}
	#endregion
	#region public int UiSnippetsTableSortName
	public int UiSnippetsTableSortName
	{
		get { return GetInt( SettingKey.UI_SnippetsTable_Sort_Name, 0 ); }
		set { SetInt( SettingKey.UI_SnippetsTable_Sort_Name, value ); }
	}
	#endregion
	#region public int UiSnippetsTableSortHighlightName
	public int UiSnippetsTableSortHighlightName
	{
		get { return GetInt( SettingKey.UI_SnippetsTable_Sort_Highlight_Name, 0 ); }
		set { SetInt( SettingKey.UI_SnippetsTable_Sort_Highlight_Name, value ); }
	}
	#endregion
	#region public int UiSnippetsTableSortDateAdded
	public int UiSnippetsTableSortDateAdded
	{
		get { return GetInt( SettingKey.UI_SnippetsTable_Sort_DateAdded, 0 ); }
		set { SetInt( SettingKey.UI_SnippetsTable_Sort_DateAdded, value ); }
	}
	#endregion
	#region public int UiSnippetsTableSortCodeLength
	public int UiSnippetsTableSortCodeLength
	{
		get { return GetInt( SettingKey.UI_SnippetsTable_Sort_CodeLength, 0 ); }
		set { SetInt( SettingKey.UI_SnippetsTable_Sort_CodeLength, value ); }
	}
	#endregion
	#region public bool UiSnippetsTableVisibleIsLocked
	public bool UiSnippetsTableVisibleIsLocked
	{
		// Every column-visibility flag defaults to false when missing.
		get { return GetBool( SettingKey.UI_SnippetsTable_Visible_IsLocked, false ); }
		set { SetBool( SettingKey.UI_SnippetsTable_Visible_IsLocked, value ); }
	}
	#endregion
	#region public bool UiSnippetsTableVisibleIsStarred
	public bool UiSnippetsTableVisibleIsStarred
	{
		get { return GetBool( SettingKey.UI_SnippetsTable_Visible_IsStarred, false ); }
		set { SetBool( SettingKey.UI_SnippetsTable_Visible_IsStarred, value ); }
	}
	#endregion
	#region public bool UiSnippetsTableVisibleName
	public bool UiSnippetsTableVisibleName
	{
		get { return GetBool( SettingKey.UI_SnippetsTable_Visible_Name, false ); }
		set { SetBool( SettingKey.UI_SnippetsTable_Visible_Name, value ); }
	}
	#endregion
	#region public bool UiSnippetsTableVisibleHighlightName
	public bool UiSnippetsTableVisibleHighlightName
	{
		get { return GetBool( SettingKey.UI_SnippetsTable_Visible_Highlight_Name, false ); }
		set { SetBool( SettingKey.UI_SnippetsTable_Visible_Highlight_Name, value ); }
	}
	#endregion
	#region public bool UiSnippetsTableVisibleDateAdded
	public bool UiSnippetsTableVisibleDateAdded
	{
		get { return GetBool( SettingKey.UI_SnippetsTable_Visible_DateAdded, false ); }
		set { SetBool( SettingKey.UI_SnippetsTable_Visible_DateAdded, value ); }
	}
	#endregion
	#region public bool UiSnippetsTableVisibleCodeLength
	public bool UiSnippetsTableVisibleCodeLength
	{
		get { return GetBool( SettingKey.UI_SnippetsTable_Visible_CodeLength, false ); }
		set { SetBool( SettingKey.UI_SnippetsTable_Visible_CodeLength, value ); }
	}
	#endregion
	#region public string UiSnippetsExportFolder
	public string UiSnippetsExportFolder
	{
		get { return GetString( SettingKey.UI_SnippetsExportFolder ); }
		set { SetString( SettingKey.UI_SnippetsExportFolder, value ); }
	}
	#endregion
	#region public TaskbarTrayVisibilityEnum UiTaskbarTrayVisibility
	public TaskbarTrayVisibilityEnum UiTaskbarTrayVisibility
	{
		// Defaults to TrayAndTaskbar and, like SyncProxyUsing, is stored as the enum's integer.
		get { return (TaskbarTrayVisibilityEnum)GetInt( SettingKey.UI_TaskbarTrayVisibility, (int)TaskbarTrayVisibilityEnum.TrayAndTaskbar ); }
		set { SetInt( SettingKey.UI_TaskbarTrayVisibility, (int)value ); }
	}
	#endregion
	#region public int UiAssistantMaxRecentItems
	public int UiAssistantMaxRecentItems
	{
		// Reads as 5 until another count is saved.
		get { return GetInt( SettingKey.UI_Assistant_MaxRecentItems, 5 ); }
		set { SetInt( SettingKey.UI_Assistant_MaxRecentItems, value ); }
	}
	#endregion
	#region public string UiAssistantRootItemKey
	public string UiAssistantRootItemKey
	{
		get { return GetString( SettingKey.UI_Assistant_RootItemKey ); }
		set { SetString( SettingKey.UI_Assistant_RootItemKey, value ); }
	}
	#endregion
	#region public HotKey UiHotKeysNewSnippet
	public HotKey UiHotKeysNewSnippet
	{
		// Returns HotKey.Empty until a key has been saved.
		get { return GetHotKey( SettingKey.UI_HotKeys_NewSnippet, HotKey.Empty ); }
		set { SetHotKey( SettingKey.UI_HotKeys_NewSnippet, value ); }
	}
	#endregion
	#region public HotKey UiHotKeysPopupSearch
	public HotKey UiHotKeysPopupSearch
	{
		get { return GetHotKey( SettingKey.UI_HotKeys_PopupSearch, HotKey.Empty ); }
		set { SetHotKey( SettingKey.UI_HotKeys_PopupSearch, value ); }
	}
	#endregion
	#region public string UiCodeEditorFontName
	public string UiCodeEditorFontName
	{
		// The DefaultSettings value applies only when the key is missing; a saved empty name stays
		// empty.
		get { return GetString( SettingKey.UI_CodeEditor_FontName, DefaultSettings.FontFamilyDefaultValue ); }
		set { SetString( SettingKey.UI_CodeEditor_FontName, value ); }
	}
	#endregion
	#region public double UiCodeEditorFontSize
	public double UiCodeEditorFontSize
	{
		// Reads as 12 when missing or not parseable in the current culture.
		get { return GetDouble( SettingKey.UI_CodeEditor_FontSize, 12 ); }
		set { SetDouble( SettingKey.UI_CodeEditor_FontSize, value ); }
	}
	#endregion
	#region public bool UiCodeEditorWordWrap
	public bool UiCodeEditorWordWrap
	{
		get { return GetBool( SettingKey.UI_CodeEditor_WordWrap, false ); }
		set { SetBool( SettingKey.UI_CodeEditor_WordWrap, value ); }
	}
	#endregion
	#region public string UiCodeEditorTheme
	public string UiCodeEditorTheme
	{
		get { return GetString( SettingKey.UI_CodeEditor_Theme, DefaultSettings.ThemeDefaultValue ); }
		set { SetString( SettingKey.UI_CodeEditor_Theme, value ); }
	}
	#endregion
	#region public DateTime DistributingLastUpdatesCheck
	public DateTime DistributingLastUpdatesCheck
	{
		// Reads as DateTime.MinValue until a check time has been saved.
		get { return GetDateTime( SettingKey.Distributing_LastUpdatesCheck ); }
		set { SetDateTime( SettingKey.Distributing_LastUpdatesCheck, value ); }
	}
	#endregion

	#region public bool HasAccount()
	public bool HasAccount()
	{
		// Either a non-empty token or a non-zero user id is enough. An empty token with id 42
		// gives true; an empty token with id 0 gives false.
		return !String.IsNullOrEmpty( SyncAccessToken ) || SyncUserId != 0;
	}
	#endregion
	#region public void SetIncludeCrashData( bool value )
	public void SetIncludeCrashData( bool value )
	{
		// Goes through SetBool, so it queues a statement and raises FieldUpdated just like a
		// property setter.
		SetBool( SettingKey.App_IncludeCrashData, value );
	}
	#endregion
	#region public bool __nf620bd0cfe774ae6ce3e4e31()
	public bool __nf620bd0cfe774ae6ce3e4e31()
	{
		// Returns the same value as the SyncIsEnabled getter.
		return SyncIsEnabled;
	}
	#endregion
	#region public void __nd49261705e0292830edab85c( int userId )
	public void __nd49261705e0292830edab85c( int userId )
	{
		// Goes through the SyncUserId setter, so the dictionary, the queue and FieldUpdated all
		// update.
		SyncUserId = userId;
	}
	#endregion
	#region public void __nc454d59deb52bc7ac17d2df2( string email )
	public void __nc454d59deb52bc7ac17d2df2( string email )
	{
		// Goes through the SyncUserEMail setter, so a null email is stored as empty.
		SyncUserEMail = email;
	}
	#endregion

	#region private void OnFieldUpdated( SettingKey field )
	private void OnFieldUpdated( SettingKey field )
	{
		// Copied to a local first, so a handler removed on another thread between the check and
		// the call cannot leave a null delegate to invoke.
		var handler = FieldUpdated;
		if ( handler == null )
			return;

		handler( field );
	}
	#endregion
	#region public void Flush()
	public void Flush()
	{
		// Setters only queue statements; this is the one member here that drives the batch
		// writer's Flush.
		batchWriter.Flush();
	}
	#endregion
	#region private void WriteStatement( string sql )
	private void WriteStatement( string sql )
	{
		// Wraps the statement in a one-element array because ExecuteCommands takes a collection of
		// statements.
		dataStore.ExecuteCommands( new string[] { sql } );
	}
	#endregion
}
