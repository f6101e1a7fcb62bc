using System;
using System.Reflection;

/// <summary>
/// Reads the version from the program's assembly.
/// </summary>
public sealed class AppInfoProvider : AppInfo
{
    public override Version GetProductVersion()
    {
        return typeof(AppInfoProvider).Assembly.GetName().Version;
    }
}
