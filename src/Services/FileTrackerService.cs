/*
 * Keeps a process-wide, thread-safe map from file path to upload status, shared through the
 * Instance singleton.
 */
using System.Collections.Concurrent;

namespace PelteMex.Services
{
    /// <summary>
    /// FileTrackerService tracks uploaded files to help prevent repeated re-uploads
    /// </summary>
    public class FileTrackerService
    {
        public static FileTrackerService Instance { get; } = new FileTrackerService();
        private readonly ConcurrentDictionary<string, UploadFileProcessStatus> _fileStatus = new ConcurrentDictionary<string, UploadFileProcessStatus>();

        private FileTrackerService()
        { }

        public void SetFileStatus(string file, UploadFileProcessStatus status)
        {
            // For an existing key, the last write wins.
            _fileStatus.AddOrUpdate(file, status, (f, s) => { return status; });
        }

        public UploadFileProcessStatus GetFileStatus(string file)
        {
            if (_fileStatus.TryGetValue(file, out var status))
            {
                return status;
            }
            // Paths that were never set read as Complete, so an unknown file counts as not in
            // progress.
            return UploadFileProcessStatus.Complete;

        }
    }
}
