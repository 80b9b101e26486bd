/*
 * Carries the access, identity and refresh token strings; the setters are internal, so only this
 * assembly fills them.
 */
using PelteMex.AppManager;
using System.Net.Http;

namespace PelteMex.Services
{
    public class AccessTokenRefreshedEventArgs
    {
        public string AccessToken { get; internal set; }
        public string IdentityToken { get; internal set; }
        public string RefreshToken { get; internal set; }
    }
}
