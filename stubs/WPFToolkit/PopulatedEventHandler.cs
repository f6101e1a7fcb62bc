// Stand-in for System.Windows.Controls.PopulatedEventHandler of the WPF Toolkit (no package of it is served).
namespace System.Windows.Controls
{
	public delegate void PopulatedEventHandler(object sender, PopulatedEventArgs e);
}
