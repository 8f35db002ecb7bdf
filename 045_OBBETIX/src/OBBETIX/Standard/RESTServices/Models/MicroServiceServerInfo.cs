/*
 * Pairs a configuration discovery URL with a token.
 */
namespace OBBETIX.Standard.RESTServices.Models
{
    public class MicroServiceServerInfo
    {
        public string ConfigDiscoveryUrl { get; set; }
        public string Token { get; set; }
    }
}
