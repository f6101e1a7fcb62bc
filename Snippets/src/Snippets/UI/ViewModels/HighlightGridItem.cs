/*
 * Copies a highlight's key, name, default flag and inverted hidden flag into plain settable
 * properties, taken once when the grid row is built.
 */
using Snippets.UI.ViewModels.Domain;

namespace Snippets.UI.ViewModels
{
    public class HighlightGridItem : ViewModelBase
	{
        public HighlightGridItem(HighlightViewModel viewModel)
        {
            Key = viewModel.Key;
            Name = viewModel.Name;
            IsVisible = !viewModel.IsHidden;
            IsDefault = viewModel.IsDefault;
        }
		public string Key { get; set; }
		public string Name { get; set; }
		public bool IsVisible { get; set; }
		public bool IsDefault { get; set; }
	}
}
