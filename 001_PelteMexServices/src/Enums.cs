namespace PelteMex.Services
{
    public enum BMOEnvironment
        {
        PRODUCTION,
        STAGE,
        TEST,
        }
    public enum LoginRequiredResult { Cancelled, Success, Error, Offline};
    public enum ServicesStatus { Available, Unavailable, Initializing };
    public enum UploadFileProcessStatus { New,Converting,Uploading,Complete };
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
    public enum ActivityState : int { Online = 0, Local = 1, Downloaded = 2, Downloading = 3, DownloadPending = 4, Uploading = 5, UploadPending = 6 };
}
