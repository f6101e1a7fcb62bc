/*
 * Builds the absolute server URLs the program requests, all on one fixed host. Each public getter
 * passes one fixed route to GetServerAddress, which inserts it after the shared prefix, so the
 * result depends only on that route. Nothing is cached or kept as state.
 */
namespace Snippets.Base
{
    public static class ServerPath
    {
        public const string SnippetsMeHomePage = "http://homepage.example/";
        public const string SnippetsAssistantLink = "http://wiki.homepage.example/display/HELP/Snippets+Assistant";

        /// <summary>
        /// The route is placed after the prefix's "s." as it is, with no escaping. A route such as
        /// "u/s.email" keeps its slash and adds a path segment.
        /// </summary>
        private static string GetServerAddress(string route)
        {
            return string.Format("http://homepage.example/s.{0}", route);
        }

        /// <summary>
        /// The route argument decides the endpoint, not the method name, and changing a route
        /// changes it for every caller of this getter.
        /// </summary>
        public static string GetLabelsUrl()
        {
            return GetServerAddress("register");
        }

        public static string GetLabelUrl()
        {
            return GetServerAddress("exists");
        }
        
        public static string GetLicensesUrl()
        {
            return GetServerAddress("login");
        }

        public static string GetLicenseUrl()
        {
            return GetServerAddress("u/s.email");
        }
        
        public static string GetSnippetsUrl()
        {
            return GetServerAddress("u/s.pass");
        }

        public static string GetSnippetUrl()
        {
            return GetServerAddress("version");
        }

        public static string GetSidebarItemsUrl()
        {
            return GetServerAddress("distr");
        }

        public static string GetSidebarItemUrl()
        {
            return GetServerAddress("color");
        }

        public static string GetHighlightsUrl()
        {
            return GetServerAddress("remote");
        }

        public static string GetHighlightUrl()
        {
            return GetServerAddress("reminder");
        }

        public static string GetUserInfoUrl()
        {
            return GetServerAddress("reset");
        }

        /// <summary>
        /// Takes no arguments, so unlike GetOnlineDistributorsUrl its result never varies.
        /// </summary>
        public static string GetChangeSetsUrl()
        {
            return GetServerAddress("notifications");
        }

        /// <summary>
        /// Same base as GetSidebarItemsUrl with the program version as an extra path segment. The
        /// version is inserted without URL escaping.
        /// </summary>
        public static string GetOnlineDistributorsUrl(string version)
        {
            return string.Format("http://homepage.example/s.distr/{0}", version);
        }
    }
}
