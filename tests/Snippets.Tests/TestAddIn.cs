using System;
using System.IO;

/// <summary>
/// The test add-in built beside the tests, copied into a fresh settings folder.
/// </summary>
static class TestAddIn
{
    public static readonly string Source = Path.Combine(Path.GetDirectoryName(new Uri(typeof(TestAddIn).Assembly.CodeBase).LocalPath), "TestDistributor.dll");

    public static string CopyTo(string settingsFolder)
    {
        string target = Path.Combine(settingsFolder, "TestDistributor.dll");
        File.Copy(Source, target, true);
        return target;
    }
}
