/*
 * Drives one local activity file through upload and server-side conversion, raising events at each
 * stage. UploadActivity sends the file through ActivityService, then UploadCompleted marks it
 * Converting and polls the conversion status until the server reports completion with an activity
 * ID. When a new ID arrives, the local file is renamed to that ID and a map file records its
 * activity name. UploadConversionComplete settles the outcome: success or a terminal error, an
 * HTTP 404 or an error once ErrorCount exceeds 10, removes this manager from FileSyncCoordinator,
 * while other errors only mark it Failed with a timestamp.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using PelteMex.AppManager;

namespace PelteMex.Services
    {
    public class UploadManager
        {
        public event AsyncCompletedEventHandler TransferCompleted;
        public event EventHandler<ActivityUploadTransferProgressChangedEventArgs> TransferProgressChanged;
        public event EventHandler<ConversionProcessCompletedEventArgs> ResyncOnConversionFailedEvent;
        public event EventHandler<ConversionProcessCompletedEventArgs> ConversionCompleted;
        public event EventHandler<ConversionProcessStatusCheckedEventArgs> ConversionStatusChecked;
        internal event AsyncCompletedEventHandler FileSyncCoordinatorTransferCompleted;

        /// <summary>
        /// Captured at construction and passed to the upload; renames later in this class do not
        /// refresh it.
        /// </summary>
        private FileInfo fileInfo;

        /// <summary>
        /// Server-side file identifier, given to the constructor and replaced by
        /// CheckConversionStatus.
        /// </summary>
        private string fileID = string.Empty;

        /// <summary>
        /// Set by CheckConversionStatus and cleared by UploadActivity; UploadCompleted starts
        /// polling only while it is false.
        /// </summary>
        private bool checkingConversionStatus = false;
        private UploadFileTracking uploadFileTracking;
        /// <summary>
        /// Counts non-terminal conversion errors and is never reset here; once it is above 10, the
        /// next error is treated as terminal.
        /// </summary>
        private int ErrorCount = 0;
        private AppMngr _appMngr;
        public bool NeedsRestart { get; private set; }

        /// <summary>
        /// Only records state, with Status starting as New; no file or network access happens until
        /// UploadActivity or CheckConversionStatus.
        /// </summary>
        public UploadManager(AppMngr appMngr, string fileName, string filePath, long? activityID, long? folderID, string fileID, bool needsRestart)
            {
            Failed = false;
            FileName = fileName;
            FilePath = filePath;
            ActivityID = activityID;
            FolderID = folderID;
            this.fileID = fileID;
            Status = UploadFileProcessStatus.New;
            fileInfo = new FileInfo(Path.Combine(FilePath, FileName));
            uploadFileTracking = new UploadFileTracking(fileInfo.Name, FilePath);
            NeedsRestart = needsRestart;
            _appMngr = appMngr;
            }

        /// <summary>
        /// This is the name that it will be uploaded as in the service
        /// </summary>
        public string ActivityName => ServiceHelpers.GetActivityNameFromMapFile(Path.GetFileNameWithoutExtension(FullName));
        /// <summary>
        /// Checked once per polling round, so a cancel takes effect between status requests.
        /// </summary>
        public CancellationToken ProcessCancellationToken { get; set; }
        public string FileName { get; private set; }
        public string FilePath { get; private set; }
        public long? ActivityID { get; private set; }
        public long? FolderID { get; private set; }
        public string FullName { get { return Path.Combine(FilePath, FileName); } }
        public UploadFileProcessStatus Status { get; internal set; }
        public bool UserTriggered { get; set; }
        public bool Failed { get; private set; }
        internal string FileID { get { return fileID; } }
        internal DateTime? LastFailedDate { get; set; }

        /// <summary>
        /// Polls until the server reports Complete with an ActivityID, raising
        /// ConversionStatusChecked each round and waiting
        /// ServiceSettings.ConversionStatusCheckDelay between requests. Every exit path calls
        /// UploadConversionComplete; cancellation and errors return an empty response instead of
        /// throwing.
        /// </summary>
        internal async Task<ActivityUploadConversionResponse> CheckConversionStatus(string fileID)
            {
            try
                {
                Failed = false;
                NeedsRestart = false;
                checkingConversionStatus = true;
                this.fileID = fileID;
                var requestConversionStatus = new RequestUploadConversionStatus(_appMngr);

                var status = await requestConversionStatus.GetStatusAsync(fileID);

                // Keeps polling while incomplete, and also while complete but still lacking an
                // ActivityID, so the response that ends the loop always carries an ID.
                while (!status.Complete || (status.Complete && !status.ActivityID.HasValue))
                    {
                    // Adopts the server's ID the first time one appears for a file that had none,
                    // renaming the local file to it.
                    if (!ActivityID.HasValue)
                        {
                        if (status.ActivityID.HasValue)
                            HandleReceivedActivityID(status.ActivityID.Value);
                        }

                    // A server-reported error becomes an exception so the catch below reports it
                    // through UploadConversionComplete.
                    if (status.Error)
                        {
                        throw new Exception(status.Message);
                        }
                    ConversionStatusChecked?.Invoke(this, new ConversionProcessStatusCheckedEventArgs(){UploadNewActivityID = ActivityID, UploadFileName = FileName, UploadFilePath = FilePath, Complete = false, Status = status.Message, Percent = status.Percent});
                    // A cancel reports Cancelled, which UploadConversionComplete counts neither as
                    // an error nor as completion, so the manager stays registered.
                    if (ProcessCancellationToken.IsCancellationRequested)
                        {
                        UploadConversionComplete(this, new ConversionProcessCompletedEventArgs() {UploadNewActivityID = ActivityID, UploadFileName = FileName, UploadFilePath = FilePath, Cancelled = true});
                        return new ActivityUploadConversionResponse();
                        }

                    await Task.Delay(ServiceSettings.ConversionStatusCheckDelay);

                    status = await requestConversionStatus.GetStatusAsync(fileID);

                    }

                ConversionStatusChecked?.Invoke(this, new ConversionProcessStatusCheckedEventArgs(){UploadNewActivityID = ActivityID, UploadFileName = FileName, UploadFilePath = FilePath, Complete = true, Status = status.Message, Percent = status.Percent});
                Status = UploadFileProcessStatus.Complete;
                // Passes the server's ActivityID, which UploadConversionComplete compares with
                // ActivityID to decide whether a rename is still needed.
                UploadConversionComplete(this, new ConversionProcessCompletedEventArgs(){UploadFileName = FileName, UploadFilePath = FilePath, UploadNewActivityID = status.ActivityID});
                return status;

                }
            catch (Exception conversionEx)
                {
                // An HttpException's status code travels in ErrorCode, which lets a 404 end
                // retries; other exceptions leave it null.
                UploadConversionComplete(this, new ConversionProcessCompletedEventArgs(){UploadNewActivityID = ActivityID, UploadFileName = FileName, UploadFilePath = FilePath, Error = true, ErrorMessage = conversionEx.Message, ErrorCode = (conversionEx is HttpException httpEx) ? (HttpStatusCode?)httpEx.GetHttpCode() : null});
                return new ActivityUploadConversionResponse();
                }
            }

        /// <summary>
        /// Uploads the activity.
        /// </summary>
        /// <param name="actvityName">Name of the actvity.</param>
        internal async Task UploadActivity(string actvityName)
            {
            // Any failure, including while building the request, is routed to UploadCompleted with
            // the exception instead of propagating.
            try
                {
                Failed = false;
                NeedsRestart = false;
                checkingConversionStatus = false;
                // FileID is the file name without its extension, and the server-side name always
                // gets the .bpf extension.
                ActivityUpload activityUpload = new ActivityUpload()
                    {
                        ActivityID = ActivityID,
                        FolderID = FolderID,
                        FileID = Path.GetFileNameWithoutExtension((Path.Combine(FilePath, FileName))),
                        ClientID = ServiceSettings.UserSSOAuthInformation.SsoGuid,
                        ActivityName = $"{ActivityName}.bpf"
                        };

                var activity = new ActivityService(_appMngr);
                Status = UploadFileProcessStatus.Uploading;
                uploadFileTracking.UploadStarted();
                // UploadProcess forwards each progress callback as TransferProgressChanged.
                var uploadResponse = await activity.ActivityUpload(activityUpload, fileInfo, UploadProcess);
                // Awaiting this also waits out the whole conversion poll, so UploadActivity
                // returns only after conversion ends.
                await UploadCompleted(uploadResponse.FileID, this, new AsyncCompletedEventArgs(null, false, null));
                }
            catch(Exception ex)
                {
                await UploadCompleted(string.Empty, this, new AsyncCompletedEventArgs(ex, false, null));
                }
            }

        private void UploadProcess(object sender, ActivityUploadTransferProgressChangedEventArgs e)
            {
            TransferProgressChanged?.Invoke(this, e);
            }

        /// <summary>
        /// The coordinator's internal handler fires first; on success, tracking and Status are
        /// updated before TransferCompleted and polling starts after it, while on failure the
        /// manager is marked Failed with a timestamp after both events.
        /// </summary>
        private async Task UploadCompleted(string fileID, object sender, AsyncCompletedEventArgs e)
            {
            FileSyncCoordinatorTransferCompleted?.Invoke(this, e);
            if (e.Error == null)
                {
                Status = UploadFileProcessStatus.Converting;
                uploadFileTracking.UploadComplete(fileID);
                }
            TransferCompleted?.Invoke(sender, e);
            if (e.Error == null && !checkingConversionStatus)
                {
                await CheckConversionStatus(fileID);
                }
            if (e.Error != null)
                {
                Failed = true;
                LastFailedDate = DateTime.Now;
                }
            }

        private void UploadConversionComplete(object sender, ConversionProcessCompletedEventArgs e)
            {
            if(!e.Error)
                {
                // A successful ID that differs from ActivityID gets a map file and a rename to
                // {id}.bpf; this covers a first status that was already complete, where the loop
                // never ran HandleReceivedActivityID.
                if(e.UploadNewActivityID != ActivityID)
                    {
                    ServiceHelpers.CreateActivityMapFile(e.UploadNewActivityID.Value, ActivityName);
                    File.Move(Path.Combine(FilePath, FileName), Path.Combine(FilePath, $"{e.UploadNewActivityID}.bpf"));
                    }
                }
            // Terminal errors: a 404 from the server, or any error once ErrorCount is above 10.
            if ((e.Error && e.ErrorCode != null && e.ErrorCode == HttpStatusCode.NotFound)
                || (e.Error && ErrorCount > 10))
                {
                // We need to stop uploading and tell the sync so it can redownload this particular activity from the server
                Status = UploadFileProcessStatus.Complete;
                ResyncOnConversionFailedEvent?.Invoke(sender, e);
                uploadFileTracking.UploadConversionFailure(fileID);
                FileSyncCoordinator.RemoveUploadManager(this);
                return;
                }
            // Non-terminal error: counted and marked failed with a timestamp, while the manager
            // stays registered.
            if (e.Error)
            {
                //Things went wrong, lets try again in a minute or so
                ErrorCount++;
                Failed = true;
                LastFailedDate = DateTime.Now;
            }
            else if (!e.Cancelled)
            {
                // Only an uncancelled success marks completion, records it in tracking and
                // unregisters the manager; a cancel changes nothing here.
                Status = UploadFileProcessStatus.Complete;
                ConversionCompleted?.Invoke(sender, e);
                uploadFileTracking.UploadConversionComplete(fileID);
                FileSyncCoordinator.RemoveUploadManager(this);
            }
            }

        /// <summary>
        /// Renames the tracking entry and local file to the new ID with the file's current
        /// extension; e.g. draft.bpf and ID 42 become 42.bpf. A failed tracking rename is ignored;
        /// if the file move or map write throws, the tracking entry is renamed back and ActivityID
        /// and FileName keep their old values.
        /// </summary>
        private void HandleReceivedActivityID(long newActivityId)
            {
            var newFileName = Path.ChangeExtension(newActivityId.ToString(), Path.GetExtension(FileName));
            try
                {
                uploadFileTracking.RenameConversionTrackingFile(fileID, newFileName);
                }
            catch(Exception){}

            try
                {
                File.Move(Path.Combine(FilePath, FileName), Path.Combine(FilePath, newFileName));
                ServiceHelpers.CreateActivityMapFile(newActivityId, ActivityName);
                ActivityID = newActivityId;
                FileName = newFileName;
                }
            catch (Exception)
                {
                uploadFileTracking.RenameConversionTrackingFile(fileID, FileName);
                }

            }

        }
    }
