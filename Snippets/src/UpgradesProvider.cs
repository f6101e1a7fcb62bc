using System.Collections.Generic;

/// <summary>
/// The program's database upgrade steps.
/// </summary>
internal sealed class UpgradesProvider : IUpgradesProvider
{
	public IEnumerable<IUpgrade> GetUpgrades()
	{
		return new IUpgrade[] { new Version060Migration() };
	}
}
