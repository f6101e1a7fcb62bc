/*
 * Checks that the update source reports an update only when the appcast from the local server
 * names a version above the running one; a serve of the same version still returns its item, and
 * one built from null returns none.
 */
using System;
using AppLimit.NetSparkle;
using Snippets.Update;
using SyncServer;
using Xunit;

/// <summary>
/// The program's update source reading the appcast the local server (stubs/SyncServer) serves.
/// </summary>
public class UpdateSourceTests
{
    [Fact]
    public void ANewerVersionInTheAppcastIsAnUpdateAndTheRunningOneIsNot()
    {
        var appInfo = new AppInfoProvider();
        Version running = appInfo.GetProductVersion();
        Version newer = new Version(running.Major + 1, 0, 0, 0);
        NetSparkleAppCastItem item;
        using (var server = new Server())
        {
            var source = new UpdateSourceService(server.Address + "appcast.xml", appInfo);

            server.Appcast = server.AppcastOf(newer);
            Assert.True(source.CheckForUpdate(out item));
            Assert.Equal(newer.ToString(), item.Version);
            Assert.Equal(server.Address + "Snippets-" + newer + ".msi", item.DownloadLink);

            // The same appcast source is reused; only the served appcast changes between checks.
            server.Appcast = server.AppcastOf(running);
            Assert.False(source.CheckForUpdate(out item));
            Assert.Equal(running.ToString(), item.Version);

            server.Appcast = server.AppcastOf(null);
            Assert.False(source.CheckForUpdate(out item));
            Assert.Null(item);
        }
    }
}
