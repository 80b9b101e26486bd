/*
 * Loads the signed-in user's details into ServiceSettings. SetUserInfo reads the identity claims
 * for the current access token, looks up the user's site endpoint from the subject claim, stores
 * the endpoint and identity, then fetches the service user record for its user ID. Its failures
 * use HttpException codes that StoredToken.InitializeTokens acts on: 401 leads to a token refresh
 * attempt and 404 is rethrown. ClearUserInfo resets the same three settings.
 */
using PelteMex.AppManager;
using PelteMex.Services.Exceptions;
using IdentityModel.OidcClient.Results;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;

namespace PelteMex.Services
{
    internal class UserInformation : IdentityModelBase
    {
        private static HttpService httpService;

        public UserInformation()
        {
            httpService = HttpService.Instance;
        }

        internal static async Task SetUserInfo(AppMngr appMngr)
        {
            UserInfoResult userInfoResponse = await oidcClient.GetUserInfoAsync(appMngr.GetAccessToken());

            // An "Unauthorized" error stops here with a 401; any other error also stops here.
            if (userInfoResponse.Error == "Unauthorized")
            {
                throw new HttpException(401, userInfoResponse.Error);
            }

            // Any other error becomes InvalidOperationException, which InitializeTokens swallows
            // without a refresh attempt.
            if (!string.IsNullOrEmpty(userInfoResponse.Error))
            {
                throw new InvalidOperationException(userInfoResponse.Error);
            }

            UserSSOAuthInfo userSSOAuthInfo = new UserSSOAuthInfo();
            // When a claim type appears more than once, the last value wins, and missing claims
            // leave their fields null; the name claim fills Email.
            foreach (var item in userInfoResponse.Claims)
            {
                switch (item.Type)
                {
                    case "sub":
                        userSSOAuthInfo.SsoGuid = item.Value;
                        break;
                    case "family_name":
                        userSSOAuthInfo.LastName = item.Value;
                        break;
                    case "given_name":
                        userSSOAuthInfo.FirstName = item.Value;
                        break;
                    case "name":
                        userSSOAuthInfo.Email = item.Value;
                        break;
                }
            }

            // The constructor may never have run, since every other member is static, so the
            // shared HttpService is fetched here before first use.
            if (httpService == null)
            {
                httpService = HttpService.Instance;
            }

            // The endpoint and identity are stored before the check below, so a failed lookup
            // leaves BmoServiceEndpointUrl null with the new identity in place.
            ServiceSettings.BmoServiceEndpointUrl = await GetSiteEndpointForUser(userSSOAuthInfo.SsoGuid, appMngr);
            ServiceSettings.UserSSOAuthInformation = userSSOAuthInfo;

            // based on SSO Guid get BMO user info: Site, Endpoint, BmoServiceEndpointUrl, BmoUserId
            if (string.IsNullOrEmpty(ServiceSettings.BmoServiceEndpointUrl))
            {
                // 404 is the code InitializeTokens rethrows instead of swallowing.
                throw new HttpException(404, "User Site Endpoint Not Found");
            }

            var userInfo = await GetUserInfo(appMngr);

            if(userInfo == null)
            {
                // The error text is empty here, since any non-empty error was thrown above.
                throw new HttpException(401, userInfoResponse.Error);
            }

            ServiceSettings.BmoUserId = userInfo.BmoUserId;

            // A negative user ID means no user ID.
            if (ServiceSettings.BmoUserId < 0)
            {
                ServiceSettings.BmoUserId = null;
            }
        }

        /// <summary>
        /// Get the BMO user info of the logged in user.
        /// </summary>
        /// <param name="appMngr"></param>
        /// <returns>BMO User Info</returns>
        private static async Task<UserInfo> GetUserInfo(AppMngr appMngr)
        {
            try
            {
                return await httpService.Get<UserInfo>(ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoUserInfoUrl), appMngr);
            }
            catch(HttpServiceRetryException)
            {
                // Retries once; a further retry request is passed on to the caller.
                return await httpService.Get<UserInfo>(ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoUserInfoUrl), appMngr);
            }
        }

        /// <summary>
        /// Lookup user via SSO GUID and return the BMO endpoint to use.
        /// </summary>
        /// <param name="SsoGuid"></param>
        /// <param name="appMngr"></param>
        /// <returns></returns>
        private static async Task<string> GetSiteEndpointForUser(string SsoGuid, AppMngr appMngr)
        {
            // Two chained lookups: the SSO GUID gives a list of sites, and the first site's ID
            // gives a list of endpoints, the first of which is returned. Any other entries are
            // ignored.
            List<UserToSiteInfo> userToSiteCollection = await httpService.Get<List<UserToSiteInfo>>(
                string.Format(ServiceSettings.BmoSsoIdToSiteUrl, SsoGuid),
                appMngr);

            // A null or empty result at either step returns null, which SetUserInfo turns into a
            // 404.
            if (userToSiteCollection == null || userToSiteCollection.Count == 0)
            {
                return null;
            }

            List<UserSiteInfoEndpoint> userSiteInfo = await httpService.Get<List<UserSiteInfoEndpoint>>(
                string.Format(ServiceSettings.BmoSsoSiteToEndpointUrl, userToSiteCollection[0].SiteId),
                appMngr);

            if (userSiteInfo == null || userSiteInfo.Count == 0)
            {
                return null;
            }

            return userSiteInfo[0].SiteEndpoint;
        }

        /// <summary>
        /// Also leaves BmoUserId null, the same value SetUserInfo assigns for a negative ID.
        /// </summary>
        internal static void ClearUserInfo()
        {
            ServiceSettings.BmoServiceEndpointUrl = null;
            ServiceSettings.UserSSOAuthInformation = null;
            ServiceSettings.BmoUserId = null;
        }
    }
}
