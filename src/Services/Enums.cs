/*
 * Enumerations shared by the service code: which service environment to target, login and service
 * status, upload progress, endpoint URL kinds, sync direction and an activity's local/online
 * state. Several enums give one value more than one name, so those names compare equal.
 */
namespace PelteMex.Services
{
    public enum BMOEnvironment
        {
        PRODUCTION,
        STAGE,
        TEST,
        }
    /// <summary>
    /// The aliases share values, e.g. NotRequired and SwitchToOnline both equal Success (1), so a
    /// switch cannot use both as separate case labels.
    /// </summary>
    public enum LoginRequiredResult { Cancelled, Success, Error, Offline, Cancel = Cancelled, NotRequired = Success, SwitchToOnline = Success, DynamicServiceOffline = Offline, SwitchToLocal = Offline };
    public enum ServicesStatus { Available, Unavailable, Initializing, Online = Available, Offline = Unavailable };
    public enum UploadFileProcessStatus { New,Converting,Uploading,Complete, None = New, Pending = New, Transferring = Uploading };
    public enum InstanceEndpointUrlType
    {
        BmoActivityListUrl = 0,
        BmoUserInfoUrl = 1,
        BmoFolderListUrl = 2,
        BmoDownloadActivityUrl = 3,
        BmoDownloadConversionStatusUrl = 4,
        BmoUploadConversionStatusUrl = 5,
        BmoServiceInstanceHealthUrl = 6
    }
    public enum FileSyncType { Upload = 0, Download = 1 };
    /// <summary>
    /// Modified, Changed and OnlineNewer all equal DownloadPending (4), and Offline equals Local
    /// (1).
    /// </summary>
    public enum ActivityState : int { Online = 0, Local = 1, Downloaded = 2, Downloading = 3, DownloadPending = 4, Uploading = 5, UploadPending = 6, UploadStaged = 7,
        LocalOnly = Local, Offline = Local, Ok = Downloaded, OnlineCurrent = Downloaded, Modified = DownloadPending, Changed = DownloadPending, OnlineNewer = DownloadPending, LocallyUpdated = UploadPending, UploadInProgress = Uploading };
}
