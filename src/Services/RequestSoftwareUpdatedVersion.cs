using System.Threading.Tasks;
using PelteMex.AppManager;

namespace PelteMex.Services
{
    public class RequestSoftwareUpdatedVersion
    {
        HttpService httpService;
        private AppMngr _appMngr;

        private const string OS_WINDOWS = "win";
        private const string EVNELIA_STUDIO_PRODUCT_CODE = "BMST";
        private const string MASTER_SYMBOLS_PRODUCT_CODE = "MSST";
        private const int FullVersion = 2;
        private const int Update = 3;

        public RequestSoftwareUpdatedVersion(AppMngr appMngr)
        {
            httpService = HttpService.Instance;
            _appMngr = appMngr;
        }

        /// <summary>
        /// Send the http call to the update service to ask for a possible update
        /// </summary>
        /// <param name="CultureCode">The language in which to have update information returned</param>
        public SoftwareUpdateResponse RequestLatestSoftwareVersion(string CultureCode)
        {
            // .Result blocks the caller, and any failure arrives wrapped in an AggregateException.
            return Task.Run(() =>
            {
                // A null CultureCode fails at ToLower inside the task.
                return httpService.Get<SoftwareUpdateResponse>(
                    string.Format(ServiceSettings.BmoSoftwareUpdateUrl, EVNELIA_STUDIO_PRODUCT_CODE, CultureCode.ToLower(), OS_WINDOWS),
                    _appMngr, false);
            }).Result;
        }

        /// <summary>
        /// Send the http call to the update service to ask for a possible update to symbols - Full Version.
        /// </summary>
        public SoftwareUpdateResponse RequestLatestSymbolFullVersion(string CultureCode)
        {
            return Task.Run(() =>
            {
                return httpService.Get<SoftwareUpdateResponse>(
                    string.Format(ServiceSettings.BmoSymbolUpdateUrl, MASTER_SYMBOLS_PRODUCT_CODE, FullVersion),
                    _appMngr, false);
            }).Result;
        }

        /// <summary>
        /// Send the http call to the update service to ask for a possible update to symbols - Update Version.
        /// </summary>
        public SoftwareUpdateResponse RequestLatestSymbolUpdateVersion(string CultureCode)
        {
            return Task.Run(() =>
            {
                return httpService.Get<SoftwareUpdateResponse>(
                    string.Format(ServiceSettings.BmoSymbolUpdateUrl, MASTER_SYMBOLS_PRODUCT_CODE, Update),
                    _appMngr, false);
            }).Result;
        }
    }
}
