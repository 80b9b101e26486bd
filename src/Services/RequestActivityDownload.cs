/*
 * Fetches one activity's download information with a GET to the download-activity URL template.
 * The request uses a 120000 timeout and the caller's cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PelteMex.AppManager;

namespace PelteMex.Services
{
    public class RequestActivityDownload
    {
        HttpService httpService;
        private AppMngr _appMngr;

        public RequestActivityDownload(AppMngr appMngr)
        {
            httpService = HttpService.Instance;
            _appMngr = appMngr;
        }

        public async Task<ActivityDownloadResponse> RequestActivity(long activityID, CancellationToken cancellationToken, bool refreshToken = true)
        {
            try
            {
                // The literal true is passed here; refreshToken is only carried into the retry
                // call.
                return await httpService.Get<ActivityDownloadResponse>(string.Format(ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoDownloadActivityUrl), activityID), _appMngr, cancellationToken, 120000, true);
            }
            catch (HttpServiceRetryException)
            {
                // A retry exception reissues the request with the same activity ID and token.
                return await RequestActivity(activityID, cancellationToken, refreshToken);
            }

        }
    }
}
