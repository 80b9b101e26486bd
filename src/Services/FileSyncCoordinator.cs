using PelteMex.AppManager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Threading;
using System.Threading.Tasks;

namespace PelteMex.Services
{
    /// <summary>
    /// A process-wide coordinator. All state is static, and the singleton Instance carries no state
    /// of its own.
    /// </summary>
    public sealed class FileSyncCoordinator
    {
        /// <summary>
        /// Gets the app manager.
        /// </summary>
        /// <value>
        /// The app manager.
        /// </value>
        public static AppMngr AppManager { get; private set; }

        private static readonly FileSyncCoordinator instance = new FileSyncCoordinator();

        /// <summary>
        /// Prevents a default instance of the <see cref="FileSyncCoordinator"/> class from being created.
        /// </summary>
        private FileSyncCoordinator() { }

        public static FileSyncCoordinator Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Adds the application MNGR.
        /// </summary>
        /// <param name="appMngr">The application MNGR.</param>
        public static void AddAppMngr(AppMngr appMngr)
        {
            AppManager = appMngr;
        }

        /// <summary>
        /// Each dictionary maps a manager to itself and is used as a thread-safe set. Lookups by
        /// file or activity scan the values linearly.
        /// </summary>
        private static readonly ConcurrentDictionary<UploadManager, UploadManager> uploadManagers = new ConcurrentDictionary<UploadManager, UploadManager>();

        /// <summary>
        /// Gets the upload managers.
        /// </summary>
        /// <value>
        /// The upload managers.
        /// </value>
        public static IReadOnlyCollection<UploadManager> UploadManagers => uploadManagers.Values.ToList().AsReadOnly();

        private static readonly ConcurrentDictionary<DownloadManager, DownloadManager> downloadManagers = new ConcurrentDictionary<DownloadManager, DownloadManager>();
        /// <summary>
        /// Makes sure only one caller runs the in-process file recovery, even when several callers
        /// race to initialize.
        /// </summary>
        private static SemaphoreSlim _initializationSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Gets a value indicating whether this <see cref="FileSyncCoordinator" /> is initialized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if initialized; otherwise, <c>false</c>.
        /// </value>
        public static bool Initialized { get; private set; }

        /// <summary>
        /// Initializes the FileSyncCoordinator for an online activity session... must be called after user is logged in
        /// </summary>
        /// <returns></returns>
        public static async Task Initialize()
        {
            // Checked before taking the semaphore. If the user is not online, this returns without
            // setting Initialized, so a later call made after sign-in will still initialize.
            if (!ServiceSettings.IsLoggedInUserOnline)
            {
                return;
            }

            await _initializationSemaphore.WaitAsync();
            try
            {
                if (!Initialized)
                {                    
                    // Set before the recovery runs, because InitInProcessFiles calls
                    // AddUploadManager, which calls Initialize again. If the flag were set later,
                    // that re-entry would wait on the semaphore this call already holds and
                    // deadlock. The flag stays true even if the recovery throws.
                    Initialized = true;
                    // handle any in process files first.
                    await InitInProcessFiles();
                }
            }
            finally
            {
                _initializationSemaphore.Release();
            }
        }

        /// <summary>
        /// Adds the upload manager.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="activityID">The activity unique identifier.</param>
        /// <param name="folderID">The folder unique identifier.</param>
        /// <param name="fileID">The file unique identifier.</param>
        /// <param name="needsRestart">if set to <c>true</c> [needs restart].</param>
        /// <returns></returns>
        public static async Task<UploadManager> AddUploadManager(string fileName, string filePath, long? activityID = null, long? folderID = null,
             string fileID = null, bool needsRestart = false)
        {
            if (!ServiceSettings.IsLoggedInUserOnline)
            {
                throw new HttpException(401, "User Not Logged In");
            }

            if (!Initialized)
            {
                await Initialize();
            }

            // An existing manager is reused when both name and path match. The check and the add
            // are not atomic, so concurrent calls could each create a manager for the same file.
            var uploadManager = uploadManagers.Values.FirstOrDefault(u => u.FileName == fileName && u.FilePath == filePath);
            if (uploadManager == null)
            {
                uploadManager = new UploadManager(AppManager, fileName, filePath, activityID, folderID, fileID, needsRestart);
                uploadManagers.TryAdd(uploadManager, uploadManager);
            }

            // The handler is detached and attached again on every call, so a reused manager keeps
            // a single completion notification.
            uploadManager.FileSyncCoordinatorTransferCompleted -= new AsyncCompletedEventHandler(UploadCompleted);
            uploadManager.FileSyncCoordinatorTransferCompleted += new AsyncCompletedEventHandler(UploadCompleted);
            return uploadManager;
        }

