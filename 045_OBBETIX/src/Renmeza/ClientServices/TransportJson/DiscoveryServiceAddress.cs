/*
 * Describes a service as returned by discovery: its name, the addresses it listens on, and named
 * endpoints that each map to a relative path. The DataMember attributes map each property to its
 * lowercase JSON key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Renmeza.ClientServices.TransportJson
{
  [DataContract]
  public class DiscoveryServiceAddress
  {
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "addresses")]
    public List<string> Addresses { get; set; }

    [DataMember(Name = "endpoints")]
    public List<DiscoveryEndPoint> Endpoints { get; set; }
  }

  [DataContract]
  public class DiscoveryEndPoint
  {
    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "path")]
    public string Path { get; set; }
  }
}
