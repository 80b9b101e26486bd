/*
 * A data contract for a user profile read from JSON, mapping keys such as bmo_id and first_name
 * onto properties. The setters are internal, so only this assembly fills them in. IsAdmin and
 * LastLogin are kept as text, not as a bool or a date.
 */
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class UserInfo
    {
        /// <summary>
        /// Being nullable, a null bmo_id deserializes to null.
        /// </summary>
        [DataMember(Name = "bmo_id")]
        public long? BmoUserId { get; internal set; }

        [DataMember(Name = "login")]
        public string LoginName { get; internal set; }

        [DataMember(Name = "first_name")]
        public string FirstName { get; internal set; }

        [DataMember(Name = "last_name")]
        public string LastName { get; internal set; }

        [DataMember(Name = "last_login")]
        public string LastLogin { get; internal set; }

        [DataMember(Name = "email")]
        public string EMail { get; internal set; }

        [DataMember(Name = "isAdmin")]
        public string IsAdmin { get; internal set; }

        [DataMember(Name = "organization")]
        public string Organization { get; internal set; }

        [DataMember(Name = "occupation")]
        public string Occupation { get; internal set; }

    }
}
