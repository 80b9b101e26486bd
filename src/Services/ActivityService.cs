/*
 * Lists and uploads activities. GetActivities chooses a source: when the services are reported
 * Unavailable, it builds the list by walking local activity files under the online root directory;
 * otherwise it fetches the server list and moves every timestamp from Eastern time to UTC.
 * ActivityUpload copies the file to a temp file, builds a multipart form from it and the upload
 * metadata, and passes it to UploadContent, which PUTs to an existing activity or POSTs a new one.
 * Server calls that raise HttpServiceRetryException are issued again.
 */
using PelteMex.AppManager;
using PelteMex.Services.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PelteMex.Services
{
    public class ActivityService
    {
        private HttpService httpService;
        private AppMngr _appMngr;

        public ActivityService(AppMngr appMngr)
        {
            httpService = HttpService.Instance;
            _appMngr = appMngr;
        }
        
        public async Task<ActivityList> GetActivities()
        {
            return await GetActivities(CancellationToken.None);
        }

        /// <summary>
        /// A supplied onlineStatus is used as is and skips the health check; only when it is null
        /// does ServicesAreAvailable decide. Any status other than Unavailable takes the online
        /// path.
        /// </summary>
        public async Task<ActivityList> GetActivities(CancellationToken ct, ServicesStatus? onlineStatus = null)
        {
            var serviceHealthCheck = BmoServiceHealthCheck.Instance;
            
            if ((!onlineStatus.HasValue ? serviceHealthCheck.ServicesAreAvailable() : onlineStatus) == ServicesStatus.Unavailable)
            {
                return GetOfflineActivityList();
            }

            return await GetOnlineActivityList(ct);
        }

        private async Task<ActivityList> GetOnlineActivityList(CancellationToken ct)
        {
            try
            {
                TimeZoneInfo estZone = TimeZoneInfo.FindSystemTimeZoneById("US Eastern Standard Time");

                ActivityList activities = await httpService.Get<ActivityList>(ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoActivityListUrl),
                                                                                      _appMngr, ct, 120000, true);
                //here need to convert the timestamp from Server to UTC so that it can be converted to local time where needed
                foreach (Activity activity in activities.Activities)
                {
                    // Example: a server value of 09:00 Eastern becomes 14:00 UTC in winter and
                    // 13:00 UTC while daylight saving is in effect.
                    activity.LastModifiedDateUtc = TimeZoneInfo.ConvertTime(activity.LastModifiedDateUtc, estZone, TimeZoneInfo.Utc);
                }

                return activities;
            }
            catch (HttpServiceRetryException)
            {
                // Every retry exception restarts the whole request with the same token; no attempt
                // count is kept.
                return await GetOnlineActivityList(ct);
            }
        }

        private ActivityList GetOfflineActivityList()
        {
            FolderService folderService = new FolderService(_appMngr);
            List<Folder> folders = folderService.GetOfflineFolderList();
            // Passed by reference through the whole recursive walk, so files whose names are not
            // numbers get distinct IDs 1, 2, 3 and so on across all folders.
            long newActivityID = 1;
            ActivityList activities = new ActivityList { Activities = new List<Activity>() };
            activities.Activities.AddRange(GetLocalActivities(ServiceSettings.BmoRootOnlineDirectory, folders, ref newActivityID));

            return activities;
        }

        public async Task<ActivityUploadResponse> ActivityUpload(ActivityUpload activityUpload, FileInfo fileInfo, EventHandler<ActivityUploadTransferProgressChangedEventArgs> UploadTransferProgressChanged)
        {
            // GetTempFileName creates an empty file at once; the finally block removes it whether
            // or not the upload succeeds.
            var tempFileName = Path.GetTempFileName();

            try
            {
                // The upload streams from this copy, so writes to the original file after this
                // point do not change what is sent.
                File.Copy(fileInfo.FullName, tempFileName, true);

                using (var tempFile = File.OpenRead(tempFileName))
                {
                    MultipartFormDataContent requestContent = new MultipartFormDataContent();

                    // Reads the file in 4096-byte chunks and forwards each cumulative byte count
                    // and the total to the caller's handler, if one is given.
                    var progress = new ProgressableStreamContent(new StreamContent(tempFile), 4096,
                        (sent, total) =>
                        {
                            UploadTransferProgressChanged?.Invoke(this,
                                new ActivityUploadTransferProgressChangedEventArgs
                                {
                                    Sent = sent,
                                    Total = total
                                });
                        });

                    requestContent.Add(progress, "uploadFile", fileInfo.Name);
                    requestContent.Add(new StringContent(activityUpload.ActivityName), "activityName");
                    requestContent.Add(new StringContent(activityUpload.ClientID), "clientId");
                    requestContent.Add(new StringContent(activityUpload.FileID), "fileId");
                    requestContent.Add(new StringContent("8"), "version");

                    TimeZoneInfo estZone = TimeZoneInfo.FindSystemTimeZoneById("US Eastern Standard Time");
                    // The modification time is sent in Eastern time, the reverse of the conversion
                    // applied to the fetched list: 15:00 UTC goes out as 10:00 in winter or 11:00
                    // in summer, expressed as DateTime ticks.
                    DateTime updateTime = TimeZoneInfo.ConvertTime(fileInfo.LastWriteTimeUtc, TimeZoneInfo.Utc, estZone);
                    requestContent.Add(new StringContent(updateTime.Ticks.ToString()), "updatetime");

                    if (activityUpload.FolderID != null)
                    {
                        requestContent.Add(new StringContent(Convert.ToString(activityUpload.FolderID)), "folderId");
                    }

                    return await UploadContent(activityUpload, requestContent);
                }
            }
            finally
            {
                // Deletion errors are swallowed so that cleanup never replaces the upload result
                // or an exception already in flight.
                try
                {
                    File.Delete(tempFileName);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Depth-first: the activity files directly in path come first, then the results of each
        /// subdirectory in turn. The root takes the root folder value as its name and parent ID 0;
        /// any other directory gets its ID from the folder whose FullPath equals path.
        /// </summary>
        private List<Activity> GetLocalActivities(string path, List<Folder> folders, ref long newActivityID)
        {
            string folderName = (path == ServiceSettings.BmoRootOnlineDirectory) ? ServiceSettings.BmoRootFolderServiceValue : new DirectoryInfo(path).Name;
            long parentFolderID = 0;

            if (folderName != ServiceSettings.BmoRootFolderServiceValue)
            {
                parentFolderID = folders.Find(f => f.FullPath == path).ID;
            }
            
            List<Activity> returnList = new List<Activity>();

            string[] files = Directory.GetFiles(path, String.Format("*.{0}", "bpf"));
           
            foreach (string item in files)
            {
                UploadFileTracking uft = new UploadFileTracking(Path.GetFileName(item), Path.GetDirectoryName(item));
                // Files whose upload tracking reports them as in process are skipped.
                if (!uft.InProcess)
                {
                    long activityID;
                    // A numeric file name becomes the ID, so 5012.bpf gives 5012; any other name
                    // takes the next counter value.
                    if (!long.TryParse(Path.GetFileNameWithoutExtension(item), out activityID))
                    {
                        activityID = newActivityID++;
                    }

                    Activity activity = new Activity
                    {
                        ID = activityID,
                        Name = ServiceHelpers.GetActivityNameFromMapFile(Path.GetFileNameWithoutExtension(item)),
                        ParentFolderID = parentFolderID,
                        ParentFolderName = folderName,
                        LastModifiedDate = File.GetLastWriteTime(item),
                        State = ActivityState.Downloaded,
                        Thumbnail = null
                    };
                    returnList.Add(activity);
                }
            }

            string[] directories = Directory.GetDirectories(path);

            foreach (string item in directories)
            {
                returnList.AddRange(GetLocalActivities(item, folders, ref newActivityID));
            }

            return returnList;
        }

        private async Task<ActivityUploadResponse> UploadContent(ActivityUpload activityUpload, MultipartFormDataContent requestContent)
        {
            try
            {
                var endpointUrl = ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoActivityListUrl);
                var timeout = ServiceSettings.FileSyncUploadDownloadTimeoutSeconds * 1000;

                // With an activity ID the form is PUT to the list URL with that ID appended, and
                // an empty base URL becomes null; without an ID the form is POSTed as a new
                // activity.
                if (activityUpload.ActivityID != null)
                {
                    endpointUrl = String.IsNullOrEmpty(endpointUrl) ? null : String.Format(@"{0}\{1}", endpointUrl, activityUpload.ActivityID);
                    return await httpService.Put<ActivityUploadResponse>(endpointUrl, requestContent, _appMngr, timeout, true);
                }

                return await httpService.Post<ActivityUploadResponse>(endpointUrl, requestContent, _appMngr, timeout, true);
            }
            catch (HttpServiceRetryException)
            {
                // Each retry exception repeats the upload, choosing between PUT and POST again
                // from the same activityUpload.
                return await UploadContent(activityUpload, requestContent);
            }
        }
    }
}
