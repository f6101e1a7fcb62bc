namespace Snippets.UI.ViewModels
{
	/// <summary>
	/// How the snippets of the selected sidebar node are shown. The values are the integers stored
	/// in the settings (the stored default, 1, is the grid).
	/// </summary>
	public enum SnippetsViewEnum
	{
		List = 0,
		Grid = 1,
		/// <summary>
		/// The grid under the name the main window uses for it.
		/// </summary>
		Table = Grid
	}
}
