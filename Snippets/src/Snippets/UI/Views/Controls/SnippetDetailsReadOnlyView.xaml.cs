/*
 * Code-behind for the read-only snippet details; it only loads its XAML markup.
 */
namespace Snippets.UI.Views.Controls
{
    public sealed partial class SnippetDetailsReadOnlyView
    {
        public SnippetDetailsReadOnlyView()
        {
            InitializeComponent();
        }
    }
}
