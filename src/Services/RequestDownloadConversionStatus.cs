using System;
using System.Threading.Tasks;
using PelteMex.AppManager;

namespace PelteMex.Services
{
    public class RequestDownloadConversionStatus
    {
        HttpService httpService;
        private AppMngr _appMngr;

        public RequestDownloadConversionStatus(AppMngr appMngr)
        {
            httpService = HttpService.Instance;
            _appMngr = appMngr;
        }

        /// <summary>
        /// Returns the status of a particular download / conversion.
        /// </summary>
        /// <returns>A response containing the final asset location / information.</returns>
        public async Task<ActivityDownloadResponse> GetStatusAsync(long activityID)
        {
            try
            {
                return await httpService.Get<ActivityDownloadResponse>(string.Format(ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoDownloadConversionStatusUrl), activityID), _appMngr);
            }
            catch (HttpServiceRetryException)
            {
                return await GetStatusAsync(activityID);
            }
        }

        /// <summary>
        /// Requests the service to start the conversion process if it hasn't been started already.  If it HAS already been started, this will do nothing.
        /// </summary>
        public async Task<StartDownloadConversionResponse> StartConversion(long activityID)
        {
            try
            {
                int DefaultTimeout = 120000;
                bool refreshToken = true;
                return await httpService.Post<StartDownloadConversionResponse>(
                    string.Format(ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoDownloadConversionStatusUrl), activityID),
                    _appMngr, DefaultTimeout, refreshToken);
            }
            catch (HttpServiceRetryException)
            {
                // Retries with the same activity ID through recursion. There is no limit in this
                // method.
                return await StartConversion(activityID);
            }
        }
    }
}
