using System.Collections.Generic;

/// <summary>
/// The upgrade steps the program knows.
/// </summary>
internal interface IUpgradesProvider
{
	IEnumerable<IUpgrade> GetUpgrades();
}
