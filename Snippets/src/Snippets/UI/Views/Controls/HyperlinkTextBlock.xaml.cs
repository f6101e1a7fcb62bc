/*
 * Holds a Text property, reused from TextBlock, and a Link string that defaults to empty, is
 * coerced from null to empty and triggers re-render when it changes. On a navigation request it
 * passes the requested URI as a string to LinkLauncher.OpenBrowser.
 */
namespace Snippets.UI.Views.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Navigation;

	/// <summary>
	/// Interaction logic for HyperlinkTextBlock.xaml
	/// </summary>
	public sealed partial class HyperlinkTextBlock 
	{
		public static readonly DependencyProperty TextProperty = TextBlock.TextProperty.AddOwner(typeof(HyperlinkTextBlock));

		public static readonly DependencyProperty LinkProperty = DependencyProperty.Register(nameof(Link), typeof(string), typeof(HyperlinkTextBlock),
				new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, null, Coercing));

		public HyperlinkTextBlock()
		{
			InitializeComponent();
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public string Link
		{
			get => (string)GetValue(LinkProperty);
			set => SetValue(LinkProperty, value);
		}

		private static object Coercing(DependencyObject d, object baseValue)
		{
			return baseValue ?? string.Empty;
		}

		private void HandleRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// A null Uri sends null on to OpenBrowser rather than throwing here.
			var uri = e.Uri?.ToString();
			LinkLauncher.OpenBrowser(uri);
		}
	}
}
