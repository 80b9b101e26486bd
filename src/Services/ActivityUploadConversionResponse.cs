/*
 * Reports a conversion step from the server, with Percent and Complete derived from the Task,
 * Value and Error fields.
 */
using System;
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class ActivityUploadConversionResponse
    {
        [DataMember(Name = "fileID")]
        public string FileID { get; set; }

        [DataMember(Name = "task")]
        public string Task { get; set; }
        
        [DataMember(Name = "message")]
        public string Message { get; set; }
        
        [DataMember(Name = "value")]
        public string Value { get; set; }
        
        [DataMember(Name = "error")]
        public Boolean Error { get; set; }

        [DataMember(Name = "received")]
        public string Received { get; set; }

        [DataMember(Name = "activityId")]
        public long? ActivityID { get; set; }

        public decimal Percent
        {
            get
            {
                // Convert.ToDecimal returns 0 for a null Value and throws FormatException for text
                // that is not a number under the current culture.
                return Convert.ToDecimal(Value);
            }
        }

        public bool Complete
        {
            get
            {
                // True on any error, or when Task is "Convert" and Value is exactly "100"; a value
                // such as "100.0" does not count.
                if ((!Error && Task == "Convert" && Value == "100") || Error)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
