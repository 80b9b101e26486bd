/*
 * Two data contracts: one links a user's SSO id to a site id, and the other links a site id to its
 * endpoint string.
 */
using System.Runtime.Serialization;

namespace PelteMex.Services
{
  [DataContract]
  public class UserToSiteInfo
  {
    [DataMember(Name = "id")]
    public string SSOGuid { get; internal  set; }

    [DataMember(Name = "siteID")]
    public long? SiteId { get; internal set; }
  }

  [DataContract]
  public class UserSiteInfoEndpoint
  {
    [DataMember(Name = "id")]
    public  long? SiteId { get; internal set; }

    [DataMember(Name = "endpoint")]
    public string SiteEndpoint { get; internal set; }
  }
}
