/*
 * Builds the activity and folder lists from local .bpf files and from the online activity service,
 * and reconciles online records with files on disk. LoadLocal walks a directory tree recursively
 * and appends Folder and Activity entries to lists the caller owns, deriving IDs from the list
 * counts. LoadOnline fetches online activities, gives each its local path, and sets its state from
 * the active sync managers and file timestamps. It then has ProcessLocalFiles find .bpf files
 * under the online root that no activity claims, and ProcessFileMoves relocates them. The app
 * manager is held in a static field, so the most recently constructed instance's manager is used
 * by all instances.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.DesignerCore.Dashboard;
using PelteMex.Services;
using ProjectSys;

namespace PelteMex.Atlas
{
    internal class ActivityList
    {
        /// <summary>
        /// A copy of the recent file paths taken at construction, so later changes to the
        /// RecentFileList are not seen; IsRecent checks use exact, case-sensitive string equality
        /// against it.
        /// </summary>
        private readonly string[] _recentActivities;
        /// <summary>
        /// Static, so it is shared by every instance and overwritten by each constructor call.
        /// </summary>
        private static AppMngr _appMngr;

        public ActivityList(AppMngr appMngr, RecentFileList recentFiles)
        {
            // Cast<string> throws InvalidCastException if any entry in the list is not a string.
            _recentActivities = recentFiles.Cast<string>().ToArray();
            _appMngr = appMngr;
        }

        /// <summary>
        /// Load all local activities
        /// </summary>
        public void LoadLocal(List<Folder> folderList, List<Activity> activityList, string directoryPath, string parentFolder)
        {
            string[] localFiles = Directory.GetFiles(directoryPath, "*" + ".bpf");

            // The folder being walked has ID equal to the current count, because each subfolder
            // gets ID Count+1 and is added just before recursing. For example, a root call with an
            // empty list gives its files parent 0, and the first subfolder gets ID 1 so its files
            // get parent 1. The value is captured here, so sibling folders keep the right parent
            // even though recursion grows the list.
            int parentFolderID = folderList.Count;

            foreach (string localFile in localFiles)
            {
                FileInfo fileInfo = new FileInfo(localFile);

                // The file may have disappeared since the directory listing was taken.
                if (!fileInfo.Exists) continue;

                // IDs are 1-based and run sequentially across the whole recursive walk, because
                // each one comes from the shared list's count.
                Activity activity = new Activity()
                {
                    ID = activityList.Count + 1,
                    Name = Path.GetFileNameWithoutExtension(fileInfo.Name),
                    LastModifiedDate = File.GetLastWriteTime(localFile),
                    State = ActivityState.LocalOnly,
                    ParentFolderID = parentFolderID,
                    ParentFolderName = parentFolder,
                    FullName = localFile,
                    IsRecent = Array.Exists(_recentActivities, i => i.Equals(localFile)),
                    Thumbnail = GetFileImage(localFile)
                };

                activityList.Add(activity);
            }

            // Files in a folder are added before its subfolders, so the walk is depth-first.
            string[] subdirs = Directory.GetDirectories(directoryPath);
            foreach (string dir in subdirs)
            {
                DirectoryInfo subDirInfo = new DirectoryInfo(dir);
                if (!subDirInfo.Exists) continue;

                Folder folder = new Folder()
                {
                    ID = folderList.Count + 1,
                    Name = subDirInfo.Name,
                    ParentFolderID = parentFolderID,
                    ParentFolderName = parentFolder
                };

                folderList.Add(folder);

                // The subfolder's own name becomes the parent name for its contents. An exception
                // from the Directory calls (for example, access denied) ends the whole walk.
                LoadLocal(folderList, activityList, subDirInfo.FullName, subDirInfo.Name);
            }
        }

        /// <summary>
        /// Load all online activities
        /// </summary>
        /// <returns>List of online activities</returns>
        public async Task<OnlineActivityResult> LoadOnline(string localRootPath, List<Folder> folders, CancellationToken ct,
            bool disableMove = false, ServicesStatus? isOnline = null)
        {
            // Sets the global user ID before the service call that depends on it.
            ServiceSettings.BmoUserId = _appMngr.GetBmoUserID();
            OnlineActivityResult result = new OnlineActivityResult();
            // Starts as an empty list so the result never holds null when moves are disabled.
            result.FilesDeletedOnline = new List<string>();

            ActivityService activityService = new ActivityService(_appMngr);
            Services.ActivityList activityList = await activityService.GetActivities(ct, isOnline);
            
            foreach (var activity in activityList.Activities)
            {
                var localFile = ServiceHelpers.GetOnlineActivityFullName(activity, folders);
                activity.FullName = localFile;
                activity.IsRecent = Array.Exists(_recentActivities, i => i.Equals(activity.FullName));

                // Only activities with a file on disk get a computed state and a thumbnail; the
                // others keep whatever the service returned.
                if (File.Exists(activity.FullName))
                {
                    // Precedence is: active download, then active upload, then the timestamp
                    // comparison.
                    if (FileSyncCoordinator.GetDownloadManagerForActivity(activity.ID) != null)
                    {
                        activity.State = ActivityState.Downloading;
                    }
                    else if (FileSyncCoordinator.UploadManagers.FirstOrDefault(u => u.FullName == activity.FullName) != null)
                    {
                        activity.State = ActivityState.Uploading;
                    }
                    else
                    {
                        // Differences under one second count as equal. If the online time is
                        // 10:00:05 and the local time is 10:00:03, the 2 s gap gives Modified. If
                        // local is 2 s newer, the result is LocallyUpdated; otherwise it is Ok.
                        if ((activity.LastModifiedDate - File.GetLastWriteTime(activity.FullName)).TotalSeconds >= 1)
                        {
                            activity.State = ActivityState.Modified;
                        }
                        else
                        {
                            if ((File.GetLastWriteTime(activity.FullName) - activity.LastModifiedDate).TotalSeconds >= 1)
                            {
                                activity.State = ActivityState.LocallyUpdated;
                            }
                            else
                            {
                                activity.State = ActivityState.Ok;
                            }
                            // Only the non-Modified cases replace the service date with the local
                            // write time, so a Modified activity keeps the newer online time.
                            activity.LastModifiedDate = File.GetLastWriteTime(activity.FullName);
                        }
                    }

                    activity.Thumbnail = GetFileImage(activity.FullName);
                }
            }

            // Runs after the states are set. It may append in-progress uploads to
            // activityList.Activities, and those then appear in the result.
            var filesToMove = ProcessLocalFiles(folders, activityList);

            // With disableMove, the moves are still worked out but nothing is moved, and
            // FilesDeletedOnline stays empty.
            if (!disableMove)
            {
                result.FilesDeletedOnline = await ProcessFileMoves(localRootPath, filesToMove);
            }

            result.Activities = activityList.Activities;
            return result;
        }

        /// <summary>
        /// Identify any local files that do not exist in service's list of activities
        /// and collect whether each local file should be moved to its new folder or moved out as deleted online.
        /// </summary>
        private List<FileMoveResult> ProcessLocalFiles(List<Folder> folders, Services.ActivityList activityList)
        {
            // Scans the online root from ServiceSettings recursively, not the localRootPath that
            // ProcessFileMoves uses as its destination.
            var localFiles = GetBMOFiles(ServiceSettings.BmoRootOnlineDirectory);

            var filesToMove = new List<FileMoveResult>();

            foreach (var localFile in localFiles)
            {
                // A file whose path exactly matches an activity's expected FullName needs no
                // action.
                if (activityList.Activities.Exists(a => a.FullName == localFile))
                {
                    continue;
                }

                long? activityId = null;
                // A numeric file name is read as an activity ID, e.g. "1234.bpf" gives 1234; any
                // other name leaves activityId null.
                if (long.TryParse(Path.GetFileNameWithoutExtension(localFile), out long temp))
                {
                    activityId = temp;
                }

                // if the file's ID is equal to an ID of an activity we are aware of online,
                // then it has been moved online.
                var movedActivity = activityList.Activities.FirstOrDefault(a => a.ID == activityId);
                // The file's ID matches an online activity but its path differs, so it is queued
                // to move to the activity's expected path.
                if (movedActivity != null)
                {
                    filesToMove.Add(new FileMoveResult
                    {
                        ActivityName = activityId.HasValue ? ServiceHelpers.GetActivityNameFromMapFile(activityId.ToString()) : movedActivity.Name,
                        CurrentFileName = localFile,
                        NewFileName = movedActivity.FullName,
                        Type = FileMoveResultType.FolderMovedOnline
                    });
                    continue;
                }

                var fileInfo = new FileInfo(localFile);
                // Re-checks existence, since the file may have vanished after enumeration.
                if (!File.Exists(localFile))
                {
                    continue;
                }

                var fileTracking = new UploadFileTracking(fileInfo.Name, fileInfo.Directory.FullName);
                // While an upload is tracked as in process, the file is kept in place and reported
                // as Uploading instead of being treated as deleted online.
                if (fileTracking.InProcess)
                {
                    // Add activity to list so it doesn't get deleted and so it can display a proper status
                    var activity = new Activity
                    {
                        Name = Path.GetFileNameWithoutExtension(fileInfo.Name),
                        FullName = localFile,
                        IsRecent = Array.Exists(_recentActivities, i => i.Equals(localFile)),
                        LastModifiedDate = fileInfo.LastWriteTime,
                        State = ActivityState.Uploading,
                        Thumbnail = GetFileImage(localFile),
                        ParentFolderName = ServiceSettings.BmoRootFolderServiceValue,
                    };

                    // The parent ID is set only if a folder with the root service name exists;
                    // otherwise it stays at its default.
                    if (folders.Find(f => f.Name == ServiceSettings.BmoRootFolderServiceValue) != null)
                    {
                        activity.ParentFolderID = folders.Find(f => f.Name == ServiceSettings.BmoRootFolderServiceValue).ID;
                    }

                    // Appended to the service's list so that LoadOnline returns it with the other
                    // activities.
                    activityList.Activities.Add(activity);
                    continue;
                }

                // Anything not matched, moved or uploading is treated as deleted online. Its
                // display name comes from the map file when the name is numeric, and from the file
                // name otherwise.
                filesToMove.Add(new FileMoveResult
                {
                    ActivityName = 
                        activityId.HasValue ? ServiceHelpers.GetActivityNameFromMapFile(activityId.ToString()) : 
                            Path.GetFileNameWithoutExtension(fileInfo.Name),
                    CurrentFileName = localFile,
                    Type = FileMoveResultType.DeletedOnline
                });
            }

            return filesToMove;
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and returns an already completed task.
        /// </summary>
        private static async Task<List<string>> ProcessFileMoves(string localRootPath, List<FileMoveResult> filesToMove)
        {
            // Collects the new base names of the files moved out as deleted online; LoadOnline
            // returns them as FilesDeletedOnline.
            var effectedActivities = new List<string>();

            foreach (var file in filesToMove)
            {
                FileInfo fileInfo = new FileInfo(file.CurrentFileName);
                string newFileName = null;

                switch (file.Type)
                {
                    case FileMoveResultType.DeletedOnline:
                        // Builds a name in localRootPath that does not clash with existing files,
                        // using the activity name (or the file's base name if that is null) and
                        // keeping the original extension.
                        newFileName = DashboardHelper.GenerateUniqueFileName(localRootPath, file.ActivityName ??
                            Path.GetFileNameWithoutExtension(fileInfo.Name), fileInfo.Extension);
                        effectedActivities.Add(Path.GetFileNameWithoutExtension(newFileName));
                        break;

                    case FileMoveResultType.FolderMovedOnline:
                        newFileName = file.NewFileName;
                        break;
                }

                // Creates the destination folder first, since a folder moved online may not exist
                // locally yet. File.Move throws if the target already exists, and the exception
                // ends the remaining moves and LoadOnline itself.
                Directory.CreateDirectory(Path.GetDirectoryName(newFileName));
                File.Move(fileInfo.FullName, newFileName);
            }
            return effectedActivities;
        }

        private enum FileMoveResultType
        {
            DeletedOnline,
            FolderMovedOnline
        }

        private class FileMoveResult
        {
            public string ActivityName { get; set; }
            public string CurrentFileName { get; set; }
            public string NewFileName { get; set; }
            public FileMoveResultType Type { get; set; }
        }

        /// <summary>
        /// Returns all possible files with ".bpf" extension
        /// </summary>
        /// <returns>List of bpf full path file names </returns>
        private IEnumerable<string> GetBMOFiles(string path)
        {
            // Lazily enumerates matching files in every subdirectory.
            var result = Directory.EnumerateFiles(@path, "*.bpf", SearchOption.AllDirectories);

            return result;
        }

        /// <summary>
        /// This method is a wrapper around loading in the first thumbnail, which may or may not exist
        /// </summary>
        public Image GetFileImage(string fileName)
        {
            // Stays null when Open returns false, so callers can receive a null thumbnail.
            Image img = null;

            try
            {
                var mpsManager = new MpsManager();

                // The write time is captured before opening and restored after closing, so reading
                // a thumbnail does not disturb the timestamp comparisons in LoadOnline.
                var time = File.GetLastWriteTime(fileName);
                if (mpsManager.Open(fileName))
                {
                    img = mpsManager.RootProject.LoadThumbnail();

                    // Close and the timestamp restore run only after a successful load; if
                    // LoadThumbnail throws, both are skipped and the overlay image is returned.
                    mpsManager.Close();
                    File.SetLastWriteTime(fileName, time);
                }
            }
            catch
            {
                // Any exception during open or load yields the overlay resource instead of an
                // error.
                img = Resources.overlay;
            }

            return img;
        }
    }
}
