/*
 * A data contract for single sign-on identity claims; SsoGuid comes from the "sub" key and Email
 * from the "name" key.
 */
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class UserSSOAuthInfo
    {
        [DataMember(Name = "sub")]
        public string SsoGuid { get; internal set; }

        [DataMember(Name = "given_name")]
        public string FirstName { get; internal set; }

        [DataMember(Name = "family_name")]
        public string LastName { get; internal set; }

        [DataMember(Name = "name")]
        public string Email { get; internal set; }
    }
}
