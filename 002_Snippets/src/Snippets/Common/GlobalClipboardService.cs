namespace Snippets.Common
{
    /// <summary>
    /// App starts and stops this service, but nothing in the program shows what it attaches: no
    /// setting, caller or result refers to a global clipboard job (the paste uses ClipboardHelper
    /// on its own). Until that is known it does nothing.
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
