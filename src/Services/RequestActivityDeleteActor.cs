/*
 * Sends a DELETE for one activity to the instance service's download-activity URL, with the
 * activity ID formatted into the URL template. The response is parsed as an
 * ActivityDownloadResponse.
 */
using System.Threading.Tasks;
using PelteMex.AppManager;

namespace PelteMex.Services
{
    public class RequestActivityDeleteActor
    {
        HttpService httpService;
        private AppMngr _appMngr;

        public RequestActivityDeleteActor(AppMngr appMngr)
        {
            httpService = HttpService.Instance;
            _appMngr = appMngr;
        }

        public async Task<ActivityDownloadResponse> RequestActivity(long activityID, bool refreshToken = true)
        {
            try
            {
                // The literal true is passed here; refreshToken is only carried into the retry
                // call.
                return await httpService.Delete<ActivityDownloadResponse>(
                    string.Format(ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoDownloadActivityUrl), 
                    activityID), 
                    _appMngr,
                    true);
            }
            catch (HttpServiceRetryException)
            {
                // A retry exception reissues the whole request with the same arguments.
                return await RequestActivity(activityID, refreshToken);
            }

        }
    }
}
