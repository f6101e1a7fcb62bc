/*
 * Reads and writes one named string value under the current user's Run key in the registry;
 * writing null removes the value. Errors, including a missing key, are logged and swallowed, so
 * reads then return null and writes do nothing.
 */
using System;
using Microsoft.Win32;

internal static class RegistrySettings
{
    public static string ReadSetting()
    {
        return GetRunAt("SnippetsLauncher");
    }

    public static void WriteSetting(string value)
    {
        SetRunAt("SnippetsLauncher", value);
    }

    private static RegistryKey GetRunKey()
    {
        RegistryKey root = Registry.CurrentUser;
        using (RegistryKey software = root.OpenSubKey("SOFTWARE"))
        {
            if (software == null) return null;

            // Opened writable so SetRunAt can set or delete values. The returned key outlives the
            // disposed parent and is disposed by the caller's using block.
            return software.OpenSubKey("Microsoft\\Windows\\CurrentVersion\\Run", true);
        }
    }

    private static string GetRunAt(string name)
    {
        try
        {
            using (RegistryKey key = GetRunKey())
            {
                return key.GetValue(name) as string;
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Error in GetRunAt:", ex);
        }

        return null;
    }

    private static void SetRunAt(string name, string value)
    {
        try
        {
            using (RegistryKey key = GetRunKey())
            {
                if (value == null)
                {
                    key.DeleteValue(name, false);
                }
                else
                {
                    key.SetValue(name, value);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Error in SetRunAt:", ex);
        }
    }
}
