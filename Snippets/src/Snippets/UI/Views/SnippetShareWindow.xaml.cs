using System.Windows;
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.Views
{
    /// <summary>
    /// Shows a snippet's code, selected, ready to be copied and passed on.
    /// </summary>
    public sealed partial class SnippetShareWindow
    {
        public SnippetShareWindow(SnippetViewModel snippet)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            DataContext = snippet;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            CodeTextBox.SelectAll();
            CodeTextBox.Focus();
        }
    }
}
