namespace Snippets.UI.Views.Controls
{
	/// <summary>
	/// Interaction logic for OnlineDistributorSimpleView.xaml
	/// </summary>
	public sealed partial class OnlineDistributorSimpleView
	{
		public OnlineDistributorSimpleView()
		{
			// Builds the content declared in the matching XAML; no state or handlers are added
			// here.
			InitializeComponent();
		}
	}
}