        /// <summary>
        /// Adds the download manager.
        /// </summary>
        /// <param name="activityID">The activity unique identifier.</param>
        /// <param name="activityName">Name of the activity.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="serverTime">The server time.</param>
        /// <returns></returns>
        public static DownloadManager AddDownloadManager(long activityID, string activityName, string filePath, DateTime serverTime)
        {
            var fileInfo = new FileInfo(filePath);
            // Name and directory are split out of the path. Unlike uploads, no existing manager is
            // looked up here, so each call adds a new manager even when one already exists for the
            // activity.
            var downloadManager = new DownloadManager(AppManager, activityID, activityName, serverTime, fileInfo.Name, fileInfo.DirectoryName);
            downloadManager.ConversionCompleted += DownloadConversionProcessCompleted;
            downloadManager.DownloadManagerTransferComplete += DownloadManagerTransferCompleted;
            downloadManagers.TryAdd(downloadManager, downloadManager);
            return downloadManager;
        }

        /// <summary>
        /// Removes the download manager.
        /// </summary>
        /// <param name="downloadManager">The download manager.</param>
        public static void RemoveDownloadManager(DownloadManager downloadManager)
        {
            // A manager is removed only while it is neither in process nor downloading. Otherwise
            // the call does nothing, and the manager is later removed by its completion events.
            if (!downloadManager.InProcess && !downloadManager.DownloadingFile)
            {
                downloadManagers.TryRemove(downloadManager, out DownloadManager m);
            }
        }

        /// <summary>
        /// Starts the upload.
        /// </summary>
        /// <param name="uploadManager">The upload manager.</param>
        public static async Task StartUpload(UploadManager uploadManager)
        {
            AddNotificationMessage(NotificationType.Info, "Activity Upload Started", string.Format("Upload Started for Activity ID: {0}", uploadManager.ActivityName));
            await uploadManager.UploadActivity(uploadManager.ActivityName);
        }

        /// <summary>
        /// Checks the convertsion status.
        /// </summary>
        /// <param name="uploadManager">The upload manager.</param>
        /// <param name="fileID">The file unique identifier.</param>
        /// <returns></returns>
        public static async Task<ActivityUploadConversionResponse> CheckConvertsionStatus(UploadManager uploadManager, string fileID)
        {
            return await uploadManager.CheckConversionStatus(fileID);
        }

        /// <summary>
        /// Gets the download manager for activity.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public static DownloadManager GetDownloadManagerForActivity(long id)
        {
            return downloadManagers.Values.FirstOrDefault(m => m.ActivityID == id);
        }

        /// <summary>
        /// Removes the upload manager.
        /// </summary>
        /// <param name="uploadManager">The upload manager.</param>
        internal static void RemoveUploadManager(UploadManager uploadManager)
        {
            uploadManagers.TryRemove(uploadManager, out UploadManager m);
        }

        #region Private Static Methods

        /// <summary>
        /// Reinitializes the inprocess files after sso/ddb pairs have been updated.
        /// </summary>
        public static async Task ReInitInProcessFiles()
        {
            if (!ServiceSettings.IsLoggedInUserOnline)
            {
                return;
            }

            await InitInProcessFiles();
        }

