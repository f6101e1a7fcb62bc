using System.Windows;

namespace Snippets.Base
{
    public static class StringConsts
    {
        /// <summary>
        /// Read from resources on each access, so it follows the current UI culture.
        /// </summary>
        public static string NAMELESS_SNIPPET
        {
            get
            {
                return Properties.Resourcess.AceView_Nameless_Snippet;
            }
        }

        /// <summary>
        /// Fixed labels that are compared or displayed verbatim, not localized.
        /// </summary>
        public const string Distributors_Installed = "INSTALLED";
        public const string Distributors_OnlineGallery = "ONLINE GALLERY";
    }
}
