/*
 * Exposes process-wide settings as statics, reading most values from the application's appSettings
 * on every access and falling back to built-in defaults when a key is absent. The URL and identity
 * settings check an environment-specific key first, using GetEnvironment, which looks for marker
 * files on the C: drive and caches TEST or STAGE once it finds one. Login state lives in two
 * settable statics, the SSO auth info and the user id, and IsLoggedInUserOnline needs both.
 * FileSyncCoordinator checks that property before it initializes or adds uploads.
 * InstanceEndpointUrlFactory maps an endpoint kind to its setting and joins relative settings onto
 * BmoServiceEndpointUrl.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using PelteMex.AppManager;

namespace PelteMex.Services
{
    /// <summary>
    /// Wrapper class to get the service settings uses by the FileSyncManager.
    /// </summary>
    public class ServiceSettings
    {
        #region Private Static Fields & Constants

        /// <summary>
        /// Read from outside only through ConversionStatusCheckDelay. Nothing in the class assigns
        /// it again, so the value stays at its initializer.
        /// </summary>
        private static int conversionStatusCheckDelay = 5000;

        #region App Settings Keys

        /// <summary>
        /// These constants are key names looked up in ConfigurationManager.AppSettings, not the
        /// values themselves. Renaming one changes which config entry is read, so each must match
        /// the key in the application's config file.
        /// </summary>
        internal const string BMO_ROOT_ONLINE_DIRECTORY_KEY = "BmoRootOnlineDirectory";
        internal const string FILE_SYNC_SERVICE_FREQUENCY_KEY = "FileSyncServiceFrequency";
        internal const string FILE_SYNC_SERVICE_MAX_FILE_TO_PROCESS = "FileSyncServiceMaxFilesToProcess";
        internal const string FILE_SYNC_UPLOAD_DOWNLOAD_TIMEOUT_SECONDS = "FileSyncUploadDownloadTimeoutSeconds";
        internal const string BMO_SERVICE_URL_KEY = "BmoServiceEndpointUrl";
        internal const string BMO_ACTIVITY_LIST_ENDPOINT_KEY = "BmoActivityListEndpoint";
        internal const string BMO_USER_INFO_ENDPOINT_KEY = "BmoUserInfoEndpoint";
        internal const string BMO_FOLDER_LIST_ENDPOINT_KEY = "BmoFolderListEndpoint";
        internal const string BMO_ROOT_FOLDER_SERVICE_VALUE_KEY = "BmoRootFolderServiceValue";
        internal const string BMO_DOWNLOAD_ACTIVITY_ENDPOINT_KEY = "BmoDownloadActivityEndpoint";
        internal const string BMO_DOWNLOAD_CONVERSION_STATUS_ENDPOINT_KEY = "BmoDownloadConversionStatusEndpoint";
        internal const string BMO_UPLOAD_CONVERSION_STATUS_ENDPOINT_KEY = "BmoUploadConversionStatusEndpoint";
        internal const string BMO_SERVICE_HEALTH_ENDPOINT_KEY = "BmoServiceHealthEndpoint";
        internal const string BMO_HEALTH_CHECK_FREQUENCY_VALUE_KEY = "BmoHeathCheckFrequencyValue";
        internal const string BMO_SOFTWARE_UPDATE_SERVICE = "BmoSoftwareUpdateUrl";
        internal const string BMO_SYMBOL_UPDATE_URL_KEY = "BmoSymbolUpdateUrl";
        internal const string BMO_MASTER_SERVICE_HEALTH_URL_KEY = "BmoMasterServiceHealthUrl";
        internal const string BMO_SSO_ID_TO_SITE_KEY = "BmoSsoIdToSiteUrl";
        internal const string BMO_SSO_SITE_TO_ENDPOINT_KEY = "BmoSsoSiteToEndpointUrl";
        internal const string IDENTITY_MODEL_URL_KEY = "IdentityModelUrl";
        internal const string IDENTITY_MODEL_CLIENT_ID_KEY = "IdentityModelClientId";
        internal const string IDENTITY_MODEL_CLIENT_SECRET_KEY = "IdentityModelClientSecret";

        /// <summary>
        /// The _TEST keys are consulted only when GetEnvironment returns TEST and the entry holds
        /// non-blank text. Otherwise the getter falls through to the unsuffixed key, so a TEST
        /// machine with no _TEST entry uses the normal value.
        /// </summary>
        internal const string BMO_MASTER_SERVICE_HEALTH_URL_TEST_KEY = "BmoMasterServiceHealthUrl_TEST";
        internal const string BMO_SSO_ID_TO_SITE_TEST_KEY = "BmoSsoIdToSiteUrl_TEST";
        internal const string BMO_SSO_SITE_TO_ENDPOINT_TEST_KEY = "BmoSsoSiteToEndpointUrl_TEST";
        internal const string IDENTITY_MODEL_URL_TEST_KEY = "IdentityModelUrl_TEST";
        internal const string IDENTITY_MODEL_CLIENT_ID_TEST_KEY = "IdentityModelClientId_TEST";
        internal const string IDENTITY_MODEL_CLIENT_SECRET_TEST_KEY = "IdentityModelClientSecret_TEST";

        /// <summary>
        /// Same pattern for STAGE: these override the unsuffixed key only on a STAGE machine, and
        /// only when the entry holds non-whitespace text.
        /// </summary>
        internal const string BMO_MASTER_SERVICE_HEALTH_URL_STAGE_KEY = "BmoMasterServiceHealthUrl_STAGE";
        internal const string BMO_SSO_ID_TO_SITE_STAGE_KEY = "BmoSsoIdToSiteUrl_STAGE";
        internal const string BMO_SSO_SITE_TO_ENDPOINT_STAGE_KEY = "BmoSsoSiteToEndpointUrl_STAGE";
        internal const string IDENTITY_MODEL_URL_STAGE_KEY = "IdentityModelUrl_STAGE";
        internal const string IDENTITY_MODEL_CLIENT_ID_STAGE_KEY = "IdentityModelClientId_STAGE";
        internal const string IDENTITY_MODEL_CLIENT_SECRET_STAGE_KEY = "IdentityModelClientSecret_STAGE";

        /// <summary>
        /// Dotted names are used verbatim as appSettings keys and have no environment variants.
        /// </summary>
        internal const string IDENTITY_MODEL_SETTINGS_SCOPE = "IdentityModelSettings.Scope";
        internal const string IDENTITY_MODEL_SETTINGS_REDIRECT_URL = "IdentityModelSettings.RedirectUrl";
        #endregion

        #endregion

        #region Public Static Fields & Constants

        /// <summary>
        /// Get-only with an initializer, so nothing can reassign the value, not even code inside
        /// this class.
        /// </summary>
        public static int ConversionCompletionDelay { get; } = 5000;          
        
        /// <summary>
        /// if this is set then you can connect to the service yourself... after that you need to run one of the service methods
        ///     to initialize the sso/ddb info and the connection is made by looked up info in the master service
        /// </summary>
        public static bool IsServiceInstanceSet => !string.IsNullOrEmpty(bmoServiceEndpointUrl);

        /// <summary>
        /// Holds the base URL override, set through the BmoServiceEndpointUrl setter. While it is
        /// blank, that getter reads the config key instead.
        /// </summary>
        private static string bmoServiceEndpointUrl = string.Empty;

        /// <summary>
        /// Resolves the deployment environment from marker files. The TEST marker is checked first,
        /// so it wins when both markers are present.
        /// </summary>
        public static BMOEnvironment GetEnvironment()
        {
            // Only TEST or STAGE set the cached flag. Once either marker has been seen, the result
            // is fixed for the life of the process, even if the file is later deleted.
            if (BMOEnvironmentSet)
            {
                return Environment;
            }
            // The file's existence alone decides the environment; its contents are never read.
            if (File.Exists(@"C:\BMStudio.TEST"))
            {
                Environment = BMOEnvironment.TEST;
                BMOEnvironmentSet = true;
            }
            else if (File.Exists(@"C:\BMStudio.STAGE"))
            {
                Environment = BMOEnvironment.STAGE;
                BMOEnvironmentSet = true;
            }
            // With no marker, the flag stays false and PRODUCTION is returned. Every later call
            // therefore checks the disk again, and a marker created afterwards is picked up. Each
            // environment-aware getter calls this up to twice per read.
            return Environment;
        }
        private static bool BMOEnvironmentSet = false;
        /// <summary>
        /// Defaults to PRODUCTION, and only GetEnvironment assigns it.
        /// </summary>
        private static BMOEnvironment Environment = BMOEnvironment.PRODUCTION;

        /// <summary>
        /// How often to try and sync active userSettings activities
        /// </summary>
        public static int FileSyncServiceFrequency
        {
            get
            {
                // A missing key falls back to the string "30", giving 30. A key that is present
                // but empty or non-numeric makes Convert.ToInt32 throw FormatException rather than
                // use the default.
                return Convert.ToInt32(ConfigurationManager.AppSettings[FILE_SYNC_SERVICE_FREQUENCY_KEY] ?? initialFileSyncServiceFrequency);
            }
        }
        private const string initialFileSyncServiceFrequency = "30";

        public static int ServiceHealthCheckFrequencyValue
        {
            get
            {
                return Convert.ToInt32(ConfigurationManager.AppSettings[BMO_HEALTH_CHECK_FREQUENCY_VALUE_KEY] ?? initialServiceHealthCheckFrequency);
            }
        }
        private const string initialServiceHealthCheckFrequency = "30";

        /// <summary>
        /// The number of files to process for each loop of the FileSyncManager.
        /// </summary>
        public static int FileSyncSeriviceMaxFilesToProcess
        {
            get
            {
                // A missing key yields 5 through the "5" default. The same conversion rule as
                // FileSyncServiceFrequency applies, so a present but non-numeric value throws.
                return Convert.ToInt32(ConfigurationManager.AppSettings[FILE_SYNC_SERVICE_MAX_FILE_TO_PROCESS] ?? intialFileSyncServiceMaxFilesToProcess);
            }
        }
        private const string intialFileSyncServiceMaxFilesToProcess = "5";

        public static int FileSyncUploadDownloadTimeoutSeconds
        {
            get
            {
                // Defaults to 900 when the key is absent. It is parsed the same way as the other
                // numeric settings.
                return Convert.ToInt32(ConfigurationManager.AppSettings[FILE_SYNC_UPLOAD_DOWNLOAD_TIMEOUT_SECONDS] ?? initialFileSyncUploadDownloadTimeoutSeconds);
            }
        }
        private const string initialFileSyncUploadDownloadTimeoutSeconds = "900";

        /// <summary>
        /// Has two sources, and a non-blank runtime override wins over the config key. After the
        /// setter stores a non-blank value, that value is returned and the config entry is ignored.
        /// Setting it back to empty or whitespace restores the config value.
        /// </summary>
        public static string BmoServiceEndpointUrl
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(bmoServiceEndpointUrl))
                {
                    return bmoServiceEndpointUrl;
                }
                // When neither the override nor the key is present, the result is an empty string.
                // InstanceEndpointUrlFactory can then produce a URL only when the endpoint setting
                // parses as absolute on its own.
                return ConfigurationManager.AppSettings[BMO_SERVICE_URL_KEY] ?? initialBmoServiceURL;
            }
            set { bmoServiceEndpointUrl = value; }
        }
        private const string initialBmoServiceURL = "";

        /// <summary>
        /// Resolves in order: the TEST or STAGE key when that environment is active and the entry
        /// is non-blank, then the unsuffixed key, then an empty string.
        /// </summary>
        public static string BmoMasterServiceHealthUrl
        {
            get
            {
                if (GetEnvironment() == BMOEnvironment.TEST && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[BMO_MASTER_SERVICE_HEALTH_URL_TEST_KEY]))
                {
                    return ConfigurationManager.AppSettings[BMO_MASTER_SERVICE_HEALTH_URL_TEST_KEY];
                }
                else if (GetEnvironment() == BMOEnvironment.STAGE && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[BMO_MASTER_SERVICE_HEALTH_URL_STAGE_KEY]))
                {
                    return ConfigurationManager.AppSettings[BMO_MASTER_SERVICE_HEALTH_URL_STAGE_KEY];
                }
                else
                {
                    // Reached on PRODUCTION, and also on TEST or STAGE machines whose suffixed
                    // entry is missing or blank.
                    return ConfigurationManager.AppSettings[BMO_MASTER_SERVICE_HEALTH_URL_KEY] ?? initialBmoMasterServiceHealthUrl;
                }
            }
        }
        private const string initialBmoMasterServiceHealthUrl = "";

        /// <summary>
        /// Uses the same resolution order as BmoMasterServiceHealthUrl, with the SSO id-to-site
        /// keys.
        /// </summary>
        public static string BmoSsoIdToSiteUrl
        {
            get
            {
                if (GetEnvironment() == BMOEnvironment.TEST && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[BMO_SSO_ID_TO_SITE_TEST_KEY]))
                {
                    return ConfigurationManager.AppSettings[BMO_SSO_ID_TO_SITE_TEST_KEY];
                }
                else if (GetEnvironment() == BMOEnvironment.STAGE && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[BMO_SSO_ID_TO_SITE_STAGE_KEY]))
                {
                    return ConfigurationManager.AppSettings[BMO_SSO_ID_TO_SITE_STAGE_KEY];
                }
                else
                {
                    return ConfigurationManager.AppSettings[BMO_SSO_ID_TO_SITE_KEY] ?? initialBmoSsoIdToSiteUrl;
                }
            }
        }
        private const string initialBmoSsoIdToSiteUrl = "";

        /// <summary>
        /// Uses the same resolution order, with the SSO site-to-endpoint keys.
        /// </summary>
        public static string BmoSsoSiteToEndpointUrl
        {
            get
            {
                if (GetEnvironment() == BMOEnvironment.TEST && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[BMO_SSO_SITE_TO_ENDPOINT_TEST_KEY]))
                {
                    return ConfigurationManager.AppSettings[BMO_SSO_SITE_TO_ENDPOINT_TEST_KEY];
                }
                else if (GetEnvironment() == BMOEnvironment.STAGE && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[BMO_SSO_SITE_TO_ENDPOINT_STAGE_KEY]))
                {
                    return ConfigurationManager.AppSettings[BMO_SSO_SITE_TO_ENDPOINT_STAGE_KEY];
                }
                else
                {
                    return ConfigurationManager.AppSettings[BMO_SSO_SITE_TO_ENDPOINT_KEY] ?? initialBmoSsoSiteToEndpointUrl;
                }
            }
        }
        private const string initialBmoSsoSiteToEndpointUrl = "";

        /// <summary>
        /// Has no environment variants and returns an empty string when the key is missing.
        /// </summary>
        public static string BmoSoftwareUpdateUrl => ConfigurationManager.AppSettings[BMO_SOFTWARE_UPDATE_SERVICE] ?? intitialBmoSoftwareUpdateUrl;
        private const string intitialBmoSoftwareUpdateUrl = "";

        public static string BmoSymbolUpdateUrl => ConfigurationManager.AppSettings[BMO_SYMBOL_UPDATE_URL_KEY] ?? intitialBmoSymbolUpdateUrl;
        private const string intitialBmoSymbolUpdateUrl = "";

        /// <summary>
        /// The local file path of root folder for the userSettings.
        /// </summary>
        public static string BmoRootOnlineDirectory
        {
            get
            {
                // Resolves the root through BmoRootPath and appends the subfolder named by
                // OnlineActivityFilesDirectory.
                var dir = Path.Combine(BmoRootPath, OnlineActivityFilesDirectory);
                // Create dir
                if (!Directory.Exists(dir))
                {
                    // Reading this property has a side effect: the getter creates the directory if
                    // it is absent, so callers can write into the returned path without checking.
                    // CreateDirectory also creates any missing parent folders, and a failure such
                    // as missing permission surfaces as an exception from the getter.
                    Directory.CreateDirectory(dir);
                }
                // Return dir path
                return dir;
            }
        }

        /// <summary>
        /// The raw config value is passed through ServiceHelpers.ConvertBmoRootPath before use, and
        /// it is re-read on every access.
        /// </summary>
        internal static string BmoRootPath => ServiceHelpers.ConvertBmoRootPath(ConfigurationManager.AppSettings[BMO_ROOT_ONLINE_DIRECTORY_KEY]);

        /// <summary>
        /// Gets a value indicating whether a user is online.
        /// </summary>
        /// <value>
        /// <c>true</c> if [logged in userSettings is online]; otherwise, <c>false</c>.
        /// </value>
        public static bool IsLoggedInUserOnline => userSSOAuthInfo != null && BmoUserId.HasValue;

        /// <summary>
        /// Gets the evnelia root service value.
        /// </summary>
        /// <value>
        /// The evnelia root service value.
        /// </value>
        public static string BmoRootFolderServiceValue => ConfigurationManager.AppSettings[BMO_ROOT_FOLDER_SERVICE_VALUE_KEY];

        /// <summary>
        /// Unlike the URL getters above, the identity model settings have no empty-string default,
        /// so a missing unsuffixed key returns null.
        /// </summary>
        public static string IdentityModelUrl
        {
            get
            {
                if (GetEnvironment() == BMOEnvironment.TEST && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[IDENTITY_MODEL_URL_TEST_KEY]))
                {
                    return ConfigurationManager.AppSettings[IDENTITY_MODEL_URL_TEST_KEY];
                }
                else if (GetEnvironment() == BMOEnvironment.STAGE && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[IDENTITY_MODEL_URL_STAGE_KEY]))
                {
                    return ConfigurationManager.AppSettings[IDENTITY_MODEL_URL_STAGE_KEY];
                }
                else
                {
                    // Returns null when the key chosen by this path is absent.
                    return ConfigurationManager.AppSettings[IDENTITY_MODEL_URL_KEY];
                }
            }
        }

        public static string IdentityModelClientID
        {
            get
            {
                if (GetEnvironment() == BMOEnvironment.TEST && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_ID_TEST_KEY]))
                {
                    return ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_ID_TEST_KEY];
                }
                else if (GetEnvironment() == BMOEnvironment.STAGE && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_ID_STAGE_KEY]))
                {
                    return ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_ID_STAGE_KEY];
                }
                else
                {
                    return ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_ID_KEY];
                }
            }
        }
        /// <summary>
        /// Uses the same environment resolution as IdentityModelClientID. The value comes straight
        /// from config on each read, and this class keeps no copy.
        /// </summary>
        public static string IdentityModelClientSecret
        {
            get
            {
                if (GetEnvironment() == BMOEnvironment.TEST && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_SECRET_TEST_KEY]))
                {
                    return ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_SECRET_TEST_KEY];
                }
                else if (GetEnvironment() == BMOEnvironment.STAGE && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_SECRET_STAGE_KEY]))
                {
                    return ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_SECRET_STAGE_KEY];
                }
                else
                {
                    return ConfigurationManager.AppSettings[IDENTITY_MODEL_CLIENT_SECRET_KEY];
                }
            }
        }

        /// <summary>
        /// Neither of these has environment variants; both return null when the key is missing.
        /// </summary>
        public static string IdentityModelSettingsScope => ConfigurationManager.AppSettings[IDENTITY_MODEL_SETTINGS_SCOPE];

        public static string IdentityModelSettingsRedirectUrl => ConfigurationManager.AppSettings[IDENTITY_MODEL_SETTINGS_REDIRECT_URL];

        /// <summary>
        /// Gets the conversion status check delay.
        /// </summary>
        /// <value>
        /// The conversion status check delay.
        /// </value>
        public static int ConversionStatusCheckDelay => conversionStatusCheckDelay;

        private static string ssoGuid = string.Empty;
        /// <summary>
        /// Gets the SSO unique identifier.
        /// </summary>
        /// <value>
        /// The SSO unique identifier.
        /// </value>
        public static string SsoGuid => UserSSOAuthInformation == null ? string.Empty : UserSSOAuthInformation.SsoGuid;
        /// <summary>
        /// Backing field shared by UserSSOAuthInformation, IsUserLoggedIn and IsLoggedInUserOnline.
        /// SsoGuid also reads through it and yields an empty string while it is null. The setter is
        /// internal, so only this assembly can set or clear the auth info.
        /// </summary>
        private static UserSSOAuthInfo userSSOAuthInfo;
        public static UserSSOAuthInfo UserSSOAuthInformation
        {
            get { return userSSOAuthInfo; }
            internal set { userSSOAuthInfo = value; }
        }

        /// <summary>
        /// Forms the second half of the online test. IsLoggedInUserOnline needs this to have a
        /// value as well as the auth info. Clearing it alone therefore makes FileSyncCoordinator
        /// skip initialization and refuse new uploads with a 401 error.
        /// </summary>
        public static long? BmoUserId { get; set; }

        /// <summary>
        /// Looser than IsLoggedInUserOnline: it is true as soon as auth info is set, even before
        /// BmoUserId has a value.
        /// </summary>
        public static bool IsUserLoggedIn => userSSOAuthInfo != null;

        public const string EvneliaOnlineFileExtension = "bpf";
        public const string OnlineActivityFilesDirectory = "Files";
        public const string ActivityDownloadResponseCompletedStatus = "Completed";
        public const string ActivityDownloadResponseFailedStatus = "Failed";
        public const string OnlineActivityNameMapDirectory = "ActivityMap";
        public const string OnlineActivityNameMapExtention = "ActivityMap";
        /// <summary>
        /// Mutable public static that starts true. FileSyncCoordinator's in-process scan sets it to
        /// false after registering upload managers for the in-process files.
        /// </summary>
        public static bool ReInitializeInProcess = true;

        /// <summary>
        /// Gets the InProcess directory.
        /// </summary>
        /// <value>
        /// The in process directory.
        /// </value>
        internal const string InProcessDirectory = "InProcess";

        internal const string UploadExtension = "uploading";
        internal const string ConvertingExtension = "converting";
        internal const string DownloadingExtension = "download";
        public const string OdicIdentityModelUserInfoUnauthorizedResponse = "Unauthorized";

        /// <summary>
        /// Builds an absolute URL for one endpoint kind. A setting that is already absolute is
        /// returned in Uri's string form. A relative setting is appended to BmoServiceEndpointUrl
        /// by plain string concatenation, which adds no separator. For example, a base ending in
        /// "/api/" with the setting "activities" gives ".../api/activities", while a base without
        /// the trailing slash gives ".../apiactivities".
        /// </summary>
        public static string InstanceEndpointUrlFactory(InstanceEndpointUrlType instanceUrlType)
        {
            var endPointSetting = GetEndpointSettingString(instanceUrlType);
            if (Uri.TryCreate(endPointSetting, UriKind.Absolute, out Uri url))
            {
                return url.ToString();
            }
            // For an unmapped kind the setting is null, and the concatenation yields the bare base
            // URL. The result is then the service root, not an empty string, whenever the base is
            // absolute.
            if (!Uri.TryCreate(BmoServiceEndpointUrl + endPointSetting, UriKind.Absolute, out url))
            {
                // An empty string means neither form parsed as absolute, for example when both the
                // base and the setting are empty.
                return string.Empty;
            }
            return url.ToString();
        }

        /// <summary>
        /// Maps each endpoint kind to its private, config-backed property. A kind not listed here
        /// falls to the default case and returns null.
        /// </summary>
        private static string GetEndpointSettingString(InstanceEndpointUrlType instanceUrlType)
        {
            switch (instanceUrlType)
            {
                case InstanceEndpointUrlType.BmoActivityListUrl:
                    return BmoActivityListUrl;
                case InstanceEndpointUrlType.BmoDownloadActivityUrl:                
                    return BmoDownloadActivityUrl;
                case InstanceEndpointUrlType.BmoDownloadConversionStatusUrl:
                    return BmoDownloadConversionStatusUrl;
                case InstanceEndpointUrlType.BmoFolderListUrl:
                    return BmoFolderListUrl;
                case InstanceEndpointUrlType.BmoServiceInstanceHealthUrl:
                    return BmoServiceInstanceHealthUrl;
                case InstanceEndpointUrlType.BmoUploadConversionStatusUrl:
                    return BmoUploadConversionStatusUrl;
                case InstanceEndpointUrlType.BmoUserInfoUrl:
                    return BmoUserInfoUrl;
                default:
                    return null;
            }
        }

        #region Endpoints

        /// <summary>
        /// The end point used to access the Evnelia web service that allows us to list a users Activities.
        /// </summary>
        private static string BmoActivityListUrl => ConfigurationManager.AppSettings[BMO_ACTIVITY_LIST_ENDPOINT_KEY] ?? initialBmoActivityListEndpoint;
        /// <summary>
        /// The endpoint settings below default to empty strings. An empty relative setting makes
        /// InstanceEndpointUrlFactory return the base URL alone.
        /// </summary>
        private const string initialBmoActivityListEndpoint = "";

        /// <summary>
        /// The end point used to access the Evnelia web service that allows us to get information a users Account Service Access.
        /// </summary>
        private static string BmoUserInfoUrl => ConfigurationManager.AppSettings[BMO_USER_INFO_ENDPOINT_KEY] ?? initialBmoUserInfoEndpoint;
        private const string initialBmoUserInfoEndpoint = "";


        /// <summary>
        /// The end point used to access the Evnelia web service that allows us to list available folders for a users account.
        /// </summary>
        private static string BmoFolderListUrl => ConfigurationManager.AppSettings[BMO_FOLDER_LIST_ENDPOINT_KEY] ?? initialBmoFolderListEndpoint;
        private const string initialBmoFolderListEndpoint = "";

        /// <summary>
        /// The end point used to access the Evnelia web service that allows us to download an Activity for a users account.
        /// </summary>
        private static string BmoDownloadActivityUrl => ConfigurationManager.AppSettings[BMO_DOWNLOAD_ACTIVITY_ENDPOINT_KEY] ?? initialBmoDownloadActivityEndpoint;
        private const string initialBmoDownloadActivityEndpoint = "";

        /// <summary>
        /// The end point used to access the Evnelia web service that allows us to check the file conversion status for a users Activities being downloaded.
        /// </summary>
        private static string BmoDownloadConversionStatusUrl => ConfigurationManager.AppSettings[BMO_DOWNLOAD_CONVERSION_STATUS_ENDPOINT_KEY] ?? initialBmoDownloadConversionStatusEndpoint;
        private const string initialBmoDownloadConversionStatusEndpoint = "";

        /// <summary>
        /// The end point used to access the Evnelia web service that allows us to check the file conversion status for a users Activities being uploaded.
        /// </summary>
        private static string BmoUploadConversionStatusUrl => ConfigurationManager.AppSettings[BMO_UPLOAD_CONVERSION_STATUS_ENDPOINT_KEY] ?? initialBmoUploadConversionStatusEndpoint;
        private const string initialBmoUploadConversionStatusEndpoint = "";

        /// <summary>
        /// The end point used to access the Evnelia web service that allows us to check the service instance health.
        /// </summary>
        private static string BmoServiceInstanceHealthUrl => ConfigurationManager.AppSettings[BMO_SERVICE_HEALTH_ENDPOINT_KEY] ?? intitialBmoServiceHealthEndpoint;
        /// <summary>
        /// A missing key gives an empty string, which InstanceEndpointUrlFactory turns into the
        /// bare service base URL.
        /// </summary>
        private const string intitialBmoServiceHealthEndpoint = "";

        #endregion

        #endregion
    }
}
