using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.Xsl
{
    /// <summary>
    /// Extension form of <see cref="XmlUtil.CreateChild"/>, as the packet XML writers call it.
    /// </summary>
    public static class XmlDocumentExtensions
    {
        public static XmlElement CreateChild(this XmlDocument doc, XmlElement parent, string name)
        {
            return XmlUtil.CreateChild(doc, parent, name);
        }
    }
}
