namespace Snippets.UI.Views.Controls
{
    public sealed partial class SnippetsListView
    {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public SnippetsListView()
        {
            InitializeComponent();
        }
    }
}
