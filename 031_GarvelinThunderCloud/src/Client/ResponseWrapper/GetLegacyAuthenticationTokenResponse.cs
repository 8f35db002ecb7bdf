/*
 * Maps an XML reply whose root element is named root onto two attributes, a configuration
 * discovery URL and a token, using the shared XML deserialiser.
 */
using System.Xml.Serialization;

namespace Garvelin.ThunderCloud.Client.ResponseWrapper
{
	[XmlRoot("root")]
	public class GetLegacyAuthenticationTokenResponse
	{
		public static GetLegacyAuthenticationTokenResponse FromXml(string xml)
		{
			return Garvelin.IO.Serialisation.XmlSerialisationSupport.DeserialiseFromString<GetLegacyAuthenticationTokenResponse>(xml, false);
		}

		public GetLegacyAuthenticationTokenResponse()
		{
		}

		[XmlAttribute("ConfigDiscoveryUrl")]
		public string ConfigDiscoveryUrl { get; set; }

		[XmlAttribute("Token")]
		public string Token { get; set; }

		/// <summary>
		/// Only the token is included, and the text has no closing bracket.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[GetLegacyAuthenticationTokenResponse: Token={0}", Token);
		}
	}
}
