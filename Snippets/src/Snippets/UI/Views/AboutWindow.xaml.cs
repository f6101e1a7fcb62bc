/*
 * Code-behind for the About window. It is owned by the application's main window, shows the
 * version from AppInfo once loaded, opens AppInfo's link when the link is clicked, and closes on
 * Escape.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Snippets.UI.ViewModels;

namespace Snippets.UI.Views
{
    public sealed partial class AboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            VersionText.Text = ServiceLocator.Resolve<AppInfo>().GetVersion();
        }

        private void ToLinkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from the launch is logged and swallowed, so the click never throws
                // out of the window.
                Process.Start(AppInfo.JustSnippetsLink);
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Failed to Start website\r\n{0}", ex);
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }
    }
}
