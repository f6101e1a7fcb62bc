namespace Snippets.Common
{
    /// <summary>
    /// Started and stopped with the application; see GlobalClipboardService.
    /// </summary>
    internal interface IGlobalClipboardService
    {
        void LoadSettingsAndAttachClipboards();

        void DetachClipboards();
    }
}
