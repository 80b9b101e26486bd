/*
 * Data contracts for an activity listing: ActivityList wraps the activities array, and each
 * Activity keeps its timestamp in UTC while LastModifiedDate converts to and from local time on
 * every access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class ActivityList
    {
        [DataMember(Name = "activities")]
        public List<Activity> Activities { get; set; }
    }

    [DataContract]
    public class Activity
    {
        [DataMember(Name = "id")]
        public long ID { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "thumbnailUrl")]
        public string ThumbnailUrl { get; set; }

        [DataMember(Name = "lastUpdated")]
        public DateTime LastModifiedDateUtc { get; set; }
        
        [DataMember(Name = "parentFolderId")]
        public long ParentFolderID { get; set; }
        
        [DataMember(Name = "parentFolderName")]
        public string ParentFolderName { get; set; }

        /// <summary>
        /// [DefaultValue] only describes a default for serializers and designers; it does not
        /// assign State, so a new Activity starts at the enum's zero value.
        /// </summary>
        [DataMember]
        [DefaultValue(ActivityState.Online)]
        public ActivityState State { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail for the activity.
        /// </summary>
        public Image Thumbnail { get; set; }
        public string FullName { get; set; }
        public bool IsRecent { get; set; }
        /// <summary>
        /// Wraps LastModifiedDateUtc: reading returns local time, and writing a local time, such as
        /// one from File.GetLastWriteTime, stores its UTC equivalent.
        /// </summary>
        public DateTime LastModifiedDate
        {
            get
            {
                return LastModifiedDateUtc.ToLocalTime();
            }

            set
            {
                LastModifiedDateUtc = TimeZoneInfo.ConvertTime(value, TimeZoneInfo.Utc);
            }
        }
    }
}
