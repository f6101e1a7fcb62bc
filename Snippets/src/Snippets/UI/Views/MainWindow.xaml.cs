/*
 * Main window code-behind that builds selection, column-layout and drag-and-drop helpers over its
 * grid, list and sidebar tree, then hands itself to a coordinator. When the DataContext is set, it
 * restores window geometry and pane sizes from the settings store and subscribes to setting
 * changes. On close, it unsubscribes, writes those sizes back and disposes the helpers. Most
 * public view methods forward to the linked selection behavior or focus a child control. The two
 * Prepare methods swap saved sizes between grid mode (resizable row 0 of DetailsLayoutGrid) and
 * list mode (resizable column 2 of SidebarGrid) before the mode changes.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Snippets.CodeEditor;
using Snippets.UI.Helpers;
using Snippets.UI.Views.Controls;
using Snippets.UI.ViewModels;
using Snippets.UI.ViewModels.Domain;
using Snippets.TaskbarAndTray;

namespace Snippets.UI.Views
{
    // IMPLEMENTS IVIEW
    public sealed partial class MainWindow : Window, IViewFeedback
    {
        /// <summary>
        /// Pixel sizes used when no size was saved (a stored 0 counts as none), and the minimums
        /// enforced while the matching pane is resizable.
        /// </summary>
        private const double SearchBarIconsRowHeightDefault = 120d;
        private const double SearchBarIconsRowHeightMin = 90d;
        private const double SnippetListColWidthDefault = 240d;
        private const double SnippetListColWidthMin = 150d;

        // CONSTRUCTOR

        public MainWindow()
        {
            // Must run first, because the helpers below take named child controls that exist only
            // after the XAML is loaded.
            InitializeComponent();
            _inactiveSelectionBehavior = new InactiveSelectionBehavior(SnippetsGrid.columnsGrid);
            _listLinkedSelectionBehavior = new LinkedSelectionBehavior(SnippetsList.snippetsListBox, SnippetsGrid.columnsGrid);
            _gridSettingsManager = new SnippetsTableLayout(SnippetsGrid.columnsGrid);
            // One drag-drop instance spans the tree, grid and list, and the same instance is
            // handed to the tree highlighter so both work on the same drag.
            _dragDrop = new DragAndDropBehavior(Sidebar.sidebarTree, SnippetsGrid.columnsGrid, SnippetsList.snippetsListBox);
            TreeViewDropHighlighter.SetDragDropBehavior(_dragDrop);
            
            // Drag handlers attached here are detached in OnWindowClosed.
            _coordinator = new MainWindowCoordinator(this);
            _coordinator.AttachDragHandlers();
        }


        // WPF EVENT HANDLERS

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Restoring here rather than in the constructor matters because RestoreSettings reads
            // ViewModel, which is the DataContext cast and is null before this event.
            RestoreSettings();
            ServiceLocator.Resolve<SettingsStore>().FieldUpdated += Settings_FieldUpdated;
            // Applies the current taskbar setting once; later changes arrive through
            // Settings_FieldUpdated.
            this.ManageApplicationTaskbarPresence(ServiceLocator.Resolve<SettingsStore>().UiTaskbarTrayVisibility);
        }

        private void OpenHomePageClick(object sender, RoutedEventArgs e)
        {
            Process.Start("http://snippets.example");
        }

        private void OpenFeedbackPageClick(object sender, RoutedEventArgs e)
        {
            Process.Start("http://snippets.example/feedback");
        }

        private void OnWindowClosed(object sender, EventArgs args)
        {
            // Any exception is logged and swallowed so closing completes, but the steps after the
            // throwing one are skipped; for example, if SaveSettings throws, none of the helpers
            // are disposed.
            try
            {
                // Unsubscribing first means the settings store no longer holds a handler pointing
                // at this closed window.
                ServiceLocator.Resolve<SettingsStore>().FieldUpdated -= Settings_FieldUpdated;

                SaveSettings();

                _inactiveSelectionBehavior.Dispose();
                _dragDrop.Dispose();
                _coordinator.DetachDragHandlers();
                _listLinkedSelectionBehavior.Dispose();
            }
            catch (Exception e)
            {
                Logger.Error("Could not save main window settings, error: {0}", e);
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter acts like Tab: focus moves to the next element and the key is marked handled,
            // except in multi-line text boxes and the embedded browser, which get Enter normally.
            if (e.Key == Key.Return)
            {
                // keep Enter in multi-line text boxes
                if ((e.OriginalSource is TextBox) && ((TextBox)e.OriginalSource).AcceptsReturn)
                    return;
                
                // unless focus is in browser
                if (e.OriginalSource is CefSharp.Wpf.WebView)
                    return;

                MoveFocusToNextElement();
                e.Handled = true;
            }
        }

        private static void MoveFocusToNextElement()
        {
            var requestNext = new TraversalRequest(FocusNavigationDirection.Next);
            // If nothing has focus, or the focused element is not a UIElement, Enter is still
            // marked handled but focus stays put.
            var keyboardFocus = Keyboard.FocusedElement as UIElement;
            if (keyboardFocus != null)
                keyboardFocus.MoveFocus(requestNext);
        }
        

        // PRIVATE FEEDBACK METHODS

        private static double ValidOrDefault(double value, double defaultValue)
        {
            // Zero means "no saved value"; for example, a fresh store with UiMainWindowWidth 0
            // keeps the window's current Width, while any nonzero value, even a negative one, is
            // returned unchanged.
            if (value == 0) return defaultValue;
            return value;
        }

        
        private void RestoreSettings()
        {
            SettingsStore settings = ServiceLocator.Resolve<SettingsStore>();

            // The position defaults to the current one and is applied only when its top-left
            // corner falls on some screen, so a position saved on a screen that is no longer
            // present is ignored.
            double left = ValidOrDefault(settings.UiMainWindowLeft, this.Left);
            double top = ValidOrDefault(settings.UiMainWindowTop, this.Top);
            if (IsValidPosition(left, top))
            {
                this.Left = left;
                this.Top = top;
            }
            this.Width = ValidOrDefault(settings.UiMainWindowWidth, this.Width);
            this.Height = ValidOrDefault(settings.UiMainWindowHeight, this.Height);
            // The stored int is cast directly; because SaveSettings never stores Minimized, the
            // window does not restore as minimized, and a stored 0 gives Normal.
            this.WindowState = (WindowState)settings.UiMainWindowState;

            SidebarGrid.ColumnDefinitions[0].Width = new GridLength(ValidOrDefault(settings.UiSidebarWidth, SidebarGrid.ColumnDefinitions[0].Width.Value), GridUnitType.Pixel);
            // Only the pane that the current view mode uses is sized here; the other is set up by
            // the Prepare methods when the mode switches.
            if (ViewModel.SnippetsView == SnippetsViewEnum.Grid)
            {
                DetailsLayoutGrid.RowDefinitions[0].Height = new GridLength(ValidOrDefault(settings.UiSnippetsTableHeight, SearchBarIconsRowHeightDefault), GridUnitType.Pixel);
                DetailsLayoutGrid.RowDefinitions[0].MinHeight = SearchBarIconsRowHeightMin;
            }
            else if (ViewModel.SnippetsView == SnippetsViewEnum.List)
            {
                SidebarGrid.ColumnDefinitions[2].Width = new GridLength(ValidOrDefault(settings.UiSnippetsListWidth, SnippetListColWidthDefault), GridUnitType.Pixel);
                SidebarGrid.ColumnDefinitions[2].MinWidth = SnippetListColWidthMin;
            }
        }
        

        private void SaveSettings()
        {
            SettingsStore settings = ServiceLocator.Resolve<SettingsStore>();
            
            settings.UiMainWindowLeft = this.Left;
            settings.UiMainWindowTop = this.Top;
            settings.UiMainWindowWidth = this.Width;
            settings.UiMainWindowHeight = this.Height;
            // Skipping Minimized keeps the last non-minimized state, so the next start is not
            // minimized.
            if (this.WindowState != WindowState.Minimized)
                settings.UiMainWindowState = (int)this.WindowState;
            settings.UiSidebarWidth = SidebarGrid.ColumnDefinitions[0].Width.Value;
            // Only the active mode's size is saved here; the other mode's size was saved by the
            // Prepare method that switched away from it.
            if (ViewModel.SnippetsView == SnippetsViewEnum.Grid)
                settings.UiSnippetsTableHeight = DetailsLayoutGrid.RowDefinitions[0].Height.Value;
            if (ViewModel.SnippetsView == SnippetsViewEnum.List)
                settings.UiSnippetsListWidth = SidebarGrid.ColumnDefinitions[2].Width.Value;
        }

        private bool IsValidPosition(double left, double top)
        {
            // check that the saved position lies on one of the screens
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                System.Drawing.Rectangle bounds = screen.Bounds;
                // Edges are inclusive and only the corner is tested. For example, on a 1920x1080
                // screen at 0,0, a left of 1920 passes, as does a window whose body extends past
                // the screen.
                if (bounds.Left <= left && bounds.Left + bounds.Width >= left
                    && bounds.Top <= top && bounds.Top + bounds.Height >= top)
                {
                    return true;
                }
            }
            return false;
        }


        // IMPLEMENTS IVIEW

        public IList<SnippetViewModel> SelectedSnippets()
        {
            // The window keeps no selection state of its own; selection queries and changes all go
            // through the behavior that links the list box and the grid.
            return _listLinkedSelectionBehavior.SelectedSnippets();
        }

        public void UnSelectSnippet(SnippetViewModel snippetToUnSelect)
        {
            _listLinkedSelectionBehavior.UnSelectSnippet(snippetToUnSelect);
        }

        public void SelectSnippet(SnippetViewModel snippetToSelect)
        {
            _listLinkedSelectionBehavior.SelectSnippet(snippetToSelect);
        }

        public void SelectSnippets(IList<SnippetViewModel> snippetsToSelect)
        {
            _listLinkedSelectionBehavior.SelectSnippets(snippetsToSelect);
        }
        
        public void SelectFirstSnippet()
        {
            _listLinkedSelectionBehavior.SelectFirstSnippet();
        }
        
        public void ScrollToSelectedSnippet()
        {
            _listLinkedSelectionBehavior.ScrollToSelectedSnippet();
        }


        public void FocusSnippetTitle()
        {
            SnippetDetails.headerView.titleTextBox.Focus();
        }


        public void MoveSelectionToNextSnippet()
        {
            _listLinkedSelectionBehavior.MoveSelectionToNextSnippet();
        }


        public void FocusCodeEditor()
        {
            CodeEditorView.FocusEditor();
        }

        /// <summary>
        /// Called before switching to list view and does nothing if list view is already active. It
        /// saves the grid row height, collapses that row to Auto with no minimum, and restores the
        /// list column width (240 if none is saved) with a 150 minimum.
        /// </summary>
        public void PrepareSnippetsListShow()
        {
            SettingsStore settings = ServiceLocator.Resolve<SettingsStore>();
            
            if (this.ViewModel.SnippetsView == SnippetsViewEnum.Grid)
            {                
                // save search bar row height
                settings.UiSnippetsTableHeight = DetailsLayoutGrid.RowDefinitions[0].Height.Value;
                // prepare for hide search bar row
                DetailsLayoutGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                DetailsLayoutGrid.RowDefinitions[0].MinHeight = 0;
                
                // prepare snippets list width
                SidebarGrid.ColumnDefinitions[2].Width = new GridLength(ValidOrDefault(settings.UiSnippetsListWidth, SnippetListColWidthDefault), GridUnitType.Pixel);
                SidebarGrid.ColumnDefinitions[2].MinWidth = SnippetListColWidthMin;
            }
        }

        /// <summary>
        /// Mirror of PrepareSnippetsListShow. It saves the list column width, collapses that
        /// column, and restores the search row height (120 if none is saved) with a 90 minimum.
        /// </summary>
        public void PrepareSnippetsTableShow()
        {
            SettingsStore settings = ServiceLocator.Resolve<SettingsStore>();
            
            if (this.ViewModel.SnippetsView == SnippetsViewEnum.List)
            {
                // save snippets list width
                settings.UiSnippetsListWidth = SidebarGrid.ColumnDefinitions[2].Width.Value;
                // prepare for hide snippets list
                SidebarGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Auto);
                SidebarGrid.ColumnDefinitions[2].MinWidth = 0;
                
                // prepare search bar row height
                DetailsLayoutGrid.RowDefinitions[0].Height = new GridLength(ValidOrDefault(settings.UiSnippetsTableHeight, SearchBarIconsRowHeightDefault), GridUnitType.Pixel);
                DetailsLayoutGrid.RowDefinitions[0].MinHeight = SearchBarIconsRowHeightMin;
            }
        }

        public void ActivateSearchControl()
        {
            // Grid view uses the search box above the table; any other mode uses the sidebar
            // search box.
            if (this.ViewModel.SnippetsView == SnippetsViewEnum.Grid)
                GridSearchView.searchTextBox.Focus();
            else
                SidebarSearchView.searchTextBox.Focus();
        }


        public void LoadSnippetsGridColumnSettings()
        {
            _gridSettingsManager.LoadColumnSettings();
        }

        public void SaveSnippetsGridColumnSettings()
        {
            _gridSettingsManager.SaveColumnSettings();
        }

        public void FocusSelectedSnippet()
        {
            _listLinkedSelectionBehavior.FocusSelectedSnippet();
        }


        private void MainWindowStateChanged(object sender, EventArgs e)
        {
            // With the tray-only setting, minimizing hides the window completely; with other
            // settings, it stays minimized normally.
            if (WindowState == WindowState.Minimized && ServiceLocator.Resolve<SettingsStore>().UiTaskbarTrayVisibility == TaskbarTrayVisibilityEnum.TrayOnly)
            {
                Hide();
            }
        }
        

        // PRIVATE
        private void ManageApplicationTaskbarPresence(TaskbarTrayVisibilityEnum visibility)
        {
            // A taskbar button is shown only for TaskbarOnly and TrayAndTaskbar; TrayOnly or any
            // other value removes it.
            this.ShowInTaskbar = (visibility == TaskbarTrayVisibilityEnum.TaskbarOnly) || (visibility == TaskbarTrayVisibilityEnum.TrayAndTaskbar);
        }


        private void Settings_FieldUpdated(SettingKey key)
        {
            if (key == SettingKey.UI_TaskbarTrayVisibility)
            {
                this.ManageApplicationTaskbarPresence(ServiceLocator.Resolve<SettingsStore>().UiTaskbarTrayVisibility);
            }
        }
        
        private MainWindowCoordinator _coordinator;
        private InactiveSelectionBehavior _inactiveSelectionBehavior;
        private LinkedSelectionBehavior _listLinkedSelectionBehavior;
        private SnippetsTableLayout _gridSettingsManager;
        private DragAndDropBehavior _dragDrop;
        /// <summary>
        /// Throws InvalidCastException if the DataContext is another type, and gives null before
        /// one is set, so every SnippetsView read needs the view model in place.
        /// </summary>
        private MainWindowViewModel ViewModel { get { return (MainWindowViewModel)DataContext; } }

    }
}
