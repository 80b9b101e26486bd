/*
 * Fetches the upload or conversion status for one file ID from the instance service through the
 * shared HttpService, asking again each time that service throws HttpServiceRetryException.
 */
using System.Threading.Tasks;
using PelteMex.AppManager;

namespace PelteMex.Services
{
    public class RequestUploadConversionStatus
    {
        HttpService httpService;
        private AppMngr _appMngr;

        public RequestUploadConversionStatus(AppMngr appMngr)
        {
            httpService = HttpService.Instance;
            _appMngr = appMngr;
        }

        /// <summary>
        /// Returns the status of a particular upload / conversion.
        /// </summary>
        public async Task<ActivityUploadConversionResponse> GetStatusAsync(string fileID)
        {
            try
            {
                // The file ID is placed into the format placeholder of the instance's
                // upload-conversion status URL template, and the app manager is handed to the GET
                // call with it.
                return await httpService.Get<ActivityUploadConversionResponse>(string.Format(ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoUploadConversionStatusUrl), fileID), _appMngr);
            }
            catch (HttpServiceRetryException)
            {
                // Requests again with the same file ID through recursion.
                return await GetStatusAsync(fileID);
            }
        }

    }
}
