/*
 * Code-behind for the snippet details view; it only loads its XAML markup.
 */
namespace Snippets.UI.Views.Controls
{
    public sealed partial class SnippetDetailsView
    {
        public SnippetDetailsView()
        {
            InitializeComponent();
        }
    }
}
