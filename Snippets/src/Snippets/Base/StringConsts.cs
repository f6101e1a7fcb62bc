/*
 * Holds the user-interface strings and pack URIs for the sidebar sections, the tray icon and the
 * tray menu, plus two error messages. Only the nameless-snippet label is read from resources.
 */
using System.Windows;

namespace Snippets.Base
{
    public static class StringConsts
    {
        public static string NAMELESS_SNIPPET
        {
            get
            {
                // Read from the resources on each access, so it reflects the resource culture in
                // effect at that moment rather than being fixed at compile time.
                return Properties.Resources.AceView_Nameless_Snippet;
            }
        }

        /// <summary>
        /// Sidebar section captions, written in upper case.
        /// </summary>
        public const string Distributors_Installed = "INSTALLED";
        public const string Distributors_OnlineGallery = "ONLINE GALLERY";

        /// <summary>
        /// Tray icon and tray menu: labels, and absolute pack URIs of the icons (the tray icon is
        /// the application icon).
        /// </summary>
        public const string MY_TRAY_ICON = "pack://application:,,,/Snippets;component/UI/Assets/Images/applicationicon.ico";
        public const string MY_TRAY_STARRED_ITEM = "Starred";
        public const string MY_TRAY_STARRED_ICON = "pack://application:,,,/Snippets;component/UI/Assets/Images/Tray/starred.png";
        public const string MY_TRAY_RECENT_ITEMS = "Recently used";
        public const string MY_TRAY_RECENT_ICON = "pack://application:,,,/Snippets;component/UI/Assets/Images/Tray/recent.png";
        public const string MY_SIDEBAR_GROUP_MENU_ICON = "pack://application:,,,/Snippets;component/UI/Assets/Images/Tray/group.png";
        public const string MY_TRAY_NEW_SNIPPET_ITEM = "New snippet";
        public const string MY_TRAY_NEW_SNIPPET_ICON = "pack://application:,,,/Snippets;component/UI/Assets/Images/Tray/newsnippet.png";
        public const string MENU_ITEM_EXIT = "Exit";
        /// <summary>
        /// Ends with a colon and a space so detail text can be appended.
        /// </summary>
        public const string TRAY_ICON_MOUSE_HOVER_ERROR = "Could not record the foreground window under the tray icon: ";
        public const string ERROR_READ_FILE = "Could not read a dropped file.";
    }
}
