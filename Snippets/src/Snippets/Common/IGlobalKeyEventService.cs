namespace Snippets.Common
{
    /// <summary>
    /// The program's global hot keys (new snippet, popup search), read from the settings.
    /// </summary>
    internal interface IGlobalKeyEventService
    {
        void LoadSettingsAndAttachKeyEvents();

        void DetachKeyEvents();
    }
}
