/*
 * Data contract for one endpoint: its name and the path appended to the service's base URL.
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
