namespace Snippets.UI.Views.Controls
{
	/// <summary>
	/// Interaction logic for DistributorSimpleView.xaml
	/// </summary>
	public sealed partial class DistributorSimpleView
	{
		public DistributorSimpleView()
		{
			// Builds the content declared in the matching XAML; no state or handlers are added
			// here.
			InitializeComponent();
		}
	}
}
