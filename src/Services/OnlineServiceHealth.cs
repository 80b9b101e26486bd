/*
 * Issues health-check GET requests to the master service and to the user's instance service
 * through the shared HttpService, each with a 10000 timeout. Failures surface as exceptions for
 * BmoServiceHealthCheck to map to a status.
 */
using System.Threading.Tasks;
using System.Web;


namespace PelteMex.Services
{
    public class OnlineServiceHealth
    {
        private HttpService httpService;
        public string WaitingOnLocatorMessage = "Instance Services URL Not Set";

        public OnlineServiceHealth()
        {
            httpService = HttpService.Instance;
        }

        public async Task<OnlineServiceHealthResponse> CheckUserInstanceService()
        {
            // BmoServiceHealthCheck compares exception messages against this text, so changing
            // WaitingOnLocatorMessage changes how that case is classified.
            if (!ServiceSettings.IsServiceInstanceSet)
            {
                throw new HttpException(WaitingOnLocatorMessage);
            }

            return await httpService.Get<OnlineServiceHealthResponse>(
                ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoServiceInstanceHealthUrl), null, 10000, false);
        }

        public async Task<OnlineServiceHealthResponse> CheckService()
        {
            return await httpService.Get<OnlineServiceHealthResponse>(ServiceSettings.BmoMasterServiceHealthUrl, null, 10000, false);
        }
    }
}
