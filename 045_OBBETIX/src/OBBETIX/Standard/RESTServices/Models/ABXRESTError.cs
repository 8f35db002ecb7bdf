/*
 * Error reply from a REST service: an ABXRESTErrorCode and a message, read from the JSON keys code
 * and message.
 */
using OBBETIX.Standard.RESTServices.Models.Enums;
using Newtonsoft.Json;

namespace OBBETIX.Standard.RESTServices.Models
{
    public class ABXRESTError
    {
        [JsonProperty("code")]
        public ABXRESTErrorCode Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
