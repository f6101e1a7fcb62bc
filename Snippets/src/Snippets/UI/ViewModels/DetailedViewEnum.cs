namespace Snippets.UI.ViewModels
{
	/// <summary>
	/// What the details area shows beside the code. The values are the integers stored in the
	/// settings (the stored default, 1, is the parameters editor).
	/// </summary>
	public enum DetailedViewEnum
	{
		OnlyCode = 0,
		EditParameters = 1,
		ViewParameters = 2
	}
}
