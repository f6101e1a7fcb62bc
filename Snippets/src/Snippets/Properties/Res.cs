namespace Snippets.Properties
{
	/// <summary>
	/// Message texts of the program.
	/// </summary>
	internal static class Res
	{
		/// <summary>
		/// Title of an error message; also the log text of a failure.
		/// </summary>
		internal static string Error_Title
		{
			get { return "Error"; }
		}
	}
}
