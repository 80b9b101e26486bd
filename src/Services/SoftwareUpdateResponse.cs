/*
 * Maps one product version entry: identity, culture, download URL and four version numbers. Error
 * has no data member, so it is set in code rather than read from the payload.
 */
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class SoftwareUpdateResponse
    {
        [DataMember(Name = "productID")]
        public int ProductID { get; set; }

        [DataMember(Name = "productName")]
        public string ProductName { get; set; }

        [DataMember(Name = "cultureCode")]
        public string CultureCode { get; set; }

        [DataMember(Name = "latestProductDownloadURL")]
        public string LatestProductDownloadURL { get; set; }

        /// <summary>
        /// The four parts together form the version: major and minor version, then major and minor
        /// revision.
        /// </summary>
        [DataMember(Name = "majorVersion")]
        public int MajorVersion { get; set; }

        [DataMember(Name = "minorVersion")]
        public int MinorVersion { get; set; }

        [DataMember(Name = "majorRevision")]
        public int MajorRevision{ get; set; }

        [DataMember(Name = "minorRevision")]
        public int MinorRevision { get; set; }
        public bool Error { get; set; }

    }
}
