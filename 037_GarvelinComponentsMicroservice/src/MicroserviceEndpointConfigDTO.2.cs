/*
 * Data contract for one named endpoint path inside a microservice's discovery entry.
 */
using System.Runtime.Serialization;

namespace Garvelin.Components.Microservice
{
    [DataContract]
    public class MicroserviceEndpointConfigDTO
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }
    }
}
