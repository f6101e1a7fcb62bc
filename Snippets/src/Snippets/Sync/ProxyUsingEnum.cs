namespace Snippets.Sync
{
	/// <summary>
	/// Which proxy the sync connection uses. Stored as its number; 0 is what a store without the
	/// setting reads. Manual uses the stored proxy address and port.
	/// </summary>
	public enum ProxyUsingEnum
	{
		System = 0,
		None = 1,
		Manual = 2
	}
}
