/*
 * A named service path, read from the JSON keys name and path.
 */
using Newtonsoft.Json;

namespace OBBETIX.Standard.RESTServices.Models
{
    public class EndPoint
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
