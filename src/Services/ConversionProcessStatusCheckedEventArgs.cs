/*
 * Public fields reporting a conversion's progress for one download activity, with its status text,
 * percentage and completion flag.
 */
using System;

namespace PelteMex.Services
{
    public class ConversionProcessStatusCheckedEventArgs : EventArgs
    {
        public long DownloadActivityID;
        public string UploadFileName;
        public string UploadFilePath;
        public string Status;
        public bool Complete;
        public decimal Percent;
        public long? UploadNewActivityID;
    }
}
