namespace Snippets.Base
{
    public static class ServerPath
    {
        public const string SnippetsMeHomePage = "http://homepage.example/";
        public const string SnippetsAssistantLink = "http://wiki.homepage.example/display/HELP/Snippets+Assistant";

        private static string GetServerAddress(string route)
        {
            return string.Format("http://homepage.example/s.{0}", route);
        }

        public static string GetRootUrl()
        {
            return GetServerAddress("register");
        }

        public static string GetDownloadUrl()
        {
            return GetServerAddress("exists");
        }
        
        public static string GetUploadUrl()
        {
            return GetServerAddress("login");
        }

        public static string GetProfileUrl()
        {
            return GetServerAddress("u/s.email");
        }
        
        public static string GetSearchUrl()
        {
            return GetServerAddress("u/s.pass");
        }

        public static string GetGalleryUrl()
        {
            return GetServerAddress("version");
        }

        public static string GetDistributorUrl()
        {
            return GetServerAddress("distr");
        }

        public static string GetUpdateUrl()
        {
            return GetServerAddress("color");
        }

        public static string GetSyncUrl()
        {
            return GetServerAddress("remote");
        }

        public static string GetFeedbackUrl()
        {
            return GetServerAddress("reminder");
        }

        public static string GetLicenseUrl()
        {
            return GetServerAddress("reset");
        }

        public static string GetHelpUrl()
        {
            return GetServerAddress("notifications");
        }

        /// <summary>
        /// Same base as GetDistributorUrl with the user name as an extra path segment. The name is
        /// inserted without URL escaping.
        /// </summary>
        public static string GetDownloadUrlFor(string username)
        {
            return string.Format("http://homepage.example/s.distr/{0}", username);
        }
    }
}
