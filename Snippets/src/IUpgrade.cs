using System;

/// <summary>
/// One step that upgrades the user database to the step's version.
/// </summary>
public interface IUpgrade
{
	Version Version { get; }

	void Apply();
}
