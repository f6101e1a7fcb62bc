namespace Snippets.Properties
{
	/// <summary>
	/// Display texts of the program.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// Shown in place of the name of a snippet that has none.
		/// </summary>
		internal static string AceView_Nameless_Snippet
		{
			get { return "Unnamed snippet"; }
		}
	}
}
