namespace Snippets.Base
{
    /// <summary>
    /// The modes MarginHelper asks about. The program has one kind of main window and nothing
    /// sets a docked, dropped, floating or contextual mode, so none of them is on.
    /// </summary>
    public static class WindowMode
    {
        public static bool IsDockedMode()
        {
            return false;
        }

        public static bool IsDroppedMode()
        {
            return false;
        }

        public static bool IsFloatingMode()
        {
            return false;
        }

        public static bool IsContextualMode()
        {
            return false;
        }
    }
}
