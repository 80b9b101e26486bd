/*
 * Maps the upload reply: the file and activity names, the file ID, and a list of links, each
 * giving a relation, a target and the HTTP method to use with it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class ActivityUploadResponse
    {
        [DataMember(Name = "fileName")]
        public string FileName { get; set; }

        [DataMember(Name = "activityName")]
        public string ActivityName { get; set; }

        [DataMember(Name = "fileId")]
        public string FileID { get; set; }

        [DataMember(Name = "links")]
        public List<ActivityUploadResponseLinks> Links { get; set; }
    }

    [DataContract]
    public class ActivityUploadResponseLinks
    {
        [DataMember(Name = "rel")]
        public string Rel { get; set; }

        [DataMember(Name = "href")]
        public string Href { get; set; }

        [DataMember(Name = "method")]
        public string Method { get; set; }
    }
}
