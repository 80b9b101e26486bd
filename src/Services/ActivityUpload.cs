/*
 * Carries the upload metadata; ActivityService sends a set ActivityID as a PUT to that activity
 * and adds folderId to the form only when FolderID has a value.
 */
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class ActivityUpload
    {
        [DataMember(Name = "activityId")]
        public long? ActivityID { get; set; }
        [DataMember(Name = "folderId")]
        public long? FolderID { get; set; }
        [DataMember(Name = "fileId")]
        public string FileID { get; set; }
        [DataMember(Name = "clientId")]
        public string ClientID { get; set; }
        [DataMember(Name = "activityName")]
        public string ActivityName { get; set; }
    }
}
