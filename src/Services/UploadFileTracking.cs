/*
 * Tracks one file's upload through marker files on disk and the shared FileTrackerService status.
 * UploadStarted writes a name.uploading marker and sets Uploading. UploadComplete turns that
 * marker into name.fileID.converting and moves the status to Converting. UploadConversionComplete
 * or UploadConversionFailure deletes the marker and sets Complete. Every member first calls Init,
 * which resolves the marker folder and reloads the status from any markers present, so the state
 * can be recovered from disk; InProcessFiles reads these same markers back.
 */
using System;
using System.IO;
using System.Linq;

namespace PelteMex.Services
{
    public class UploadFileTracking
    {
        private string fileName;
        private string filePath;
        private string fileFullPath;
        /// <summary>
        /// Set by Init on every call from the folder of filePath, so it has no value before Init
        /// runs.
        /// </summary>
        private string inProcessPath;

        public UploadFileTracking(string fileName, string filePath)
        {
            this.fileName = fileName;
            this.filePath = filePath;
            // Key for the FileTrackerService status, built once from the constructor arguments.
            this.fileFullPath = Path.Combine(filePath, fileName);
        }

        public bool InProcess
        {
            get
            {
                // Returns false when the file name is empty, since Init then fails.
                if (!Init())
                    return false;

                return UploadInProgress || ConversionInProcess;
            }
        }

        public bool UploadInProgress
        {
            get
            {
                if (!Init())
                    return false;

                var status = FileTrackerService.Instance.GetFileStatus(fileFullPath);
                return status == UploadFileProcessStatus.Uploading;
            }
        }

        public bool ConversionInProcess
        {
            get
            {
                if (!Init())
                    return false;

                var status = FileTrackerService.Instance.GetFileStatus(fileFullPath);
                return status == UploadFileProcessStatus.Converting;
            }
        }

        public void UploadStarted()
        {
            if (!Init())
                return;

            FileTrackerService.Instance.SetFileStatus(fileFullPath, UploadFileProcessStatus.Uploading);
            // OpenOrCreate with an immediately disposed stream ensures an empty marker file
            // exists; an existing marker is left in place.
            using (var _ = File.Open(Path.Combine(this.inProcessPath, string.Format("{0}.{1}", this.fileName, "uploading")), FileMode.OpenOrCreate, FileAccess.Write)) { }
        }

        public void UploadComplete(string fileID)
        {
            if (!Init())
                return;
            
            // Status moves to Converting only from Uploading; any other status is left as it is.
            if (FileTrackerService.Instance.GetFileStatus(fileFullPath) == UploadFileProcessStatus.Uploading)
                FileTrackerService.Instance.SetFileStatus(fileFullPath, UploadFileProcessStatus.Converting);
            // An existing uploading marker is renamed to the converting marker. Without one, the
            // converting marker is created directly; for example, report.bpf with ID abc123 gives
            // report.bpf.abc123.converting.
            if (UploadTrackingFileExists())
                File.Move(Path.Combine(this.inProcessPath, string.Format("{0}.{1}", this.fileName, "uploading")), Path.Combine(this.inProcessPath, string.Format("{0}.{1}.{2}", this.fileName, fileID, "converting")));
            else
            {
                using (var _ = File.Open(Path.Combine(this.inProcessPath, string.Format("{0}.{1}.{2}", this.fileName, fileID, "converting")), FileMode.OpenOrCreate, FileAccess.Write)) { }
            }
        }

        public void RenameConversionTrackingFile(string fileID, string newFileName)
        {
            if (!Init())
                return;

            // Renames the converting marker to the new file name, or creates it under that name,
            // then updates fileName so later marker paths use it.
            if (ConversionTrackingFileExists())
                File.Move(
                    Path.Combine(this.inProcessPath, string.Format("{0}.{1}.{2}", this.fileName, fileID, "converting")),
                    Path.Combine(this.inProcessPath, string.Format("{0}.{1}.{2}", newFileName, fileID, "converting"))
                    );
            else
            {
                using (var _ = File.Open(Path.Combine(this.inProcessPath, string.Format("{0}.{1}.{2}", newFileName, fileID, "converting")), FileMode.OpenOrCreate, FileAccess.Write)) { }
            }
            this.fileName = newFileName;
        }

        public void UploadConversionFailure(string fileID)
        {
            if (!Init())
                return;

            // Failure and completion both end at Complete and remove the marker, so the file no
            // longer shows as in process.
            if (FileTrackerService.Instance.GetFileStatus(fileFullPath) == UploadFileProcessStatus.Converting)
                FileTrackerService.Instance.SetFileStatus(fileFullPath, UploadFileProcessStatus.Complete);
            // The existence check matches by prefix, and File.Delete does not throw when the exact
            // name built here is missing.
            if (ConversionTrackingFileExists())
                File.Delete(Path.Combine(this.inProcessPath, string.Format("{0}.{1}.{2}", this.fileName, fileID, "converting")));
        }

        public void UploadConversionComplete(string fileID)
        {
            if (!Init())
                return;

            if (FileTrackerService.Instance.GetFileStatus(fileFullPath) == UploadFileProcessStatus.Converting)
                FileTrackerService.Instance.SetFileStatus(fileFullPath, UploadFileProcessStatus.Complete);
            if (ConversionTrackingFileExists())
                File.Delete(Path.Combine(this.inProcessPath, string.Format("{0}.{1}.{2}", this.fileName, fileID, "converting")));
        }

        private bool Init()
        {
            bool success = true;

            // With an empty file name, every public member does nothing or returns false.
            if (String.IsNullOrEmpty(this.fileName))
                return false;

            inProcessPath = ServiceHelpers.GetInProcessFilePath();
            InitDirectory(inProcessPath);

            DirectoryInfo fdi = new DirectoryInfo(filePath);
            DirectoryInfo soDI = new DirectoryInfo(ServiceSettings.BmoRootOnlineDirectory);
            // Files outside the online root folder get markers in a subfolder named after their
            // folder, matching how InProcessFiles maps subfolders back. Only folder names are
            // compared, not full paths.
            if (fdi.Name != soDI.Name)
            {
                inProcessPath = Path.Combine(inProcessPath, fdi.Name);
                InitDirectory(inProcessPath);    
            }
            
            // Markers present on disk set the status. Converting is checked second, so it wins
            // when both markers exist.
            if (UploadTrackingFileExists())
                FileTrackerService.Instance.SetFileStatus(fileFullPath, UploadFileProcessStatus.Uploading);
            if (ConversionTrackingFileExists())
                FileTrackerService.Instance.SetFileStatus(fileFullPath, UploadFileProcessStatus.Converting);

            return success;
        }

        private void InitDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }

        private bool UploadTrackingFileExists()
        {
            if (File.Exists(Path.Combine(inProcessPath, string.Format("{0}.{1}", fileName, "uploading"))))
                return true;
            else
                return false;
        }

        private bool ConversionTrackingFileExists()
        {
            // Matches any marker file that starts with this file name and ends with the converting suffix.
            return Directory.GetFiles(inProcessPath).Where(f => Path.GetFileName(f).StartsWith(fileName) && Path.GetFileName(f).EndsWith(".converting")).Any();
        }
    }
}
