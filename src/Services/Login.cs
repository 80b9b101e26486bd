/*
 * Passes the tokens from a completed login, together with the AppMngr, to
 * StoredToken.InitializeTokens, and completes when that call does.
 */
using System.Threading.Tasks;
using PelteMex.AppManager;

namespace PelteMex.Services
{
    public class Login : IdentityModelBase
    {
        public static async Task SetUserTokens(AppMngr appMngr, string accessToken, string identityToken, string refreshToken)
        {
            await StoredToken.InitializeTokens(appMngr, accessToken, identityToken, refreshToken);
        }
    }
}
