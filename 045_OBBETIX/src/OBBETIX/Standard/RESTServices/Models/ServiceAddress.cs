/*
 * Discovery entry for one service: its name, the addresses it can be reached at and its named
 * endpoint paths.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBBETIX.Standard.RESTServices.Models
{
    public class ServiceAddress
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("addresses")]
        public List<string> Addresses { get; set; }

        [JsonProperty("endpoints")]
        public List<EndPoint> EndPoints { get; set; }
    }
}
