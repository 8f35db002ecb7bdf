/*
 * Maps an XML reply whose root element is named root onto a user id attribute and an optional
 * error element, using the shared XML deserialiser.
 */
using System.Xml.Serialization;

namespace Garvelin.ThunderCloud.Client
{
	[XmlRoot("root")]
	public class CreateUserResponse
	{
		public static CreateUserResponse FromXml(string xml)
		{
			return Garvelin.IO.Serialisation.XmlSerialisationSupport.DeserialiseFromString<CreateUserResponse>(xml, false);
		}

		public CreateUserResponse()
		{
		}

		[XmlAttribute("userid")]
		public int UserId { get; set; }

		[XmlElement("error")]
		public string Error { get; set; }

		public override string ToString()
		{
			return string.Format("[CreateUserResponse: UserId={0}, Error={1}]", UserId, Error);
		}
	}
}
