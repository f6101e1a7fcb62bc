/*
 * A modal message dialog whose texts are set through the setter methods before it is shown.
 * OnLoaded copies them into the controls: the primary button keeps its markup caption when no text
 * is set, and the secondary button is hidden when its text is empty. Confirm closes the dialog
 * with DialogResult true.
 */
using System.Windows;

namespace Snippets.UI.Views {
    public sealed partial class CustomDialogWindow {
        public CustomDialogWindow() {
            InitializeComponent();
            var mainWindow = Application.Current.MainWindow as MainWindow;
            // The dialog gets an owner only when the main window is a MainWindow and currently
            // active; otherwise it has none.
            Owner = mainWindow != null && mainWindow.IsActive ? mainWindow : null;
        }

        /// <summary>
        /// Texts are read once here, so setter calls made after loading do not change what is
        /// shown.
        /// </summary>
        void OnLoaded( object sender, RoutedEventArgs args ) {
            if( !string.IsNullOrEmpty( GetPrimaryButtonText() ) ) {
                ConfirmButton.Content = GetPrimaryButtonText();
            }
            if( string.IsNullOrEmpty( GetSecondaryButtonText() ) ) {
                SecondaryButton.Visibility = Visibility.Collapsed;
            } else {
                SecondaryButton.Content = GetSecondaryButtonText();
            }
            MessageText.Text = GetMessageText();
        }

        string primaryButtonText;

        public string GetPrimaryButtonText() {
            return primaryButtonText;
        }

        public void SetPrimaryButtonText( string text ) {
            primaryButtonText = text;
        }

        string secondaryButtonText;

        public string GetSecondaryButtonText() {
            return secondaryButtonText;
        }

        public void SetSecondaryButtonText( string text ) {
            secondaryButtonText = text;
        }

        string messageText;

        public string GetMessageText() {
            return messageText;
        }

        public void SetMessageText( string text ) {
            messageText = text;
        }

        /// <summary>
        /// Setting DialogResult to true makes ShowDialog return true.
        /// </summary>
        void OnConfirmClick( object sender, RoutedEventArgs args ) {
            DialogResult = true;
            Close();
        }
    }
}
