/*
 * Reads the app version setting from the SQLite database passed to the constructor, returning it
 * as a Version or as text formatted by IVersionProvider.FormatVersion.
 */
using System;
using System.Linq;

internal sealed class AppVersionProvider : IVersionProvider
{
	public AppVersionProvider(SqliteDatabase pDatabase)
	{
		_Database = pDatabase;
	}

	public override Version GetVersion()
	{
		// No stored version gives 0.0; text that is not a version throws.
		var versionText = _Database.Query<string>(String.Format(StringTable.Get(-644048907), SettingKey.App_Version)).FirstOrDefault();
		if (versionText != null)
		{
			return new Version(versionText);
		}
		return new Version();
	}

	public override string GetVersionText()
	{
		// Each call runs the database query again through GetVersion.
		return IVersionProvider.FormatVersion(GetVersion());
	}

	private readonly SqliteDatabase _Database;
}
