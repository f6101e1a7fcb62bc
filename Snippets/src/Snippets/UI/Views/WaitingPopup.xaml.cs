using System.Windows;

namespace Snippets.UI.Views {
    /// <summary>
    /// A message shown while work goes on in the background; closed by the code that opened it.
    /// </summary>
    public sealed partial class WaitingPopup {
        public WaitingPopup() {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }
    }
}
