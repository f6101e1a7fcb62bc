using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Collects the upgrade steps of a provider into a list that can be filtered and ordered.
/// </summary>
internal sealed class UpgradeQueryBuilder
{
	private readonly IUpgradesProvider _provider;

	public UpgradeQueryBuilder(IUpgradesProvider provider)
	{
		_provider = provider;
	}

	public IEnumerable<IUpgrade> BuildUpgrades()
	{
		return _provider.GetUpgrades().ToList();
	}
}
