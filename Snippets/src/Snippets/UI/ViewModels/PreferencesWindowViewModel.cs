/*
 * Backs the preferences dialog. The constructor copies current values from the settings store into
 * private fields, builds the flat assistant folder list and the highlight rows, and starts a
 * background fetch of account details when sync is on. Each setter only updates its field and
 * raises a change notification; no setter in this class writes to the store, and saving goes
 * through the command that receives this instance and the storage updater. The store's
 * FieldUpdated event keeps the last sync time current while the dialog is open, so Unsubscribe has
 * to be called when it closes.
 */
namespace Snippets.UI.ViewModels
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Snippets.Storage.Entities.Models;
    using Snippets.Sync;
    using Snippets.TaskbarAndTray;
    using Snippets.UI.ViewModels.Domain;

    #endregion

    public class PreferencesWindowViewModel : ViewModelBase
    {
        private readonly ICommand _saveOptionsCommand;
        /// <summary>
        /// One row per highlight model, wrapped once in the constructor; the list is never rebuilt,
        /// so highlights added to the container later do not appear here.
        /// </summary>
        private readonly List<HighlightGridItem> _highlights;
        private readonly DomainViewModelsContainer _rootContainer;

        private bool _syncEnabled;
        private string _userName;
        private string _userEmail;
        private bool _isPremium;
        private string _lastSyncTime;
        private BitmapImage _userAvatar;

        private TaskbarTrayVisibilityEnum _taskbarTrayVisibility;
        private int _maxRecentItems;
        private AssistantSelectionItem _assistantSelectedItem;
        /// <summary>
        /// The root placeholder followed by every sidebar folder in depth-first order, with nesting
        /// carried by each item's depth rather than by a tree.
        /// </summary>
        private AssistantSelectionItem[] _assistantItemsPossibleChoises;
        /// <summary>
        /// Read-only references, but the hot-key setters below mutate these instances in place.
        /// </summary>
        private readonly HotKey _newSnippetHotKey;
        private readonly HotKey _popupSearchHotKey;
        private FontFamily _selectedFont;
        private double _fontSize;
        private bool _wordWrap;
        private Theme[] _allThemes;
        private Theme _theme;
        private ProxyUsingEnum _proxyUsing;
        private string _manualProxyAddress;
        private int _manualProxyPort;

        /// <summary>
        /// Themes.First throws InvalidOperationException when no theme matches the stored theme
        /// name, so that stored value must be one of the names in Themes.
        /// </summary>
        internal PreferencesWindowViewModel(StorageUpdater uiUpdater, DomainViewModelsContainer rootContainer)
        {
            _rootContainer = rootContainer;
            var settings = ServiceLocator.Resolve<SettingsStore>();

            _saveOptionsCommand = new SaveOptionsAction(this, uiUpdater);

            _syncEnabled = settings.SyncIsEnabled;
            _taskbarTrayVisibility = settings.UiTaskbarTrayVisibility;
            _maxRecentItems = settings.UiAssistantMaxRecentItems;
            _newSnippetHotKey = settings.UiHotKeysNewSnippet;
            _popupSearchHotKey = settings.UiHotKeysPopupSearch;
            // With no stored sync time, LastSyncTime stays null until the store raises
            // FieldUpdated for that key.
            if (settings.IsExists(SettingKey.Sync_LastSyncTime))
            {
                SetLastSyncTime(settings.SyncLastSyncTime);
            }

            // Also sets the initially selected assistant item from the key saved in the store.
            FillAssistantTree();

            _highlights = _rootContainer.GetHighlightModels().Highlights
                .Select(h => new HighlightGridItem(h))
                .ToList();

            _selectedFont = FontFinder
                .FindFontFamily(settings.UiCodeEditorFontName);
            _fontSize = settings.UiCodeEditorFontSize;
            _wordWrap = settings.UiCodeEditorWordWrap;
            _theme = Themes.First(
                th =>
                th.Name == settings.UiCodeEditorTheme);

            _proxyUsing = settings.SyncProxyUsing;
            _manualProxyAddress = settings.SyncManualProxyAddress;
            _manualProxyPort = settings.SyncManualProxyPort;
            
            // Account details are fetched only if sync was on when the dialog opened; setting
            // SyncEnabled afterwards does not start a fetch.
            if (_syncEnabled)
            {
                FillUserInfoAsync();
            }

            // The store holds a reference to this handler until Unsubscribe, which the command
            // that opens the dialog calls once it is closed.
            settings.FieldUpdated += Settings_FieldUpdated;
        }

        /// <summary>
        /// Drops the store's reference to this dialog's handler.
        /// </summary>
        internal void Unsubscribe()
        {
            // Resolves the store again rather than holding it; removing a handler that is not
            // attached leaves a .NET event unchanged.
            ServiceLocator.Resolve<SettingsStore>().FieldUpdated -= Settings_FieldUpdated;
        }

        /// <summary>
        /// Every key other than the last sync time is ignored, so other settings changed while the
        /// dialog is open do not update its fields.
        /// </summary>
        private void Settings_FieldUpdated(SettingKey key)
        {
            if (key != SettingKey.Sync_LastSyncTime)
            {
                return;
            }

            SetLastSyncTime(ServiceLocator.Resolve<SettingsStore>().SyncLastSyncTime);
        }

        private void SetLastSyncTime(long value)
        {
            // The stored value is Unix time. It is shown as the short date and the long time,
            // which includes seconds, joined by a space, both in the current culture.
            var lastSyncTime = UnixTimeConverter.FromUnixTime(value);
            LastSyncTime = string.Format(
                "{0} {1}", lastSyncTime.ToShortDateString(), lastSyncTime.ToLongTimeString());
        }

        private void FillUserInfoAsync()
        {
            // RunWorkerCompleted is raised through the synchronization context that is current
            // when RunWorkerAsync is called. When the dialog is built on the UI thread,
            // FillUserInfo can therefore set bound properties and create the BitmapImage there.
            var worker = new BackgroundWorker();
            worker.DoWork += LoadUserInfo;
            worker.RunWorkerCompleted += FillUserInfo;

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Static, so it touches no instance state off the UI thread. Catching here matters: an
        /// exception escaping DoWork would make reading e.Result in FillUserInfo throw. Instead the
        /// error is logged and Result stays null.
        /// </summary>
        private static void LoadUserInfo(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = ServiceLocator.Resolve<UserInfoProvider>().Api.GetUserInfo();
            }
            catch (Exception ex)
            {
                Logger.Error("Error getting user info preferences", ex);
            }
        }

        private void FillUserInfo(object sender, RunWorkerCompletedEventArgs e)
        {
            // A null result, which also covers a failed load, or an object of another type, gives
            // null and leaves every account field empty.
            var info = e.Result as Snippets.Sync.DataContracts.UserInfoContract;
            if (info == null)
            {
                return;
            }

            // string.Format renders a null part as empty, so a missing last name leaves a trailing
            // space.
            UserName = string.Format("{0} {1}", info.FirstName, info.LastName);
            UserEmail = info.Email;
            IsPremium = info.IsPremium;
            // A null or empty URL falls back to the packaged default image through a relative URI.
            // Otherwise the URL must be absolute, because the single-argument Uri constructor
            // rejects relative strings.
            UserAvatar = string.IsNullOrEmpty(info.AvatarUrl)
                             ? new BitmapImage(new Uri("/Resources/Images/default_avatar.jpg", UriKind.Relative))
                             : new BitmapImage(new Uri(info.AvatarUrl));
        }

        public HotKey NewSnippetHotKey
        {
            get { return _newSnippetHotKey; }
        }

        /// <summary>
        /// Each hot-key setter changes the shared HotKey, raises only its own property name, then
        /// rechecks for a clash. A clash shows a failure but does not undo the change.
        /// </summary>
        public bool NewSnippetHotKeyEnabled
        {
            get { return _newSnippetHotKey.IsEnabled; }
            set
            {
                _newSnippetHotKey.IsEnabled = value;
                RaisePropertyChanged("NewSnippetHotKeyEnabled");
                CheckHotKeysUniqueness();
            }
        }

        public System.Windows.Forms.Keys NewSnippetHotKeyKey
        {
            get { return _newSnippetHotKey.Key; }
            set
            {
                _newSnippetHotKey.Key = value;
                RaisePropertyChanged("NewSnippetHotKeyKey");
                CheckHotKeysUniqueness();
            }
        }

        public ModifierKeys NewSnippetHotKeyModifiers
        {
            get { return _newSnippetHotKey.Modifiers; }
            set
            {
                _newSnippetHotKey.Modifiers = value;
                RaisePropertyChanged("NewSnippetHotKeyModifiers");
                CheckHotKeysUniqueness();
            }
        }

        public HotKey PopupSearchHotKey
        {
            get { return _popupSearchHotKey; }
        }

        public bool PopupSearchHotKeyEnabled
        {
            get { return _popupSearchHotKey.IsEnabled; }
            set
            {
                _popupSearchHotKey.IsEnabled = value;
                RaisePropertyChanged("PopupSearchHotKeyEnabled");
                CheckHotKeysUniqueness();
            }
        }

        public System.Windows.Forms.Keys PopupSearchHotKeyKey
        {
            get { return _popupSearchHotKey.Key; }
            set
            {
                _popupSearchHotKey.Key = value;
                RaisePropertyChanged("PopupSearchHotKeyKey");
                CheckHotKeysUniqueness();
            }
        }

        public ModifierKeys PopupSearchHotKeyModifiers
        {
            get { return _popupSearchHotKey.Modifiers; }
            set
            {
                _popupSearchHotKey.Modifiers = value;
                RaisePropertyChanged("PopupSearchHotKeyModifiers");
                CheckHotKeysUniqueness();
            }
        }

        private void CheckHotKeysUniqueness()
        {
            // Disabled keys never clash. Equality is HotKey's own Equals, and the failure dialog
            // reappears on each further edit while both keys remain enabled and equal.
            var collision = NewSnippetHotKeyEnabled && PopupSearchHotKeyEnabled && NewSnippetHotKey.Equals(PopupSearchHotKey);
            if (collision)
            {
                DialogService.GetInstance().ShowFailure();
            }
        }

        public ModifierKeys[] AllModifiers
        {
            get
            {
                // A fresh array on every read: four single modifiers plus three two-key
                // combinations. Other pairs, such as Alt with Shift, cannot be picked.
                return new[]
                            {
                                ModifierKeys.Alt,
                                ModifierKeys.Control,
                                ModifierKeys.Shift,
                                ModifierKeys.Windows,
                                ModifierKeys.Alt | ModifierKeys.Control,
                                ModifierKeys.Control | ModifierKeys.Shift,
                                ModifierKeys.Control | ModifierKeys.Windows
                            };
            }
        }

        public System.Windows.Forms.Keys[] AllKeys
        {
            get
            {
                // Enum.GetValues returns one element per enum name, so aliased values appear more
                // than once; for example, Keys.Return and Keys.Enter are both 13.
                var all = (System.Windows.Forms.Keys[])Enum.GetValues(typeof(System.Windows.Forms.Keys));
                // Keeps navigation and editing keys, Space, A through Z (65 to 90), F1 through F12
                // (112 to 123) and D0 through D9 (48 to 57). The ranges depend on those contiguous
                // numeric values, and Distinct then drops the alias duplicates, such as
                // Return/Enter and Next/Prior against PageDown/PageUp.
                return all
                    .Where(k => 
                        k == System.Windows.Forms.Keys.Back ||
                        k == System.Windows.Forms.Keys.Delete ||
                        k == System.Windows.Forms.Keys.Down ||
                        k == System.Windows.Forms.Keys.End ||
                        k == System.Windows.Forms.Keys.Return ||
                        k == System.Windows.Forms.Keys.Escape ||
                        k == System.Windows.Forms.Keys.Home ||
                        k == System.Windows.Forms.Keys.Insert ||
                        k == System.Windows.Forms.Keys.Left ||
                        k == System.Windows.Forms.Keys.Next ||
                        k == System.Windows.Forms.Keys.Prior ||
                        k == System.Windows.Forms.Keys.Return ||
                        k == System.Windows.Forms.Keys.Right ||
                        k == System.Windows.Forms.Keys.Up ||
                        k == System.Windows.Forms.Keys.Space ||
                        (k >= System.Windows.Forms.Keys.A && k <= System.Windows.Forms.Keys.Z) ||
                        (k >= System.Windows.Forms.Keys.F1 && k <= System.Windows.Forms.Keys.F12) ||
                        (k >= System.Windows.Forms.Keys.D0 && k <= System.Windows.Forms.Keys.D9))
                    .Distinct()
                    .ToArray();
            }
        }

        private void FillAssistantTree()
        {
            var lastSelectedRootKey = ServiceLocator.Resolve<SettingsStore>().UiAssistantRootItemKey;
            var result = new List<AssistantSelectionItem>();
            // The null key stands for the top level; it is the default selection when no folder
            // matches the saved key.
            var root = new AssistantSelectionItem(null, "[root]", 0);
            result.Add(root);
            result.AddRange(FillChildrenFor(null, lastSelectedRootKey, 0));

            _assistantItemsPossibleChoises = result.ToArray();
            // Null on the constructor's call unless FillChildrenFor matched the saved key during
            // the walk.
            if (_assistantSelectedItem == null)
            {
                _assistantSelectedItem = root;
            }
        }

        /// <summary>
        /// Walks the folder tree recursively, emitting each folder immediately before its
        /// descendants. Example: top-level A (Index 0) with child B, and top-level C (Index 1),
        /// give A depth 1, B depth 2, C depth 1, so the list is root, A, B, C.
        /// </summary>
        private IEnumerable<AssistantSelectionItem> FillChildrenFor(
            SidebarItem parent, string lastSelectedRootKey, int depth)
        {
            // Incremented on entry, so top-level folders get depth 1 and the root placeholder
            // alone keeps 0.
            depth++;
            var result = new List<AssistantSelectionItem>();
            // Every level re-reads all sidebar items from the repository and keeps those whose
            // ParentKey equals this parent's key, or null at the top.
            var folders = ServiceLocator.Resolve<LinkRepository>().GetAll<SidebarItem>()
                .Where(o => o.ParentKey == (parent == null ? null : parent.Key))
                .OrderBy(o => o.Index);
            foreach (var folder in folders)
            {
                var item = new AssistantSelectionItem(folder.Key, folder.Name, depth);

                // Records the folder whose key was saved as the assistant root; if several
                // matched, the last one visited would win.
                if (folder.Key == lastSelectedRootKey)
                {
                    _assistantSelectedItem = item;
                }

                result.Add(item);
                result.AddRange(FillChildrenFor(folder, lastSelectedRootKey, depth));
            }

            return result;
        }

        public TaskbarTrayVisibilityEnum TaskbarTrayVisibility
        {
            get { return _taskbarTrayVisibility; }
            set
            {
                _taskbarTrayVisibility = value;
                RaisePropertyChanged("TaskbarTrayVisibility");
            }
        }

        public int[] MaxRecentItemsPossibleChoises
        {
            // A new array on every read; a stored value other than 3, 5, 10 or 20 has no matching
            // entry in the choices.
            get { return new[] {3, 5, 10, 20}; }
        }

        public int MaxRecentItems
        {
            get { return _maxRecentItems; }
            set
            {
                _maxRecentItems = value;
                RaisePropertyChanged("MaxRecentItems");
            }
        }

        public AssistantSelectionItem AssistantSelectedItem
        {
            get { return _assistantSelectedItem; }
            set
            {
                _assistantSelectedItem = value;
                RaisePropertyChanged("AssistantSelectedItem");
            }
        }

        public AssistantSelectionItem[] AssistantItemsPossibleChoises
        {
            get
            {
                return _assistantItemsPossibleChoises;
            }

            set
            {
                _assistantItemsPossibleChoises = value;
                RaisePropertyChanged("AssistantItemsPossibleChoises");
            }
        }

        public ICollection<FontFamily> AllFonts
        {
            get
            {
                // A new list sorted by each family's string form is built on every read.
                return new List<FontFamily>(
                    Fonts.SystemFontFamilies.OrderBy(o => o.ToString()));
            }
        }

        public double[] FontSizes
        {
            // Whole sizes from 3 to 20 only.
            get { return new double[] { 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 }; }
        }

        public FontFamily SelectedFont
        {
            get { return _selectedFont; }
            set
            {
                _selectedFont = value;
                RaisePropertyChanged("SelectedFont");
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                RaisePropertyChanged("FontSize");
            }
        }

        public bool WordWrap
        {
            get { return _wordWrap; }
            set
            {
                _wordWrap = value;
                RaisePropertyChanged("WordWrap");
            }
        }

        public Theme[] Themes
        {
            get
            {
                // Built on first read and cached. The constructor's Themes.First triggers that
                // first read, so later reads return the same instances and the selected Theme
                // compares equal to its entry by reference.
                return _allThemes ?? (_allThemes = new[]
                {
                    new Theme("Dark", "Dark (Snippets)", true),
                    new Theme("Dark", "Blueprint Background (Snippets)", true),
                    new Theme("Dark", "Flowchart (Snippets)", true),
                    new Theme("Dark", "Night (Snippets)", true),
                    new Theme("Dark", "(Visual Studio 2010)", true),
                    new Theme("Dark", "Don't Code Tired (Visual Studio 2010)", true),
                    new Theme("Dark", "Espresso Libre (Visual Studio 2010)", true),
                    new Theme("Dark", "Expression Dark (Visual Studio 2010)", true),
                    new Theme("Dark", "LotusInspired (Visual Studio 2010)", true),
                    new Theme("Dark", "Mayang3 (Visual Studio 2010)", true),
                    new Theme("Dark", "Monokar Demon (Visual Studio 2010)", true),
                    new Theme("Dark", "TODAY I COMMIT (Visual Studio 2010)", false),
                    new Theme("Dark", "bajirao.net (Visual Studio 2010)", false),
                    new Theme("Dark", "Black and Blue (Visual Studio 2010)", false),
                    new Theme("Dark", "Dark thing dark (Visual Studio 2010)", false),
                    new Theme("Dark", "Justin66 (Visual Studio 2010)", false),
                    new Theme("Light", "Backup of default Colors (Visual Studio 2010)", false),
                    new Theme("Light", "Beans custom (Visual Studio 2010)", false),
                    new Theme("Light", "Default theme to VS Ide - Colorful (Visual Studio 2010)", false),
                    new Theme("Light", "K-J & Associates (Visual Studio 2010)", false),
                    new Theme("Light", "Sri Gayatri Color theme (Visual Studio 2010)", false),
                    new Theme("Light", "VS Default Colours 1 (Visual Studio 2010)", false),
                    new Theme("Light", "Default Blue (Visual Studio 2010)", false),
                    new Theme("Light", "Viking Pandas (Visual Studio 2010)", false),
                    new Theme("Light", "Bright (Visual Studio 2010)", false),
                    new Theme("Light", "KBSoftware (Visual Studio 2010)", false),
                    new Theme("Light", "Default (Visual Studio 2010)", false),
                    new Theme("Light", "Default Hawaii (Visual Studio 2010)", false),
                    new Theme("Light", "Code Background (Visual Studio 2010)", false),
                    new Theme("Light", "Aquamarine (Visual Studio 2010)", false),
                });
            }
        }

        public Theme Theme
        {
            get { return _theme; }
            set
            {
                _theme = value;
                RaisePropertyChanged("Theme");
            }
        }

        /// <summary>
        /// The list fixed in the constructor; edits to its rows show through it, but the list
        /// itself is never replaced.
        /// </summary>
        public List<HighlightGridItem> Highlights
        {
            get { return _highlights; }
        }

        public bool SyncEnabled
        {
            get { return _syncEnabled; }
            set
            {
                _syncEnabled = value;
                RaisePropertyChanged("SyncEnabled");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string UserEmail
        {
            get { return _userEmail; }
            set
            {
                _userEmail = value;
                RaisePropertyChanged("UserEmail");
            }
        }

        public bool IsPremium
        {
            get { return _isPremium; }
            set
            {
                _isPremium = value;
                RaisePropertyChanged("IsPremium");
            }
        }

        public string LastSyncTime
        {
            get { return _lastSyncTime; }
            set
            {
                _lastSyncTime = value;
                RaisePropertyChanged("LastSyncTime");
            }
        }

        public BitmapImage UserAvatar
        {
            get { return _userAvatar; }
            set
            {
                _userAvatar = value;
                RaisePropertyChanged("UserAvatar");
            }
        }

        public ProxyUsingEnum ProxyUsing
        {
            get { return _proxyUsing; }
            set
            {
                _proxyUsing = value;
                RaisePropertyChanged("ProxyUsing");
            }
        }

        public string ManualProxyAddress
        {
            get { return _manualProxyAddress; }
            set
            {
                _manualProxyAddress = value;
                RaisePropertyChanged("ManualProxyAddress");
            }
        }

        public int ManualProxyPort
        {
            get { return _manualProxyPort; }
            set
            {
                _manualProxyPort = value;
                RaisePropertyChanged("ManualProxyPort");
            }
        }

        /// <summary>
        /// Created once in the constructor with this instance and the storage updater.
        /// </summary>
        public ICommand SaveOptionsCommand
        {
            get { return _saveOptionsCommand; }
        }
    }
}
