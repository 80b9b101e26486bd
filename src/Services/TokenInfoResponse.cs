/*
 * Result of a token refresh; the setters are internal, so only this assembly fills it.
 */
namespace PelteMex.Services
{
    public class TokenInfoResponse
    {
        public bool Success { get; internal set; }
        public string AccessToken { get; internal set; }
        public string RefreshToken { get; internal set; }

    }
}
