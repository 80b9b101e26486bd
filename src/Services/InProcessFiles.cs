/*
 * Rebuilds the list of unfinished uploads by scanning the in-process marker folder and its
 * subfolders. Each marker is mapped back to the real file under the online root. Markers in the
 * root folder map to files directly under it, and markers in a subfolder map to a folder of the
 * same name under it. Only markers whose real file still exists and whose extension is uploading
 * or converting are returned. Converting entries also carry the server file ID parsed from the
 * marker name.
 */
using System.Collections.Generic;
using System.IO;

namespace PelteMex.Services
{
    internal class InProcessFiles
    {
        internal static List<InProcessFile> GetFiles()
        {
            return GetFilesInDirectory(ServiceHelpers.GetInProcessFilePath());
        }

        private static List<InProcessFile> GetFilesInDirectory(string filePath)
        {
            List<InProcessFile> files = new List<InProcessFile>();
            if (Directory.Exists(filePath))
            {
                var trackerFiles = Directory.GetFiles(filePath);
                foreach (var f in trackerFiles)
                {
                    string activityFileName = GetActivityFileName(f);
                    string fileDirectory = string.Empty;
                    // Only the last folder name is used, so a marker nested two levels deep still
                    // maps to a single folder under the online root.
                    if (Path.GetDirectoryName(f) == ServiceHelpers.GetInProcessFilePath())
                    {
                        fileDirectory = ServiceSettings.BmoRootOnlineDirectory;
                    }
                    else
                    {
                        DirectoryInfo di = new DirectoryInfo(Path.GetDirectoryName(f));
                        fileDirectory = Path.Combine(ServiceSettings.BmoRootOnlineDirectory, di.Name);
                    }

                    var info = new FileInfo(Path.Combine(fileDirectory, activityFileName));
                    if (info.Exists)
                    {
                        var inProcessFile = new InProcessFile();
                        inProcessFile.FileInfo = info;
                        // Download markers and markers with unknown extensions are left out of the
                        // result.
                        switch (Path.GetExtension(f).Replace(".", ""))
                        {
                            case "download":
                                //could deal with these but will me dealt with in a timeout scenario
                                break;
                            case "uploading":
                                inProcessFile.Status = UploadFileProcessStatus.Uploading;
                                files.Add(inProcessFile);
                                break;
                            case "converting":
                                inProcessFile.Status = UploadFileProcessStatus.Converting;
                                inProcessFile.FileID = GetFileID(f);
                                files.Add(inProcessFile);
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Recurses into every subfolder and appends its results after the files of this
                // folder.
                var directories = Directory.GetDirectories(filePath);
                foreach (string dir in directories)
                {
                    files.AddRange(GetFilesInDirectory(dir));
                }
            }

            return files;
        }

        private static string GetFileID(string fileName)
        {
            string fileID = string.Empty;
            string f = Path.GetFileNameWithoutExtension(fileName);
            // Expects the name to contain .bpf followed by a dot and the ID. For
            // report.bpf.abc123.converting, the name without extension is report.bpf.abc123, .bpf
            // is at index 6, and the ID starts at 11, giving abc123.
            int start = f.IndexOf(".bpf");
            return f.Substring(start + 5);
        }

        private static string GetActivityFileName(string fileName)
        {
            string f = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName).Replace(".", "");
            // Converting markers carry the file ID, which is removed together with its dot, so
            // report.bpf.abc123 becomes report.bpf. Uploading markers just lose their extension.
            if (ext == "converting")
            {
                string fileID = GetFileID(fileName);
                f = f.Replace(string.Format(".{0}", fileID), "");
            }

            return f;
        }
    }
}
