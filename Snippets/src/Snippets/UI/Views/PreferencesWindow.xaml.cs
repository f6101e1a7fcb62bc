/*
 * Preferences dialog owned by the main window. On load, it attaches a behavior that keeps the
 * highlights grid's selection visible when focus leaves, and disposes it on close; the null check
 * covers a close that happens before Loaded runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Snippets.UI.Helpers;

namespace Snippets.UI.Views
{
    public sealed partial class PreferencesWindow : Window
    {

        public PreferencesWindow()
        {
            InitializeComponent();
            // As an owned window, the dialog stays above the main window and minimizes with it.
            Owner = Application.Current.MainWindow;
        }

        // PRIVATE

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // make selection line visible on lost focus
            _inactiveSelectionBehavior = new InactiveSelectionBehavior(HighlightsDataGrid);

        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void OnClosed(object sender, EventArgs e)
        {
            if (_inactiveSelectionBehavior != null)
                _inactiveSelectionBehavior.Dispose();
        }

        private InactiveSelectionBehavior _inactiveSelectionBehavior;

    }
}
