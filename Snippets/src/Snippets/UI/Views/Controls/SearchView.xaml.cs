/*
 * Code-behind for the search control; it only loads its XAML markup.
 */
namespace Snippets.UI.Views.Controls
{
    public sealed partial class SearchView
    {
        public SearchView()
        {
            InitializeComponent();
        }
    }
}
