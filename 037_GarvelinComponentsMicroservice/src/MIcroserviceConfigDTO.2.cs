/*
 * Data contract for one microservice entry as serialized by discovery, with its name, host
 * addresses and named endpoint paths.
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

        /// <summary>
        /// Only the first address is used when this is translated.
        /// </summary>
        [DataMember(Name = "addresses")]
        public List<string> Addresses { get; set; }

        [DataMember(Name = "endpoints")]
        public List<MicroserviceEndpointConfigDTO> Endpoints { get; set; }
    }
}
