using AppLimit.NetSparkle;

/// <summary>
/// The program's self-update: checks the appcast for a newer program version in the background
/// while started, and on demand (the manual update check window).
/// </summary>
internal interface UpdateSource
{
    void Start();

    void Stop();

    /// <summary>
    /// Reads the appcast: <paramref name="item"/> is its newest version (null when it lists none)
    /// and the result tells whether that version is newer than the running program. Throws when
    /// the appcast cannot be read.
    /// </summary>
    bool CheckForUpdate(out NetSparkleAppCastItem item);

    /// <summary>
    /// Offers the download of the version to the user.
    /// </summary>
    void ShowDownload(NetSparkleAppCastItem item);
}
