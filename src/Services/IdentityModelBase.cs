/*
 * Gives subclasses one shared OidcClient, built once from OidcClientInfo options.
 */
using IdentityModel.OidcClient;

namespace PelteMex.Services
{
    public class IdentityModelBase
    {
        protected static OidcClient oidcClient = new OidcClient(OidcClientInfo.GetOptions());
    }
}
