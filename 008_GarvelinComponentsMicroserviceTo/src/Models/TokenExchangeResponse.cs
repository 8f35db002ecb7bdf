using System.Security.Claims;

namespace Garvelin.Components.Microservice.TokenExchange.Models
{
    public class TokenExchangeResponse
    {
        public string? UpstreamToken { get; set; }

        /// <summary>
        /// Optional: The user info endpoint configuration to use for the CAE User Info request.
        /// </summary>
        public EndpointInfo MSGraphUserInfo { get; set; }

        public bool IsTimedOut { get; set; } = false;
    }

    /// <summary>
    /// Verb defaults to GET, so an endpoint configured with only a Url is fetched with GET.
    /// </summary>
    public class EndpointInfo
    {
        public string Url { get; set; }
        public string Verb { get; set; } = "GET"; // Default to GET if not specified
    }
}
