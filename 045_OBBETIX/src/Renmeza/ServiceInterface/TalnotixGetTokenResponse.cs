/*
 * Maps an XML reply whose root element carries the token and the discovery URL as attributes, not
 * as child elements.
 */
using System.Xml.Serialization;

namespace Renmeza.ServiceInterface
{
    [XmlRoot("root")]
    public class TalnotixGetTokenResponse
    {
        [XmlAttribute("ConfigDiscoveryUrl")]
        public string ConfigDiscoveryUrl { get; set; }

        [XmlAttribute("Token")]
        public string Token { get; set; }

    }
}
