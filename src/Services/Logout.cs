/*
 * Logs out by storing empty tokens, which skips the user-info fetch, then clearing the cached
 * endpoint, identity and user ID.
 */
using PelteMex.AppManager;
using System.Threading.Tasks;

namespace PelteMex.Services
{
    public class Logout
    {
        public static async Task UserLogout(AppMngr appMngr)
        {
            await StoredToken.InitializeTokens(appMngr, string.Empty, string.Empty, string.Empty);
            UserInformation.ClearUserInfo();
        }
    }
}
