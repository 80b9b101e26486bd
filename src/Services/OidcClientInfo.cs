/*
 * Builds OIDC client options from the current ServiceSettings values on every call, so changed
 * settings take effect the next time options are requested.
 */
using IdentityModel.OidcClient;

namespace PelteMex.Services
{
    public class OidcClientInfo
    {
        public static OidcClientOptions GetOptions()
        {
            return new OidcClientOptions
            {
                Authority = ServiceSettings.IdentityModelUrl,
                ClientId = ServiceSettings.IdentityModelClientID,
                Scope = ServiceSettings.IdentityModelSettingsScope,
                RedirectUri = ServiceSettings.IdentityModelSettingsRedirectUrl,
                ClientSecret = ServiceSettings.IdentityModelClientSecret
            };
        }
    }
}
