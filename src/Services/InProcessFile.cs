/*
 * Internal record tying a file to its upload process status and file ID.
 */
using System.IO;

namespace PelteMex.Services
{
    internal class InProcessFile
    {
        internal FileInfo FileInfo { get; set; }
        internal UploadFileProcessStatus Status { get; set; }
        internal string FileID { get; set; }
    }
}
