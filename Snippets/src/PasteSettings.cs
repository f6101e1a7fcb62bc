/// <summary>
/// Which paste keystroke TextPaster sends to which program. Process names are lower case, as
/// TextPaster compares them. No program is listed, so every paste uses the standard keystroke.
/// </summary>
internal sealed class PasteSettings
{
	private static readonly string[] NoProcesses = new string[0];

	public bool UseAlternatePaste()
	{
		return false;
	}

	public string[] StandardPasteProcesses()
	{
		return NoProcesses;
	}

	public string[] AlternatePasteProcesses()
	{
		return NoProcesses;
	}
}
