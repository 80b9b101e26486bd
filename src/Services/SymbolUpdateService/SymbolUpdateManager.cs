/*
 * Keeps a local symbol library versioned through a JSON metadata file in the library folder, and
 * fetches and installs newer library packages. The constructor loads that file, creating a zeroed
 * one if absent, into a SymbolLibraryVersionInfo held for the manager's lifetime. A download asks
 * the update service for the latest version, streams the zip to a temp file and records its path
 * and version as a pending update. A later ApplyDownloadedSymbolUpdate call unzips it over the
 * library and promotes the pending version to current. Every change to the version record is
 * written to disk at once, so a pending update survives a restart. IsBusy, bCancel and
 * ActiveRequest are shared by the download, CancelUpdateDownload and IsDownloading.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using PelteMex.AppManager;

namespace PelteMex.Services.SymbolUpdateService
{
    /// <summary>
    /// JSON record of the installed library version and any pending downloaded update; the
    /// DataMember names are the keys in the file on disk, so renaming them changes the file format.
    /// </summary>
    [DataContract]
    class SymbolLibraryVersionInfo
    {
        /// <summary>
        /// Written into MetadataFileVersion when a new metadata file is created.
        /// </summary>
        public const int CurrentMetadataFileVersion = 1;
        [DataMember(Name = "MetadataInfoVersion")]
        public int MetadataFileVersion { get; internal set; }
        [DataMember(Name = "MajorVersion")]
        public int MajorVersion { get; set; }
        [DataMember(Name = "MinorVersion")]
        public int MinorVersion { get; set; }
        [DataMember(Name = "MajorRevision")]
        public int MajorRevision { get; set; }
        [DataMember(Name = "MinorRevision")]
        public int MinorRevision { get; set; }
        /// <summary>
        /// True between a finished download and its application; while set, CheckForSymbolUpdates
        /// reports no update and CheckForAndDownloadSymbolUpdates skips downloading.
        /// </summary>
        [DataMember(Name = "HasUpdateToApply")]
        public bool HasUpdateToApply { get; set; }
        /// <summary>
        /// Temp zip path set by SetUpdateFlags; an empty string when nothing is pending.
        /// </summary>
        [DataMember(Name = "UpdateToApplyFilePath")]
        public string UpdateToApplyFilePath { get; set; }
        [DataMember(Name = "UpdateMajorVersion")]
        public int UpdateMajorVersion { get; set; }
        [DataMember(Name = "UpdateMinorVersion")]
        public int UpdateMinorVersion { get; set; }
        [DataMember(Name = "UpdateMajorRevision")]
        public int UpdateMajorRevision { get; set; }
        [DataMember(Name = "UpdateMinorRevision")]
        public int UpdateMinorRevision { get; set; }

        public bool IsLatestVersion(SoftwareUpdateResponse softwareUpdateInfo)
        {
            return CompareCurrentVersionToSoftwareUpdateResponse(softwareUpdateInfo) >= 0;
        }

        /// <summary>
        /// Compares component by component, major first, and returns at the first difference, so a
        /// lower part only counts when every higher part matches; a positive result means the
        /// installed version is newer. Throws ArgumentException on null.
        /// </summary>
        private int CompareCurrentVersionToSoftwareUpdateResponse(SoftwareUpdateResponse softwareUpdateInfo)
        {
            if (softwareUpdateInfo == null)
            {
                throw new ArgumentException("softwareUpdateInfo is not set!");
            }

            if (softwareUpdateInfo.MajorVersion != MajorVersion)
            {
                return MajorVersion.CompareTo(softwareUpdateInfo.MajorVersion);
            }
            if (softwareUpdateInfo.MinorVersion != MinorVersion)
            {
                return MinorVersion.CompareTo(softwareUpdateInfo.MinorVersion);
            }
            if (softwareUpdateInfo.MajorRevision != MajorRevision)
            {
                return MajorRevision.CompareTo(softwareUpdateInfo.MajorRevision);
            }
            if (softwareUpdateInfo.MinorRevision != MinorRevision)
            {
                return MinorRevision.CompareTo(softwareUpdateInfo.MinorRevision);
            }

            return 0;
        }
    }

    public class SymbolUpdateManager
    {
        private AppMngr _appMngr;
        /// <summary>
        /// Optional sink for download progress; when null, ReportProgress sends nothing.
        /// </summary>
        public IProgress<SymbolUpdateProgressReport> Progress;
        private SymbolLibraryVersionInfo _symbolLibraryVersionInfo;
        private string SymbolLibraryDirectory = string.Empty;
        private const string SymbolLibraryInfoFilename = "SymbolVersionInfo.json";
        /// <summary>
        /// Set by CancelUpdateDownload and checked after each read in the download loop; reset at
        /// the start of every download.
        /// </summary>
        private bool bCancel = false;
        /// <summary>
        /// The request currently streaming, kept so CancelUpdateDownload can abort it; cleared
        /// whenever a download ends.
        /// </summary>
        private HttpWebRequest ActiveRequest = null;
        /// <summary>
        /// Stops a second download from starting while one runs; exposed as IsDownloading.
        /// </summary>
        private bool IsBusy = false;

        /// <summary>
        /// Throws FileNotFoundException when the folder is missing; otherwise loads or creates the
        /// metadata file, so construction does file I/O.
        /// </summary>
        public SymbolUpdateManager(string symbolLibraryDirectory, AppMngr appMngr)
        {
            if(!Directory.Exists(symbolLibraryDirectory))
            {
                throw new FileNotFoundException($"The folder: {symbolLibraryDirectory} Does Not Exist!");
            }

            SymbolLibraryDirectory = symbolLibraryDirectory;
            _appMngr = appMngr;

            // When the file is missing, CreateNewSymbolLibraryVersionInfo has already set the
            // field; this assignment then replaces it with the record read back from disk.
            _symbolLibraryVersionInfo = LoadSymbolLibraryVersionInfo();
        }

        /// <summary>
        /// Installs a pending downloaded zip and returns at once when none is pending; a pending
        /// path that is empty or no longer exists only clears the pending flags.
        /// </summary>
        public void ApplyDownloadedSymbolUpdate()
        {
            if (_symbolLibraryVersionInfo == null)
            {
                throw new ArgumentNullException("An error occured where the SymbolLibraryVersionInfo file was not loaded.");
            }

            if(!_symbolLibraryVersionInfo.HasUpdateToApply)
            {
                return;
            }

            if (string.IsNullOrEmpty(_symbolLibraryVersionInfo.UpdateToApplyFilePath) || !File.Exists(_symbolLibraryVersionInfo.UpdateToApplyFilePath))
            {
                ClearUpdateFlags();
                return;
            }

            try
            {
                // A fresh random folder under the temp directory keeps ExtractToDirectory from
                // meeting existing files, which would make it throw.
                var extractionPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(extractionPath);
                ZipFile.ExtractToDirectory(_symbolLibraryVersionInfo.UpdateToApplyFilePath, extractionPath);
                // Only top-level files are copied, by name, into the library; folders inside the
                // zip are not enumerated.
                var files = new DirectoryInfo(extractionPath).EnumerateFiles();
                foreach(var file in files)
                {
                    var symbolFile = new FileInfo(Path.Combine(SymbolLibraryDirectory, file.Name));
                    // file.CopyTo() copies over the old file. 
                    if (symbolFile.Exists)
                    {
                        // overwrite the file 
                        file.CopyTo(Path.Combine(SymbolLibraryDirectory, file.Name), true);
                    }
                    else
                    {
                        file.CopyTo(Path.Combine(SymbolLibraryDirectory, file.Name), true);
                    }

                }
                // Promotes the pending version to current and then clears the pending fields,
                // saving the file each time.
                ApplyUpdateFlags();
            }
            catch (Exception ex)
            {
                // Any extraction or copy failure drops the pending update instead of retrying; the
                // recorded library version stays unchanged, while files already copied remain in
                // the library.
                Console.WriteLine($"Error unzipping cached symbol update file: {ex.Message}");
                ClearUpdateFlags();
            }
        }

        /// <summary>
        /// Synchronous query: true only when the service answered, offers a newer version and no
        /// downloaded update is already waiting; a failed query yields false.
        /// </summary>
        public bool CheckForSymbolUpdates()
        {
            var updateInfoResponse = CheckForSymbolUpdate();
            if (updateInfoResponse != null && !_symbolLibraryVersionInfo.IsLatestVersion(updateInfoResponse) && !_symbolLibraryVersionInfo.HasUpdateToApply)
                {
                return true;
                }
            return false;
        }

        /// <summary>
        /// Queries the service on the calling thread, then runs the version check and download on
        /// the thread pool.
        /// </summary>
        public async Task CheckForAndDownloadSymbolUpdates()
        {
            var updateInfoResponse = CheckForSymbolUpdate();

            await Task.Run(async () =>
            {
                // A failed query still reaches DownloadLatestSoftwareVersion, which then only
                // reports a finished, unsuccessful job to Progress.
                if (updateInfoResponse == null)
                {
                    await DownloadLatestSoftwareVersion(updateInfoResponse);
                    return;
                }

                if (!_symbolLibraryVersionInfo.IsLatestVersion(updateInfoResponse) && !_symbolLibraryVersionInfo.HasUpdateToApply)
                {
                    await DownloadLatestSoftwareVersion(updateInfoResponse);
                }
            });
        }

        /// <summary>
        /// Sets the flag checked by the read loop and aborts any request in flight; the aborted
        /// GetResponse or Read then throws, and the catch in DownloadLatestSoftwareVersion reports
        /// the cancel.
        /// </summary>
        public void CancelUpdateDownload()
        {
            bCancel = true;
            if (ActiveRequest != null)
            {
                ActiveRequest.Abort();
            }
        }

        public bool IsDownloading { get { return IsBusy; } }

        /// <summary>
        /// Overwrites the metadata file with the in-memory record; FileMode.Create truncates any
        /// older content first.
        /// </summary>
        private void SaveSymbolLibraryVersionInfo()
        {
            FileStream file = File.Open(SymboLibraryFilePath, FileMode.Create, FileAccess.ReadWrite);
            if (file == null)
                return;

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SymbolLibraryVersionInfo));
            serializer.WriteObject(file, _symbolLibraryVersionInfo);
            file.Close();
            
        }

        /// <summary>
        /// Writes a default file first when none exists and throws FileLoadException if that fails,
        /// then deserializes whatever is on disk.
        /// </summary>
        private SymbolLibraryVersionInfo LoadSymbolLibraryVersionInfo()
        {
            if(!File.Exists(SymboLibraryFilePath))
            {
                if(!CreateNewSymbolLibraryVersionInfo())
                {
                    throw new FileLoadException($"Could Not Load or Create a SymbolVersionInfo file at: {SymboLibraryFilePath}");
                }
            }
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(SymbolLibraryVersionInfo));
            FileStream file = File.Open(SymboLibraryFilePath, FileMode.Open, FileAccess.ReadWrite);
            var symbolLibraryVersionInfo = (SymbolLibraryVersionInfo)serializer.ReadObject(file);
            file.Close();
            return symbolLibraryVersionInfo;
        }

        private bool CreateNewSymbolLibraryVersionInfo()
        {
            try
            {
                _symbolLibraryVersionInfo = new SymbolLibraryVersionInfo()
                    {
                        MetadataFileVersion = SymbolLibraryVersionInfo.CurrentMetadataFileVersion,
                        MajorVersion = 0,
                        MinorVersion = 0,
                        MajorRevision = 0,
                        MinorRevision = 0,
                        UpdateMajorVersion = 0,
                        UpdateMinorVersion = 0,
                        UpdateMajorRevision = 0,
                        UpdateMinorRevision = 0,
                        HasUpdateToApply = false,
                        UpdateToApplyFilePath = string.Empty
                    };

                SaveSymbolLibraryVersionInfo();

                return true;
            }
            catch(Exception ex)
            {
                Console.WriteLine($"Exception at CreateNewSymbolLibraryVersionInfo: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Records the downloaded zip and its version as pending and saves; the current version
        /// fields stay untouched until ApplyUpdateFlags.
        /// </summary>
        private void SetUpdateFlags(string tempFile, SoftwareUpdateResponse updateInfoResponse)
        {
            _symbolLibraryVersionInfo.UpdateMajorVersion = updateInfoResponse.MajorVersion;
            _symbolLibraryVersionInfo.UpdateMinorVersion = updateInfoResponse.MinorVersion;
            _symbolLibraryVersionInfo.UpdateMajorRevision = updateInfoResponse.MajorRevision;
            _symbolLibraryVersionInfo.UpdateMinorRevision = updateInfoResponse.MinorRevision;
            _symbolLibraryVersionInfo.UpdateToApplyFilePath = tempFile;
            _symbolLibraryVersionInfo.HasUpdateToApply = true;

            SaveSymbolLibraryVersionInfo();
        }

        /// <summary>
        /// The pending version must be copied into the current fields before ClearUpdateFlags
        /// zeroes it; both steps are saved.
        /// </summary>
        private void ApplyUpdateFlags()
        {
            _symbolLibraryVersionInfo.MajorVersion = _symbolLibraryVersionInfo.UpdateMajorVersion;
            _symbolLibraryVersionInfo.MinorVersion = _symbolLibraryVersionInfo.UpdateMinorVersion;
            _symbolLibraryVersionInfo.MajorRevision = _symbolLibraryVersionInfo.UpdateMajorRevision;
            _symbolLibraryVersionInfo.MinorRevision = _symbolLibraryVersionInfo.UpdateMinorRevision;

            SaveSymbolLibraryVersionInfo();

            ClearUpdateFlags();
        }

        /// <summary>
        /// Resets every pending field, empties the path and saves.
        /// </summary>
        private void ClearUpdateFlags()
        {
            _symbolLibraryVersionInfo.UpdateToApplyFilePath = string.Empty;
            _symbolLibraryVersionInfo.HasUpdateToApply = false;
            _symbolLibraryVersionInfo.UpdateMajorVersion = 0;
            _symbolLibraryVersionInfo.UpdateMinorVersion = 0;
            _symbolLibraryVersionInfo.UpdateMajorRevision = 0;
            _symbolLibraryVersionInfo.UpdateMinorRevision = 0;

            SaveSymbolLibraryVersionInfo();
        }

        /// <summary>
        /// Asks the update service for the latest symbol version with the fixed culture string
        /// en-us; any exception is logged and becomes null, which both callers treat as no update.
        /// </summary>
        private SoftwareUpdateResponse CheckForSymbolUpdate()
        {
            try
            {
                var updateInfoRequest = new RequestSoftwareUpdatedVersion(_appMngr);
                return updateInfoRequest.RequestLatestSymbolUpdateVersion("en-us");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Streams the package to a temp file and marks it pending; returns at once if a download
        /// is already running, and reports each outcome through ReportProgress with JobFinished
        /// set.
        /// </summary>
        private async Task DownloadLatestSoftwareVersion(SoftwareUpdateResponse updateInfoResponse)
        {
            if (IsBusy)
                return;

            // Just in case.
            bCancel = false;

            FileStream zipFileStream = null;
            if (updateInfoResponse == null)
            {
                ReportProgress(0, true, false);
                return;
            }

            try
            {
                IsBusy = true;

                // GetTempFileName creates an empty file at a unique path; deleting it and
                // reopening with FileMode.Create gives a fresh stream at that path.
                string tempFile = Path.GetTempFileName();
                if (File.Exists(tempFile))
                    File.Delete(tempFile);

                zipFileStream = File.Open(tempFile, FileMode.Create);

                ActiveRequest = (HttpWebRequest)WebRequest.Create(updateInfoResponse.LatestProductDownloadURL);
                // Both timeouts are in milliseconds: 15 seconds to obtain the response and 30
                // seconds for each read from the response stream.
                ActiveRequest.Timeout = 15000;
                ActiveRequest.ReadWriteTimeout = 30000;
                ActiveRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                // The blocking GetResponse and read loop run on a pool thread, sharing
                // zipFileStream, ActiveRequest and bCancel with this method and
                // CancelUpdateDownload.
                await Task.Run(() =>
                {
                    using (HttpWebResponse response = (HttpWebResponse)ActiveRequest.GetResponse())
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        // Reads in 64-byte chunks and stops when a Read returns 0 at the end of
                        // the stream or bCancel is set.
                        byte[] buff = new byte[64];

                        while (true)
                        {
                            int packetSize = responseStream.Read(buff, 0, 64);
                            if (packetSize <= 0 || bCancel)
                                break;
                            
                            zipFileStream.Write(buff, 0, packetSize);
                            // Percent is bytes written over ContentLength, capped at 100; e.g.
                            // 3,200 of 12,800 bytes gives 25. A response without a length reports
                            // -1 here, so no progress is sent.
                            if (response.ContentLength > 0)
                                ReportProgress(Math.Min(100, (int)(zipFileStream.Length * 100d / response.ContentLength)), false, true);
                        }
                    }
                });

                // A cancel seen by the loop closes the partial zip without setting pending flags
                // and reports a cancelled, unsuccessful finish.
                if (bCancel)
                {
                    // Job is finished...
                    ActiveRequest = null;
                    zipFileStream.Close();
                    ReportProgress(0, true, false, canceled: true);
                    IsBusy = false;
                    return;
                }

                ActiveRequest = null;

                zipFileStream.Close();


                // Only a complete download becomes the pending update, and it is saved so it
                // survives a restart.
                SetUpdateFlags(tempFile, updateInfoResponse);

                //  Download Complete
                ReportProgress(0, true, true);

                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Failures, including an Abort from CancelUpdateDownload, report an unsuccessful
                // finish with canceled taken from bCancel, then clear any pending update.
                ActiveRequest = null;

                if (zipFileStream != null)
                    zipFileStream.Close();

                ReportProgress(0, true, false, canceled: bCancel);
                Console.WriteLine($"Error downloading symbol update file: {ex.Message}");
                ClearUpdateFlags();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Path of the metadata file inside the library folder.
        /// </summary>
        private string SymboLibraryFilePath { get { return Path.Combine(SymbolLibraryDirectory, SymbolLibraryInfoFilename); } }



        /// <summary>
        /// Builds one report per call and sends it only when Progress is set.
        /// </summary>
        private void ReportProgress(int percent, bool jobFinished, bool success, bool canceled = false, string Message = null)
        {
            if (Progress != null)
            {
                Progress.Report(new SymbolUpdateProgressReport()
                {
                    Percent = percent,
                    JobFinished = jobFinished,
                    Success = success,
                    Canceled = canceled,
                    Message = Message
                });
            }
        }
    }

    /// <summary>
    /// Progress snapshot: in-progress chunks carry JobFinished false with Success true, while every
    /// finishing report carries Percent 0.
    /// </summary>
    public struct SymbolUpdateProgressReport
    {
        public int Percent;
        public bool JobFinished;
        public bool Success;
        public bool Canceled;
        public string Message;
    }
}
