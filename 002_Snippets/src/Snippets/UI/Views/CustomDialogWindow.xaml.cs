using System.Windows;

namespace Snippets.UI.Views {
    public sealed partial class CustomDialogWindow {
        /// <summary>
        /// Owned only by an active MainWindow. A null Owner leaves the dialog unowned, so
        /// CenterOwner falls back to default placement.
        /// </summary>
        public CustomDialogWindow() {
            InitializeComponent();
            var mw = Application.Current.MainWindow as MainWindow;
            Owner = mw != null && mw.IsActive ? mw : null;
        }

        void OnLoaded( object c, RoutedEventArgs d ) {
            // Button texts are read in Loaded, so setters must be called before ShowDialog. A null
            // or empty primary text keeps the XAML caption "OK".
            if( !string.IsNullOrEmpty( GetPrimaryButtonText() ) ) {
                ConfirmButton.Content = GetPrimaryButtonText();
            }
            // An empty secondary text hides the button, leaving a one-button dialog. Esc still
            // cancels through IsCancel.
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

        public void SetPrimaryButtonText( string c ) {
            primaryButtonText = c;
        }

        string secondaryButtonText;

        public string GetSecondaryButtonText() {
            return secondaryButtonText;
        }

        public void SetSecondaryButtonText( string c ) {
            secondaryButtonText = c;
        }

        string messageText;

        public string GetMessageText() {
            return messageText;
        }

        public void SetMessageText( string c ) {
            messageText = c;
        }

        /// <summary>
        /// Only the primary button sets DialogResult true; closing by the secondary button or Esc
        /// yields false.
        /// </summary>
        void OnConfirmClick( object c, RoutedEventArgs d ) {
            DialogResult = true;
            Close();
        }
    }
}
