namespace Snippets.TaskbarAndTray
{
	/// <summary>
	/// Where the program shows itself. Stored as its number; 0 is what a store without the setting
	/// reads.
	/// </summary>
	public enum TaskbarTrayVisibilityEnum
	{
		TrayAndTaskbar = 0,
		TaskbarOnly = 1,
		TrayOnly = 2
	}
}
