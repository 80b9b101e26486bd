using PelteMex.AppManager;
using System;
using System.Threading.Tasks;
using System.Web;

namespace PelteMex.Services
{
    public class StoredToken
    {
        public static async Task InitializeTokens(AppMngr appMngr, string accessToken, string identityToken, string refreshToken)
        {
            // All three tokens are stored first, because SetUserInfo reads the access token from
            // the app manager.
            appMngr.SetRefreshToken(refreshToken);
            appMngr.SetAccessToken(accessToken);
            appMngr.SetIdentityToken(identityToken);
            // An empty access token only clears the stored tokens, as a logout does.
            if (!String.IsNullOrEmpty(accessToken))
            {
                try
                {
                    await UserInformation.SetUserInfo(appMngr);
                }
                catch (Exception ex)
                {
                    if (ex is HttpException exception)
                    {
                        // On a 401 one refresh is tried and any failure of it is ignored; the
                        // refresh fetches user info again itself.
                        if (exception.GetHttpCode() == 401)
                        {
                            try
                            {
                                //If get this error in this call then try refreshtoken with current refresh token
                                //and then get and set user info. If its still invalid the bmo login is bad.
                                await RefreshToken.GetAccessToken(appMngr);
                            }
                            catch
                            {

                            }
                        }
                        // Only a missing site endpoint reaches the caller; every other error is
                        // swallowed.
                        if (exception.GetHttpCode() == 404)
                        {
                            throw;
                        }
                    }
                }
            }
        }
    }
}
