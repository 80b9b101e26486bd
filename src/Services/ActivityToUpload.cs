/*
 * Pairs an activity with its local file; LastModifiedDate reads through Activity, which must be
 * set before it is read.
 */
using System;
using System.IO;

namespace PelteMex.Services
{
    public class ActivityToUpload
    {
        public Activity Activity { get; set; }
        public FileInfo ActivityFileInfo { get; set; }

        public DateTime LastModifiedDate
        {
            get
            {
                return Activity.LastModifiedDate;
            }
        }
    }
}
