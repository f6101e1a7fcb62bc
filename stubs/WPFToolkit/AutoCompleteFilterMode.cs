// Stand-in for System.Windows.Controls.AutoCompleteFilterMode of the WPF Toolkit (no package of it is
// served): how AutoCompleteBox picks the items it shows.
namespace System.Windows.Controls
{
	public enum AutoCompleteFilterMode
	{
		/// <summary>
		/// Every item is shown.
		/// </summary>
		None,

		/// <summary>
		/// Items that ItemFilter accepts are shown.
		/// </summary>
		Custom
	}
}
