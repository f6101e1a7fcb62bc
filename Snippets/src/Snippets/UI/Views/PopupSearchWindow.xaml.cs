/*
 * Popup that lets the user pick a snippet from an autocomplete box over non-trashed snippets,
 * placed on the screen of the current foreground window. Each time the dropdown fills, the first
 * nine results get shortcut numbers in PopupWindowOrder, so Ctrl+1 to Ctrl+9 picks one directly.
 * Enter on a selected item, a Ctrl+digit shortcut, Escape and losing activation all close the
 * window through one guarded method. The Closed handler then pastes the chosen snippet's source
 * and records a use only if the paste succeeded; closing without a choice pastes nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.Views
{
    public sealed partial class PopupSearchWindow : Window
    {


        internal PopupSearchWindow()
        {
            InitializeComponent();
            // Runs before the window is shown; on any failure, the window falls back to centering
            // on the primary screen.
            TryPositionOnActiveScreen();            
            _selectedSnippet = null;
            _isClosing = false;
        }

        // PRIVATE

        private IList<SnippetViewModel> AllSnippets
        {
            get
            {
                // Walks from the app to the snippets root on every access, so the filter and the
                // shortcut numbering see the current collection.
                return ServiceLocator.CurrentApp().GetMainViewModel().ViewModelsContainer.GetSnippetsRoot().Snippets;
            }
        }

        private void TryPositionOnActiveScreen()
        {
            try
            {
                IntPtr windowHandle = NativeWindowHelper.GetForegroundWindow();
                var screen = System.Windows.Forms.Screen.FromHandle(windowHandle);

                var bounds = screen.Bounds;
                // Centers horizontally and places the window a quarter of the way down. For
                // example, a screen at left 1920 that is 1920x1080, with a window 600 wide, gives
                // Left (1920-600)/2+1920 = 2580 and Top 270.
                this.Left = (bounds.Width - this.Width) / 2 + bounds.Left;
                this.Top = bounds.Height / 4 + bounds.Top;
            }
            catch (Exception e)
            {
                Logger.Error("Could not position popup search window, error: {0}", e);
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SearchBox.FindListBox().SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Hidden);
            // Where is deferred, so each snippet's trash flag is checked when the box enumerates
            // its items, not once here.
            this.SearchBox.ItemsSource = this.AllSnippets.Where(s => !s.IsInTrash);
            this.SearchBox.FilterMode = AutoCompleteFilterMode.Custom;
            this.SearchBox.ItemFilter = (string search, object item) => SnippetMatcher.Matches((SnippetViewModel)item, search);

            ((UIElement)SearchBox).KeyDown += OnAutoCompleteKeyDown;


            SearchBox.AddEnterHandler(new Action(OnSearchBoxEnter));
            SearchBox.Populated += OnPopulated;

        }

        private void OnAutoCompleteKeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl on its own counts; Ctrl+Shift and other combinations fall through.
            if (Keyboard.Modifiers != ModifierKeys.Control)
                return;

            if (e.Key >= Key.D1 && e.Key <= Key.D9)
            {
                e.Handled = true;
                // Keys D1 to D9 map to 1 to 9; for example, Ctrl+3 picks the snippet whose
                // PopupWindowOrder is 3. If no snippet has that number, the key is still swallowed
                // and the window stays open.
                int num = e.Key - Key.D1 + 1;
                var snippetForNumber = GetIndexedSnippet(num);
                if (snippetForNumber != null)
                {
                    _selectedSnippet = snippetForNumber;
                    OnSelectedSnippetChosen();
                }
            }
        }

        private void OnPopulated(object sender, PopulatedEventArgs e)
        {
            // Every number is reset first, so snippets from an earlier result set cannot keep
            // stale shortcuts.
            ClearCachedIndexedSnippets();
            int indexNum = 0;
            foreach (SnippetViewModel snippet in e.Data)
            {
                indexNum++;
                // Results 1 to 9 keep their position; the tenth result onward gets 0, which no
                // shortcut matches.
                snippet.PopupWindowOrder = (indexNum < 10) ? indexNum : 0; // 0 means no shortcut number
            }

        }

        private void ClearCachedIndexedSnippets()
        {
            foreach (var snippet in this.AllSnippets)
            {
                snippet.PopupWindowOrder = 0;
            }
        }

        private SnippetViewModel GetIndexedSnippet(int orderNum)
        {
            // Searches all snippets, not just the results, and relies on the reset above leaving
            // only current results numbered; returns null when none matches.
            return this.AllSnippets.FirstOrDefault(x => x.PopupWindowOrder == orderNum);
        }

        private void OnSearchBoxEnter()
        {
            if (this.SearchBox.SelectedItem != null)
            {
                _selectedSnippet = (SnippetViewModel)this.SearchBox.SelectedItem;

                // Detaches so later Enter presses no longer reach this window.
                this.SearchBox.RemoveEnterHandler(new Action(OnSearchBoxEnter));

                OnSelectedSnippetChosen();
            }
        }


        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes without setting _selectedSnippet, so nothing is pasted.
                OnSelectedSnippetChosen();
            }
        }

        private void OnActivated(object sender, EventArgs e)
        {
            SearchBox.Focus();
        }

        private void OnDeactivated(object sender, EventArgs e)
        {
            // Clicking elsewhere dismisses the popup without a choice.
            OnSelectedSnippetChosen();
        }

        private void ClosedSearchWindow(object sender, EventArgs e)
        {
            if (_selectedSnippet != null)
            {
                // The use is recorded only when PasteTemplate reports success.
                if (TextPaster.PasteTemplate(_selectedSnippet.SourceCode))
                    ServiceLocator.Resolve<SnippetUsageTracker>().RegisterUse(_selectedSnippet.Key);
            }
        }

        private void OnSelectedSnippetChosen()
        {
            // The flag ensures Close is called once, even when several triggers fire, for example
            // Enter followed by Deactivated.
            if (!_isClosing)
            {
                _isClosing = true;
                this.Close();
            }
        }

        private SnippetViewModel _selectedSnippet;
        private bool _isClosing;
    }
}
