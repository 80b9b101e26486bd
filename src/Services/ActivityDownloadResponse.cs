/*
 * Holds a download status reply; progress, status and sasUri come from the payload, while
 * ReadyForDownload and Error have no data member and are set in code.
 */
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class ActivityDownloadResponse
    {
        [DataMember(Name = "progress")]
        public decimal Progress { get; set; }
        
        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "sasUri")]
        public string SasUri { get; set; }
        
        public bool ReadyForDownload { get; set; }
        public bool Error { get; set; }
    }
}
