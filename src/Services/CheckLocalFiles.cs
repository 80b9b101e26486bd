/*
 * Compares the activity files under a base directory with the online activity list, choosing local
 * files to upload and online activities to download. The constructor only stores the directory and
 * builds the two services. Init must finish before either query, because both read the folder and
 * activity lists it fetches. Uploads come from a recursive walk of the directory, and downloads
 * from a pass over the online list. In both cases a margin of more than one second between local
 * write time and online modification time decides which side is newer.
 */
using PelteMex.AppManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace PelteMex.Services
{
    public class CheckLocalFiles
    {
        private string baseDirectory;
        private ActivityList activityList;
        private List<Folder> folders;
        private ActivityService activityService;
        private FolderService folderService;
        private AppMngr AppManager;

        public CheckLocalFiles(string directoryPath, AppMngr appMngr)
        {
            baseDirectory = directoryPath;
            AppManager = appMngr;
            activityService = new ActivityService(appMngr);
            folderService = new FolderService(appMngr);
        }

        public async Task Init()
        {
            folders = await folderService.GetFolders();
            activityList = await activityService.GetActivities();
        }

        public List<ActivityToUpload> GetActvitiesToUpload()
        {
            var localActivities = new List<ActivityToUpload>();

            localActivities.AddRange(CheckActivitiesInDirectory(baseDirectory));

            return localActivities;
        }

        public List<Activity> GetActivitiesToDownload()
        {
            var localActivities = new List<Activity>();

            // FullName is written back onto each activity object in the fetched list, so the
            // computed local path stays on those objects after this call.
            foreach (var onlineActivity in activityList.Activities)
            {
                onlineActivity.FullName = ServiceHelpers.GetOnlineActivityFullName(onlineActivity, folders);

                // Only activities whose file already exists locally are considered. Such a file is
                // returned when the online copy is more than one second newer: an online
                // modification 3 s after the file's last write gives 3 s > 1 s and qualifies.
                if (File.Exists(onlineActivity.FullName) &&
                    AppManager.AppUI.IsProjectDownloadable(onlineActivity.FullName)
                    && onlineActivity.LastModifiedDate - File.GetLastWriteTime(onlineActivity.FullName) > TimeSpan.FromSeconds(1))
                {
                    localActivities.Add(onlineActivity);
                }
            }

            return localActivities;
        }

        /// <summary>
        /// Walks depth first, checking the files of a folder before its subfolders, so the result
        /// lists a folder's own files ahead of those in nested folders.
        /// </summary>
        private List<ActivityToUpload> CheckActivitiesInDirectory(string directoryPath)
        {
            var activitiesNeedingUpload = new List<ActivityToUpload>();

            var directoryInformation = new DirectoryInfo(directoryPath);

            foreach (var bpfFile in directoryInformation.GetFiles())
            {
                ActivityToUpload doesFileNeedUploaded = ActivityNeedsUploaded(bpfFile);

                if (doesFileNeedUploaded != null)
                {
                    activitiesNeedingUpload.Add(doesFileNeedUploaded);
                }
            }

            foreach (var directoryToCheck in directoryInformation.GetDirectories())
            {
                activitiesNeedingUpload.AddRange(CheckActivitiesInDirectory(directoryToCheck.FullName));
            }

            return activitiesNeedingUpload;
        }

        private ActivityToUpload ActivityNeedsUploaded(FileInfo fileToCheck)
        {
            // A file matches only when its name is exactly the activity ID plus .bpf, as 42.bpf
            // for ID 42. The comparison is case-sensitive, and a file matching no activity gives
            // null.
            var foundActivity = activityList.Activities.Find(a => string.Format("{0}.{1}", a.ID, "bpf") == fileToCheck.Name);

            if (foundActivity == null)
            {
                return null;
            }

            if (AppManager.AppUI.IsProjectUploadable(fileToCheck.FullName) == false)
            {
                return null;
            }

            var cloudPath = ServiceHelpers.GetOnlineActivityFullPath(foundActivity.ParentFolderID, folders);

            var updatedSince = fileToCheck.LastWriteTime - foundActivity.LastModifiedDate;

            // The file must sit in exactly the folder its parent folder ID maps to, so a correctly
            // named copy elsewhere is skipped. It must also be more than one second newer, for
            // example written 2 s after the online modification time.
            if (cloudPath == fileToCheck.Directory.FullName
                && updatedSince > TimeSpan.FromSeconds(1))
            {
                return new ActivityToUpload()
                {
                    Activity = foundActivity,
                    ActivityFileInfo = fileToCheck,
                };
            }

            return null;
        }
    }
}