        private static async Task InitInProcessFiles()
        {
            // Recovery of in-process files runs after sign-in. Each file whose name without its
            // extension parses as an int and matches a listed activity resumes as an update to
            // that activity. All other files resume with no activity id.
            var inProcessFiles = InProcessFiles.GetFiles();
            var activityService = new ActivityService(AppManager);
            var activityList = await activityService.GetActivities();
            foreach (var inProcessFile in inProcessFiles)
            {
                long? activityID = null;
                if(int.TryParse(Path.GetFileNameWithoutExtension(inProcessFile.FileInfo.FullName), out int testActvityID))
                { 
                    if(activityList.Activities.Find(a=>a.ID == testActvityID) != null)
                    {
                        activityID = testActvityID;
                    }
                }
                // needsRestart marks the upload for a restart, and the saved status is copied over
                // after the manager is created or reused.
                var uploadManager = await AddUploadManager(inProcessFile.FileInfo.Name, inProcessFile.FileInfo.DirectoryName, activityID, fileID: inProcessFile.FileID, needsRestart: true);
                uploadManager.Status = inProcessFile.Status;
            }
            // This line is only reached when every file was added; an exception partway through
            // leaves the flag set to true.
            ServiceSettings.ReInitializeInProcess = false;
        }

        /// <summary>
        /// Sends a notification that the upload has completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AsyncCompletedEventArgs" /> instance containing the event data.</param>
        private static void UploadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            UploadManager uploadManager = (UploadManager)sender;
            if (e.Error != null)
            {
                AddNotificationMessage(NotificationType.Error, "Activity Upload Failed", string.Format("Upload Failed for Activity ID: {0}", uploadManager.ActivityName));
            }
            else
            {
                AddNotificationMessage(NotificationType.Info, "Activity Upload Complete", string.Format("Upload Completed for Activity ID: {0}", uploadManager.ActivityName));
            }
        }

        /// <summary>
        /// Adds the notification.
        /// </summary>
        /// <param name="type">The notification type.</param>
        /// <param name="title">The title.</param>
        /// <param name="text">The text.</param>
        private static void AddNotificationMessage(NotificationType type, string title, string text)
        {
            if (AppManager != null)
            {
                AppManager.NotificationMngr.AddNotification(type, title, text);
            }
        }

        /// <summary>
        /// Sends a notification that the conversion process has completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ConversionProcessCompletedEventArgs" /> instance containing the event data.</param>
        private static async void DownloadConversionProcessCompleted(object sender, ConversionProcessCompletedEventArgs e)
        {
            // The manager is matched by activity id. If several managers share that id, only the
            // first one found is acted on.
            var manager = downloadManagers.Values.FirstOrDefault(dm => dm.ActivityID == e.DownloadActivityID);
            if (!e.Error && !e.Cancelled)
            {
                if (manager != null)
                {

                    try
                    {
                        // This is an async void handler, so exceptions must not escape it or the
                        // process may crash. A failed download removes the manager instead.
                        await manager.DownloadActivity(e.SasUrl);
                    }
                    catch
                    {
                        downloadManagers.TryRemove(manager, out DownloadManager m);
                    }
                }
            }
            else
            {
                // A failed or cancelled conversion drops the manager without any notification.
                if (manager != null)
                {
                    downloadManagers.TryRemove(manager, out DownloadManager m);
                }
            }
        }

        /// <summary>
        /// Removes the download manager.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DownloadManagerTransferCompleteEventArgs" /> instance containing the event data.</param>
        private static void DownloadManagerTransferCompleted(object sender, DownloadManagerTransferCompleteEventArgs e)
        {
            // Removes the manager regardless of whether the transfer succeeded.
            var manager = downloadManagers.Values.FirstOrDefault(dm => dm.ActivityID == e.DownloadActivityID);
            if (manager != null)
            {
                downloadManagers.TryRemove(manager, out DownloadManager m);
            }
        }
        #endregion
    }
}
