using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>Extracts the first entry of a zip package into a temporary file.</summary>
internal sealed class ZipExtractStep : ExecutableStepBase
{
    private readonly byte[] _package;
    private string _extractedPath;

    /// <summary>Initializes a new instance of the ZipExtractStep class.</summary>
    /// <param name="package">Package content.</param>
    public ZipExtractStep(byte[] package)
    {
        _package = package;
    }

    /// <summary>Gets the path of the extracted file.</summary>
    public string ExtractedPath()
    {
        return _extractedPath;
    }

    /// <summary>Sets the path of the extracted file.</summary>
    private void SetExtractedPath(string value)
    {
        _extractedPath = value;
    }

    /// <inheritdoc />
    protected override void Execute()
    {
        this.NotifyProgress(0);
        var tempFile = PathProvider.GetTempFile();
        this.NotifyProgress(10);
        // The whole package is held in memory; only the first zip entry is read and any later
        // entries are ignored.
        using (var memoryStream = new MemoryStream(_package))
        using (var zipInputStream = new ZipInputStream(memoryStream))
        {
            var zipEntry = zipInputStream.GetNextEntry();
            // An empty archive has no first entry, so the step fails before any file is written;
            // the temp path stays unset in ExtractedPath.
            if (zipEntry == null)
            {
                throw new InvalidOperationException(StringTable.Get(-644048459));
            }

            this.NotifyProgress(30);

            var buffer = new byte[4096];
            // File.Create truncates the temp file if it already exists, so the extracted content
            // replaces whatever was there.
            using (var fileStream = File.Create(tempFile))
            {
                StreamUtils.Copy(zipInputStream, fileStream, buffer);
            }
        }

        // The path is published only after the file stream is closed, so readers of ExtractedPath
        // never see a partially written file.
        this.SetExtractedPath(tempFile);
        this.NotifyProgress(100);
    }

    /// <inheritdoc />
    protected override void LogStart()
    {
        Logger.Info(StringTable.Get(-644048554), _package.Length);
    }

    /// <inheritdoc />
    protected override void Finish(Exception exception)
    {
        if (exception != null)
        {
            Logger.Info(StringTable.Get(-644048633), exception);
        }

        // On failure the logged value is a fixed string instead of the path, which is still null
        // at that point.
        Logger.Info(
            StringTable.Get(-644048602),
            exception != null ? StringTable.Get(-644047934) : this.ExtractedPath());
    }
}
