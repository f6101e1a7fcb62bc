/// <summary>
/// Records each use of a snippet (a paste from the tray menu or the popup search) as the
/// snippet's DateLastUsed, which orders the tray's recently used list.
/// </summary>
internal interface SnippetUsageTracker
{
    void Start();

    void Stop();

    void RegisterUse(string key);
}
