namespace Snippets.Common
{
    /// <summary>
    /// App starts and stops this service; it attaches nothing (the paste uses ClipboardHelper on
    /// its own).
    /// </summary>
    internal sealed class GlobalClipboardService : IGlobalClipboardService
    {
        public void LoadSettingsAndAttachClipboards()
        {
        }

        public void DetachClipboards()
        {
        }
    }
}
