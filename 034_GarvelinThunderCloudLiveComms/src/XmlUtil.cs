/*
 * Creates a named element in the document, appends it under the given parent and returns it.
 */
namespace Garvelin.ThunderCloud.LiveComms
{
	using System.Xml;

	public class XmlUtil
	{
		public static XmlElement CreateChild(XmlDocument doc, XmlElement parent, string name)
		{
			XmlElement el = doc.CreateElement(name);
			parent.AppendChild(el);
			return el;
		}
	}
}
