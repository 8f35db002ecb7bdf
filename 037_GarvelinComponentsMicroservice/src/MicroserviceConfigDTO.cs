/*
 * Data contract for one entry of the discovery service's JSON list: a name, its addresses and its
 * endpoints.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Garvelin.Components.Microservice
{
    [DataContract]
    public class MicroserviceConfigDTO
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
        
        [DataMember(Name = "addresses")]
        public List<string> Addresses { get; set; }
        
        [DataMember(Name = "endpoints")]
        public List<MicroserviceEndpointConfigDTO> Endpoints { get; set; }
    }
}
