namespace IdentityModel.OidcClient.WebView.WinForms
{
    using System.Net;

    /// <summary>
    /// The sign-in browser's cookie session. Its cookies live in memory only and are never written
    /// to disk; ending the session drops them, so the next sign-in starts with none.
    /// </summary>
    public static class WinInetHelper
    {
        internal static CookieContainer Cookies { get; private set; }

        /// <summary>
        /// Starts a session whose cookies are not persisted, or goes on with the current one.
        /// </summary>
        public static void SupressCookiePersist()
        {
            Cookies = Cookies ?? new CookieContainer();
        }

        public static void EndBrowserSession()
        {
            Cookies = null;
        }
    }
}
