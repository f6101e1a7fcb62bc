using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using SyncServer;
using Xunit;

/// <summary>
/// The steps of an install from the gallery that run on their own: download from the local
/// server, then unpack the package's first entry.
/// </summary>
public class InstallStepsTests
{
    [Fact]
    public void APackageFromTheGalleryServerIsDownloadedAndItsFirstEntryUnpacked()
    {
        using (var server = new Server())
        {
            server.PublishAddIn("TestDistributor", "1.2.0.0", "Test Distributor", Server.Zip(TestAddIn.Source));
            var downloader = new BinaryDownloader(new Uri(server.Address, "addins/TestDistributor.zip"));
            var events = Run(downloader);

            // Progress only grows, reaches 100, and the finish (null: success) comes last.
            Assert.Equal("done:", events.Last());
            var progress = events.Take(events.Length - 1).Select(int.Parse).ToArray();
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(100, progress.Last());

            var extractor = new ZipExtractStep(downloader.GetData());
            Assert.Equal(new[] { "0", "10", "30", "100", "done:" }, Run(extractor));
            Assert.Equal(File.ReadAllBytes(TestAddIn.Source), File.ReadAllBytes(extractor.ExtractedPath()));
        }
    }

    [Fact]
    public void AZipWithNoEntryFailsWithTheProgramsError()
    {
        var empty = new MemoryStream();
        new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(empty).Finish();
        var extractor = new ZipExtractStep(empty.ToArray());

        // The error text is a hidden string; the step reports what the program's accessor gives.
        Assert.Equal("done:" + StringTable.Get(-644048459), Run(extractor).Last());
        Assert.Null(extractor.ExtractedPath());
    }

    private static string[] Run(ExecutableStepBase step)
    {
        var events = new BlockingCollection<string>();
        step.Subscribe(new Action<int>(percent => events.Add(percent.ToString())));
        step.Subscribe(new Action<string>(error => { events.Add("done:" + error); events.CompleteAdding(); }));
        step.Start();
        Assert.True(SpinWait.SpinUntil(() => events.IsAddingCompleted, 10000));
        return events.ToArray();
    }
}
