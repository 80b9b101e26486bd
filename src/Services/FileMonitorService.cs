/*
 * Runs a background polling loop that syncs files between the local online directory and the
 * server while the service is started, the user is online and services are reachable. Each pass
 * initializes FileSyncCoordinator once, asks CheckLocalFiles for activities to upload and
 * download, starts uploads, downloads and restarts of failed uploads up to a per-pass cap, awaits
 * them all, then sleeps. The loop begins when the singleton is built. Start and Stop only toggle
 * whether a pass does work and supply the cancellation token for downloads. AddAppMngr supplies
 * the shared static AppMngr used for coordinator setup and user notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PelteMex.AppManager;
using System.Web;
using System.Net;
using PelteMex.Services.Extensions;

namespace PelteMex.Services
{
    public class FileMonitorService
    {
        /// <summary>
        /// Built by the static initializer, which runs the constructor and so starts the polling
        /// loop before any caller can call Start or AddAppMngr.
        /// </summary>
        private static FileMonitorService instance = new FileMonitorService();
        /// <summary>
        /// False until Start. While false, the loop still runs the health check on each pass but
        /// starts no sync work.
        /// </summary>
        private bool runThread;
        /// <summary>
        /// Created anew by each Start. Its token is passed to download requests and download
        /// conversion checks, so Stop cancels those but not uploads or upload conversion checks.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;
        /// <summary>
        /// May be null until AddAppMngr is called; coordinator setup and notifications skip it when
        /// null.
        /// </summary>
        private static AppMngr AppManager;
        /// <summary>
        /// Raised as sync work for an activity begins. Upload events fire only when the activity
        /// has an ID.
        /// </summary>
        public delegate void FileSyncStarted(long ActivityId, FileSyncType syncType);
        public static event FileSyncStarted FileSyncStartedEvent;

        private FileMonitorService()
        {
            Init();
        }

        public static FileMonitorService Instance
        {
            get { return instance; }
        }

        public void AddAppMngr(AppMngr appMngr)
        {
            FileMonitorService.AppManager = appMngr;
        }

        public void Start()
        {
            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;
            runThread = true;
        }

        public void Stop()
        {
            cancellationTokenSource.Cancel();
            runThread = false;
        }

        private void Init()
        {
            // RunService runs synchronously up to its first await, so the loop is already under
            // way when the constructor returns. The task is handed to DoNotWait instead of being
            // awaited.
            RunService().DoNotWait();
        }

        private async Task RunService()
        {
            // An exception that escapes the loop body lands in the empty outer catch and ends
            // RunService, so polling does not resume after that.
            try
            {
                while (true)
                {
                    // Frequency is in seconds, so 30 gives 30000 ms. It is read anew on each pass,
                    // so a changed setting takes effect on the next pass.
                    int loopDelay = (ServiceSettings.FileSyncServiceFrequency) * 1000;
                    int waitTime = loopDelay;
                    // The health check runs on every pass, even while stopped, so
                    // ServicesAreAvailable below reflects a fresh check.
                    await BmoServiceHealthCheck.Instance.ManualServiceCheck();
                    if (runThread && ServiceSettings.IsLoggedInUserOnline && BmoServiceHealthCheck.Instance.ServicesAreAvailable() != ServicesStatus.Unavailable)
                    {
                        bool errorOccurred = false;
                        try
                        {
                            // The coordinator is initialized once, with the AppMngr attached first
                            // when available. On later passes only in-process files are re-read,
                            // and only when ReInitializeInProcess is set.
                            if (FileSyncCoordinator.Initialized == false)
                            {
                                if (FileMonitorService.AppManager != null)
                                    FileSyncCoordinator.AddAppMngr(FileMonitorService.AppManager);
                                await FileSyncCoordinator.Initialize();
                            }
                            else if (ServiceSettings.ReInitializeInProcess)
                                await FileSyncCoordinator.ReInitInProcessFiles();

                        }
                        catch
                        {
                            errorOccurred = true;
                        }

                        // A failed initialization skips the pass and waits the full delay. The
                        // continue bypasses the delay at the loop end, so it is not waited twice.
                        if (errorOccurred)
                        {
                            await Task.Delay(waitTime);
                            continue;
                        }

                        try
                        {
                            List<Task> tasks = new List<Task>();
                            // Cap on tasks started per pass. Uploads, downloads and restarts share
                            // it in that order, so uploads get first claim on the slots.
                            int filesToProcess = ServiceSettings.FileSyncSeriviceMaxFilesToProcess;
                            CheckLocalFiles checker = new CheckLocalFiles(ServiceSettings.BmoRootOnlineDirectory, AppManager);
                            await checker.Init();

                            //Uploads
                            List<ActivityToUpload> activitiesToUpload = checker.GetActvitiesToUpload();
                            // Files with the oldest changes upload first. An activity that already
                            // has a download manager is skipped, so the same file is not moved
                            // both ways at once.
                            foreach (ActivityToUpload a in activitiesToUpload.OrderBy(a => a.LastModifiedDate))
                            {
                                if (tasks.Count == filesToProcess)
                                    break;
                                string fileName = a.ActivityFileInfo.Name;
                                string fullPath = a.ActivityFileInfo.DirectoryName;

                                long? id = a.Activity.ID;
                                long? parentID = a.Activity.ParentFolderID;
                                if (id.HasValue && FileSyncCoordinator.GetDownloadManagerForActivity((int)id) != null)
                                    continue;

                                UploadManager um = await FileSyncCoordinator.AddUploadManager(fileName, fullPath, id, parentID);
                                // Only managers in the None status are started here.
                                if (um.Status == UploadFileProcessStatus.None)
                                {
                                    if (FileSyncStartedEvent != null)
                                    {
                                        if(id.HasValue)
                                            FileSyncStartedEvent(id.Value, FileSyncType.Upload);
                                    }

                                    tasks.Add(FileSyncCoordinator.StartUpload(um));
                                }
                            }

                            //Downloads
                            List<Activity> activitiesToDownload = checker.GetActivitiesToDownload();
                            foreach (Activity downloadActivity in activitiesToDownload)
                            {
                                if (tasks.Count == filesToProcess)
                                    break;
                                // Skipped when any download or upload manager already exists for
                                // this activity.
                                if (FileSyncCoordinator.GetDownloadManagerForActivity((int)downloadActivity.ID) != null || FileSyncCoordinator.UploadManagers.FirstOrDefault(m => m.ActivityID == downloadActivity.ID) != null)
                                    continue;

                                DownloadManager dm = FileSyncCoordinator.AddDownloadManager(downloadActivity.ID, downloadActivity.Name, downloadActivity.FullName, downloadActivity.LastModifiedDate);
                                if (FileSyncStartedEvent != null)
                                {
                                    FileSyncStartedEvent(downloadActivity.ID, FileSyncType.Download);
                                }
                                // Awaited here one at a time, so download requests run in
                                // sequence; only the transfer or the conversion polling joins the
                                // batch. Ready files are fetched from the returned SAS URI, and
                                // the others go to CheckConversionStatus.
                                ActivityDownloadResponse adr = await dm.RequestActivityDownload(cancellationToken);
                                if (adr.ReadyForDownload)
                                    tasks.Add(dm.DownloadActivity(adr.SasUri));
                                else
                                {
                                    tasks.Add(dm.CheckConversionStatus(cancellationToken));
                                }
                            }

                            //under certain circumstances uploads can fail. we need to restart them.
                            foreach (UploadManager uploadManager in FileSyncCoordinator.UploadManagers.Where(um => um.Failed || um.NeedsRestart).OrderBy(um => um.LastFailedDate ?? DateTime.MinValue))
                            {
                                if (tasks.Count == filesToProcess)
                                    break;

                                // Managers with no LastFailedDate sort first because null becomes
                                // DateTime.MinValue. Only the Uploading and Converting statuses
                                // are resumed; other statuses are passed over without taking a
                                // slot.
                                switch (uploadManager.Status)
                                {
                                    case UploadFileProcessStatus.Uploading:
                                        tasks.Add(FileSyncCoordinator.StartUpload(uploadManager));

                                        if (FileSyncStartedEvent != null)
                                        {
                                            if (uploadManager.ActivityID.HasValue)
                                            {
                                                FileSyncStartedEvent(uploadManager.ActivityID.Value, FileSyncType.Upload);
                                            }
                                        }
                                        break;
                                    case UploadFileProcessStatus.Converting:
                                        tasks.Add(FileSyncCoordinator.CheckConvertsionStatus(uploadManager, uploadManager.FileID));
                                        if (FileSyncStartedEvent != null)
                                        {
                                            if (uploadManager.ActivityID.HasValue)
                                            {
                                                FileSyncStartedEvent(uploadManager.ActivityID.Value, FileSyncType.Upload);
                                            }
                                        }
                                        break;
                                }
                            }

                            // Awaiting WhenAll waits for every task and then rethrows a failure
                            // from the batch into the catch below.
                            await Task.WhenAll(tasks);
                            // A full batch suggests more work is waiting, so the next pass starts
                            // with no delay. With a cap of 5, five tasks give 0 ms and three tasks
                            // give loopDelay.
                            waitTime = tasks.Count == filesToProcess ? 0 : loopDelay;

                            tasks = null;
                            checker = null;
                        }
                        catch (Exception ex)
                        {
                            // Walks from the outer exception through InnerException until it
                            // recognises a kind. The first match posts one critical notification
                            // and stops; an unrecognised chain ends without notice. waitTime still
                            // holds loopDelay here, because the failure came before it was reset.
                            while (ex != null)
                            {
                                if (ex is LoginCancelledException)
                                {
                                    if (AppManager != null)
                                        AppManager.NotificationMngr.AddNotification(NotificationType.Critical
                                            , "File Monitor Service"
                                            , "Please login to Evnelia Online to start the File Monitor Service.", null);
                                    break;
                                }

                                // A 401 is treated like a cancelled login and asks the user to log
                                // in. A 403 or any WebException gets the generic message instead.
                                if (ex is HttpException httpEx && httpEx.GetHttpCode() == (int)HttpStatusCode.Unauthorized)
                                {
                                    if (AppManager != null)
                                        AppManager.NotificationMngr.AddNotification(NotificationType.Critical
                                            , "File Monitor Service"
                                            , "Please login to Evnelia Online to start the File Monitor Service.", null);
                                    break;
                                }

                                if ((ex is HttpException httpExpire && httpExpire.GetHttpCode() == (int)HttpStatusCode.Forbidden)
                                    || ex is WebException)
                                {
                                    if (AppManager != null)
                                        AppManager.NotificationMngr.AddNotification(NotificationType.Critical
                                            , "File Monitor Service"
                                            , "Cannot perform the attempted action.", null);
                                    break;
                                }

                                if (ex.InnerException == null)
                                    break;

                                ex = ex.InnerException;
                            }
                        }
                    }
                    // Runs after every pass, including passes skipped because the service is
                    // stopped, the user is offline or services are unavailable.
                    await Task.Delay(waitTime);
                }  
            }
            catch (Exception)
            { }

        }
    }
}
