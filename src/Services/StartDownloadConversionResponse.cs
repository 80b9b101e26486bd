/*
 * Maps the payload's id field into ActivityID as an int.
 */
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class StartDownloadConversionResponse
    {
        [DataMember(Name = "id")]
        public int ActivityID { get; set; }
    }
}
