using System;
using System.Linq;

internal sealed class AppUpdater
{
	private readonly AppVersionProvider _versionProvider;
	private readonly Action<Version> _updateApplicationVersion;

	public AppUpdater(AppVersionProvider versionProvider, Action<Version> updateApplicationVersion)
	{
		_versionProvider = versionProvider;
		_updateApplicationVersion = updateApplicationVersion;
	}

	/// <summary>
	/// Called once at start, after the main window is shown and before the update source starts.
	/// Nothing in the program shows what it prepares for the self-update (the update source reads
	/// the appcast on its own), so it does nothing.
	/// </summary>
	public static void BootstrapUpdater()
	{
	}

	/// <summary>
	/// Tries to upgrade database to appropriate versions
	/// </summary>
	public void CheckForUpdates()
	{
		// The data version is read from the version provider and the program version from AppInfo.
		// Data newer than the program stops startup before any migration runs.
		if (IsNeedToDowngrade(_versionProvider.GetVersion(), ServiceLocator.Resolve<AppInfo>().GetProductVersion()))
		{
			throw new UpdateRequiredException(_versionProvider.GetVersionText(),
			                                  ServiceLocator.Resolve<AppInfo>().GetProductVersionText());
		}
		ProceedUpdates(_versionProvider.GetVersion(), ServiceLocator.Resolve<AppInfo>().GetProductVersion());
	}

	/// <summary>
	/// Checks dependency upgrades and proceed them
	/// </summary>
	/// <param name="current">Current database version</param>
	/// <param name="newest">Current program version</param>
	private void ProceedUpdates(Version current, Version newest)
	{
		var upgrader = new UpgradeQueryBuilder(ServiceLocator.Resolve<IUpgradesProvider>());

		var updates = upgrader.BuildUpgrades();

		// Only steps with a version in the range (data version, program version] are applied, in
		// ascending order. For example, data at 0.5 and program at 0.7 runs 0.6 and 0.7 but not
		// 0.5.
		if (updates.Any(q => IsSuitable(q, current, newest)))
		{
			var orderedUpdates = updates.OrderBy(u => u.Version);

			foreach (var item in orderedUpdates)
			{
				if (IsSuitable(item, current, newest))
				{
					try
					{
						Logger.Write(Snippets.Resources.DiagnosticsDatabaseUpdateEntryMessage, new object[] {item.Version});

						item.Apply();
						// The version is recorded after each step, so a later failure leaves the
						// record at the last successful step.
						_updateApplicationVersion(item.Version);

						Logger.Write(Snippets.Resources.DiagnosticsDatabaseUpdateLeaveMessage, new object[] {item.Version});
					}
					catch (UpdateException)
					{
						throw;
					}
					catch (Exception ex)
					{
						Logger.Write(Snippets.Resources.DiagnosticsDatabaseUpdateExceptionMessage,
						             new object[] {item.Version, ex});

						// Any other failure is logged and wrapped; the inner exception is not
						// kept, only its message.
						throw new UpdateException(ex.Message);
					}
				}
			}
		}

		// The program version is recorded even when no step applied.
		_updateApplicationVersion(newest);
	}

	/// <summary>
	/// Compares two versions
	/// </summary>
	/// <param name="current">Current database version</param>
	/// <param name="newest">Newest program version</param>
	private static bool IsNeedToDowngrade(Version current, Version newest)
	{
		return (current > newest);
	}

	private static bool IsSuitable(IUpgrade upgrade, Version current, Version newest)
	{
		return upgrade.Version > current && upgrade.Version <= newest;
	}
}
