/*
 * Builds local paths for online activities by walking a flat folder list up to the root folder,
 * and resolves the configured root path by expanding environment variables and the user ID.
 * Activity display names are kept in one-line ".ActivityMap" files named by activity ID:
 * CreateActivityMapFile writes them, and GetActivityNameFromMapFile reads them back, falling back
 * to the ID when no file exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;


namespace PelteMex.Services
{
    public class ServiceHelpers
    {
        public static string GetOnlineActivityFullName(Activity activity, List<Folder> folders)
        {
            // If the parent folder is not in the list, the folder path is empty and the result is
            // just "{ID}.bpf".
            return Path.Combine(GetOnlineActivityFullPath(activity.ParentFolderID, folders), $"{activity.ID}.bpf");
        }

        public static string GetOnlineActivityFullPath(long activityFolderID, List<Folder> folders)
        {
            string fullPath = string.Empty;
            var folder = folders.Find(f => f.ID == activityFolderID);

            if (folder == null) 
            {
                return String.Empty;
            }

            // Folder names are prepended while walking up toward the root. For example, root → A →
            // B, starting at B, gives "B", then "A\B", and the walk stops at the root. An activity
            // whose folder is the root itself gets the bare BmoRootOnlineDirectory.
            while (folder.Name != ServiceSettings.BmoRootFolderServiceValue)
            {
                fullPath = Path.Combine(folder.Name, fullPath);
                folder = folders.Find(f => f.ID == folder.ParentFolderID);
            }
            fullPath = Path.Combine(ServiceSettings.BmoRootOnlineDirectory, fullPath);
            return fullPath;
        }

        public static void SetBmoUserID(long? bmoUserID)
        {
            // The ID is stored only when the health check reports the services as Unavailable;
            // otherwise the call does nothing.
            if (BmoServiceHealthCheck.Instance.ServicesAreAvailable() == ServicesStatus.Unavailable)
            {
                ServiceSettings.BmoUserId = bmoUserID;
            }
        }

        internal static string ConvertBmoRootPath(string filePath)
        {
            var convertedPath = filePath;
            // Variables in %NAME% form are expanded only when the path contains a '%' sign.
            if (convertedPath.Contains("%"))
            {
                
                convertedPath = System.Environment.ExpandEnvironmentVariables(convertedPath);  
            }

            // For example, with a user ID of 42, "…\{BmoUserID}" becomes "…\42"; a null ID
            // converts to an empty string.
            convertedPath = convertedPath.Replace("{BmoUserID}", Convert.ToString(ServiceSettings.BmoUserId));
            // The directory is created, including any missing parents, so callers always get a
            // path that exists.
            if (!Directory.Exists(convertedPath))
            {
                Directory.CreateDirectory(convertedPath);
            }
            return convertedPath;
        }

        internal static string GetInProcessFilePath()
        {
            return Path.Combine(ServiceSettings.BmoRootPath, "InProcess");
        }

        internal static string GetOnlineActivityMapFilePath()
        {
            return Path.Combine(ServiceSettings.BmoRootPath, "ActivityMap");
        }

        internal static string GetOnlineActivityMapFilePath(string userID)
        {
            // A null userID is treated as empty, which gives the same folder as the overload
            // without a user.
            return Path.Combine(ServiceSettings.BmoRootPath, userID ?? "", "ActivityMap");
        }

        public static string GetActivityNameFromMapFile(string activityID)
        {
            string activityName = activityID;
            FileInfo mapFile = new FileInfo(Path.Combine(GetOnlineActivityMapFilePath(), $"{activityID}.ActivityMap"));
            if (mapFile.Exists)
            {
                using (var reader = new StreamReader(mapFile.FullName))
                {
                    // Only the first line is used, trimmed, which matches the single line that
                    // CreateActivityMapFile writes.
                    activityName = reader.ReadLine().Trim(); 
                }
            }
            return activityName;
        }

        public static string GetActivityNameFromMapFile(string userID, string activityID)
        {
            string activityName = activityID;
            FileInfo mapFile = new FileInfo(Path.Combine(GetOnlineActivityMapFilePath(userID), $"{activityID}.ActivityMap"));
            if (mapFile.Exists)
            {
                using (var reader = new StreamReader(mapFile.FullName))
                {
                    activityName = reader.ReadLine().Trim();
                }
            }
            return activityName;
        }

        /// <summary>
        /// Writes only to the map folder without a user, creating that folder first if needed.
        /// </summary>
        internal static void CreateActivityMapFile(long activityID, string activityName)
        {
            if (!Directory.Exists(GetOnlineActivityMapFilePath()))
            {
                Directory.CreateDirectory(GetOnlineActivityMapFilePath());
            }

            FileInfo mapFile = new FileInfo(Path.Combine(GetOnlineActivityMapFilePath(), $"{activityID}.ActivityMap"));
            // Any existing file is deleted and recreated empty before the append, so the file ends
            // up holding just this one name line.
            if (mapFile.Exists)
            {
                mapFile.Delete();
            }
            var tempFile = mapFile.Create();
            tempFile.Close();
            using (var writer = mapFile.AppendText())
            {
                writer.WriteLine(activityName);
            }
        }
    }
}
