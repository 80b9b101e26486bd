/*
 * Holds the byte counts of an activity upload and derives a completion percentage from them.
 */
using System;

namespace PelteMex.Services
{
    public class ActivityUploadTransferProgressChangedEventArgs
    {
        public long Sent
        {
            get; set;
        }

        public long Total
        {
            get; set;
        }

        public decimal Progress
        {
            get
            {
                if (Total > 0)
                {
                    // Decimal division keeps the fraction, so Sent 50 of Total 200 gives 25; a
                    // zero Total returns 0 instead of dividing by zero.
                    return Sent / (decimal)Total * 100;
                }
                else
                {
                    return 0m;
                }
            }
        }
    }
}
