/*
 * Carries progress data for blob transfers: byte counts and a transfer speed on top of the
 * standard percentage, from which an estimated time remaining is derived.
 */
using System;
using System.ComponentModel;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;

namespace PelteMex.Services
{
    #region BlobTransferProgressChangedEventArgs

    public class BlobTransferProgressChangedEventArgs : ProgressChangedEventArgs
    {
        private long m_BytesSent;
        private long m_TotalBytesToSend;
        private double m_Speed;

        public long BytesSent
        {
            get { return m_BytesSent; }
        }
        public long TotalBytesToSend
        {
            get { return m_TotalBytesToSend; }
        }
        public double Speed
        {
            get { return m_Speed; }
        }

        public TimeSpan TimeRemaining
        {
            // Divides the remaining bytes by the speed, using 1 when the speed is zero, and
            // truncates to whole seconds. For example, 5,000,000 bytes left at 250,000 gives 20
            // seconds, so Speed is treated as bytes per second.
            get { return new TimeSpan(0, 0, (int)((TotalBytesToSend - m_BytesSent) / (m_Speed == 0 ? 1 : m_Speed))); }
        }

        public BlobTransferProgressChangedEventArgs(long BytesSent, long TotalBytesToSend, int progressPercentage, double Speed, object userState)
            : base(progressPercentage, userState)
        {
            m_BytesSent = BytesSent;
            m_TotalBytesToSend = TotalBytesToSend;
            m_Speed = Speed;
        }
    }
    #endregion
}
