/*
 * Tells which Windows family the process runs on by comparing the platform and the major and minor
 * version from Environment.OSVersion, which is read once and cached on first use.
 */
using System;
using System.Windows;

internal static class OsVersionHelper
{
    private static System.OperatingSystem MyOS;

    static OsVersionHelper()
    {
        MyOS = null;
    }

    private static System.OperatingSystem OsVersion
    {
        get { return MyOS ?? (MyOS = Environment.OSVersion); }
    }

    public static bool IsLegacyWindows() { return OsVersion.Platform == PlatformID.Win32S || OsVersion.Platform == PlatformID.Win32Windows || (OsVersion.Platform == PlatformID.Win32NT && OsVersion.Version.Major <= 5); }
    public static bool IsWindowsVista() { return OsVersion.Platform == PlatformID.Win32NT && OsVersion.Version.Major == 6 && OsVersion.Version.Minor == 0; }
    public static bool IsWindows7() { return OsVersion.Platform == PlatformID.Win32NT && OsVersion.Version.Major == 6 && OsVersion.Version.Minor == 1; }
    /// <summary>
    /// Matches a major of 6 with a minor of 2 or more, and any higher major: 6.3 and 10.0 both
    /// return true, while 6.1 does not.
    /// </summary>
    public static bool IsWindows8OrLater() { return OsVersion.Platform == PlatformID.Win32NT && ((OsVersion.Version.Major == 6 && OsVersion.Version.Minor >= 2) || OsVersion.Version.Major > 6); }
}
