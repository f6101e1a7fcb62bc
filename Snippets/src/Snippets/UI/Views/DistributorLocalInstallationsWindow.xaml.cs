/*
 * The markup defines everything; the code only loads the component.
 */
using System.Windows;

namespace Snippets.UI.Views
{
    public sealed partial class DistributorLocalInstallationsWindow : Window
    {
        public DistributorLocalInstallationsWindow()
        {
            this.InitializeComponent();
        }
    }
}
