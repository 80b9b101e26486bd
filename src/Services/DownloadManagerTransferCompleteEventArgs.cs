/*
 * Identifies which download activity finished its transfer.
 */
using System;

namespace PelteMex.Services
{
    internal class DownloadManagerTransferCompleteEventArgs : EventArgs
    {
        internal long DownloadActivityID;
    }
}
