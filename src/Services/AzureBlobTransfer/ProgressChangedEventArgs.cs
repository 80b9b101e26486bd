/*
 * Event arguments carrying a count of bytes read so far and a total length; both are set by the
 * constructor and stay writable through their properties.
 */
namespace PelteMex.Services.AzureBlobTransfer
{
    using System;

    internal class ProgressChangedEventArgs : EventArgs
    {
        private long bytesRead;
        public ProgressChangedEventArgs(long bytesRead, long totalLength)
        {
            this.bytesRead = bytesRead;
            this.totalLength = totalLength;
        }
        public long BytesRead { get { return bytesRead; } set { bytesRead = value; } }
        private long totalLength;
        public long TotalLength { get { return totalLength; } set { totalLength = value; } }
    }
}
