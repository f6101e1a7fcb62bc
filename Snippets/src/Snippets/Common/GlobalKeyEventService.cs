using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Interop;
using Snippets.UI.Views;

namespace Snippets.Common
{
    /// <summary>
    /// Registers the hot keys of the settings with Windows on the main window, and registers them
    /// again when the settings change. The new-snippet key shows the main window with a new
    /// snippet; the popup-search key opens the popup search over the foreground program.
    /// </summary>
    internal sealed class GlobalKeyEventService : IGlobalKeyEventService
    {
        private const int WM_HOTKEY = 0x0312;
        private const int NEW_SNIPPET_HOTKEY_ID = 1;
        private const int POPUP_SEARCH_HOTKEY_ID = 2;

        private HwndSource _source;
        private bool _newSnippetRegistered;
        private bool _popupSearchRegistered;

        /// <summary>
        /// Runs on the UI thread after the main window is shown: hot keys belong to the thread
        /// of the window they are registered on.
        /// </summary>
        public void LoadSettingsAndAttachKeyEvents()
        {
            _source = HwndSource.FromHwnd(ServiceLocator.CurrentApp().GetMainWindowHandle());
            _source.AddHook(WndProc);
            RegisterHotKeys();
            ServiceLocator.Resolve<SettingsStore>().FieldUpdated += OnSettingChanged;
        }

        public void DetachKeyEvents()
        {
            if (_source == null)
            {
                return;
            }
            ServiceLocator.Resolve<SettingsStore>().FieldUpdated -= OnSettingChanged;
            UnregisterHotKeys();
            _source.RemoveHook(WndProc);
            _source = null;
        }

        private void OnSettingChanged(SettingKey key)
        {
            HwndSource source = _source;
            if (source == null || (key != SettingKey.UI_HotKeys_NewSnippet && key != SettingKey.UI_HotKeys_PopupSearch))
            {
                return;
            }
            source.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_source == null) return;
                UnregisterHotKeys();
                RegisterHotKeys();
            }));
        }

        private void RegisterHotKeys()
        {
            SettingsStore settings = ServiceLocator.Resolve<SettingsStore>();
            _newSnippetRegistered = RegisterHotKey(NEW_SNIPPET_HOTKEY_ID, settings.UiHotKeysNewSnippet);
            _popupSearchRegistered = RegisterHotKey(POPUP_SEARCH_HOTKEY_ID, settings.UiHotKeysPopupSearch);
        }

        private void UnregisterHotKeys()
        {
            if (_newSnippetRegistered)
            {
                NativeWindowHelper.UnregisterHotKey(_source.Handle, NEW_SNIPPET_HOTKEY_ID);
                _newSnippetRegistered = false;
            }
            if (_popupSearchRegistered)
            {
                NativeWindowHelper.UnregisterHotKey(_source.Handle, POPUP_SEARCH_HOTKEY_ID);
                _popupSearchRegistered = false;
            }
        }

        /// <summary>
        /// A disabled hot key or one without a key is not registered. The WPF modifier flags
        /// (Alt 1, Control 2, Shift 4, Windows 8) are the Win32 MOD_ values.
        /// </summary>
        private bool RegisterHotKey(int id, HotKey hotKey)
        {
            if (hotKey == null || !hotKey.IsEnabled || (hotKey.Key & Keys.KeyCode) == Keys.None)
            {
                return false;
            }
            if (!NativeWindowHelper.RegisterHotKey(_source.Handle, id, (uint)hotKey.Modifiers, (uint)(hotKey.Key & Keys.KeyCode)))
            {
                // Most often another program holds the same combination.
                Logger.Error("Could not register the hot key {0} + {1}, error {2}", hotKey.Modifiers, hotKey.Key, Marshal.GetLastWin32Error());
                return false;
            }
            return true;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_HOTKEY)
            {
                return IntPtr.Zero;
            }
            switch (wParam.ToInt32())
            {
                case NEW_SNIPPET_HOTKEY_ID:
                    handled = true;
                    WindowActivator.ShowMainWindow();
                    // The empty text starts a new snippet with no code, as the tray menu does.
                    ServiceLocator.CurrentApp().GetMainViewModel().NewSnippetCommand.Execute(string.Empty);
                    break;

                case POPUP_SEARCH_HOTKEY_ID:
                    handled = true;
                    new PopupSearchWindow().Show();
                    break;
            }
            return IntPtr.Zero;
        }
    }
}
