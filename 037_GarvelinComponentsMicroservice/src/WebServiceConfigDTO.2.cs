/*
 * XML root element whose attributes give the discovery service URL and an access token.
 */
using System.Xml.Serialization;

namespace Garvelin.Components.Microservice
{
    [XmlRoot("root")]
    public class WebServiceConfigDTO
    {
        [XmlAttribute("ConfigDiscoveryUrl")]
        public string DiscoveryServiceUrl { get; set; }

        [XmlAttribute("Token")]
        public string AccessToken { get; set; }
    }
}
