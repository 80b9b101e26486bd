/*
 * Public fields describing how a conversion process ended: the activity IDs, the upload file name
 * and path, the SAS URL, and error details.
 */
using System;
using System.Net;

namespace PelteMex.Services
{
    public class ConversionProcessCompletedEventArgs : EventArgs
    {
        public long DownloadActivityID;
        public string UploadFileName;
        public string UploadFilePath;
        public bool Cancelled;
        public bool Error;
        public string SasUrl;
        public string ErrorMessage;
        public HttpStatusCode? ErrorCode;
        public long? UploadNewActivityID;
    }
}
