/*
 * Exchanges the stored refresh token for new tokens, stores them, reloads user information, and
 * notifies subscribers of the static event.
 */
using PelteMex.AppManager;
using IdentityModel.OidcClient.Results;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Security.Cryptography;
using System.Web.Util;
using System.Net.Security;
using System.CodeDom;

namespace PelteMex.Services
{
    public class RefreshToken : IdentityModelBase
    {
        public static event AccessTokenRefreshedEvent accessTokenRefreshed;

        public static async Task<TokenInfoResponse> GetAccessToken(AppMngr appMngr)
        {
            try
            {
                // An empty stored refresh token means nobody is logged in, so no request is made.
                if (appMngr.GetRefreshToken().Length == 0)
                {
                    throw new HttpException(401, "User Not Logged In");
                }

                var response = await oidcClient.RefreshTokenAsync(appMngr.GetRefreshToken());

                if (response.IsError)
                {
                    throw new HttpException(401, response.Error);
                }

                // InitializeTokens already loads user information when the new access token is not
                // empty; SetUserInfo then runs a second time.
                await StoredToken.InitializeTokens(appMngr, response.AccessToken, response.IdentityToken, response.RefreshToken);
                await UserInformation.SetUserInfo(appMngr);

                // Handlers fire only after the new tokens have been stored.
                if (accessTokenRefreshed != null)
                {
                    accessTokenRefreshed(new AccessTokenRefreshedEventArgs
                    {
                        AccessToken = response.AccessToken,
                        IdentityToken = response.IdentityToken,
                        RefreshToken = response.RefreshToken
                    });
                }

                return new TokenInfoResponse
                {
                    Success = true,
                    AccessToken = response.AccessToken,
                    RefreshToken = response.RefreshToken
                };
            }
            catch (Exception ex)
            {
                // Every failure, including the 401s above and errors from storing tokens or
                // loading user info, reaches callers as an HttpException with code 401 and the
                // original message.
                throw new HttpException(401, ex.Message);
            }
        }
    }
}
