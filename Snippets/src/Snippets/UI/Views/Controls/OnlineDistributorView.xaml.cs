namespace Snippets.UI.Views.Controls
{
	/// <summary>
	/// Interaction logic for OnlineDistributorView.xaml
	/// </summary>
	public sealed partial class OnlineDistributorView
	{
		public OnlineDistributorView()
		{
			// Builds the content declared in the matching XAML; no state or handlers are added
			// here.
			InitializeComponent();
		}
	}
}
