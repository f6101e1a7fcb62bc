/*
 * Code-behind for the snippet details header; it only loads its XAML markup.
 */
namespace Snippets.UI.Views.Controls
{
    public sealed partial class SnippetDetailsHeaderView
    {
        public SnippetDetailsHeaderView()
        {
            InitializeComponent();
        }
    }
}
