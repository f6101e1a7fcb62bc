/*
 * A modal input box owned by the main window. Text reads and writes the text box directly.
 */
using System.Windows;

namespace Snippets.UI.Views {
    public sealed partial class InputBoxWindow {
        public InputBoxWindow() {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        public string Text {
            get { return InputTextBox.Text; }
            set { InputTextBox.Text = value; }
        }

        /// <summary>
        /// Existing text is preselected so that typing replaces it.
        /// </summary>
        void OnLoaded( object sender, RoutedEventArgs args ) {
            InputTextBox.SelectAll();
            InputTextBox.Focus();
        }

        void OnOkClick( object sender, RoutedEventArgs args ) {
            DialogResult = true;
            Close();
        }
    }
}
