/*
 * XML shape of the unzipped web service config: attributes on the root element.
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
