/*
 * Wraps the softwareVersionInfos array; the property is named Activities, though it holds software
 * version entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class SoftwareUpdateResponseList
    {
        [DataMember(Name = "softwareVersionInfos")]
        public List<SoftwareUpdateResponse> Activities { get; set; }
    }
}
