/*
 * Turns XML nodes into objects and back with XmlSerializer.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Garvelin.ThunderCloud
{
    public static class XmlHelper
    {
        public static T ConvertFromNode<T>(XmlNode node) where T : class
        {
            var ms = new MemoryStream();
            var sW = new StreamWriter(ms);
            sW.Write(node.OuterXml);
            sW.Flush();
            // Rewinding is needed because the writer left the position at the end, where the
            // serializer would find nothing to read.
            ms.Position = 0;
            var xs = new XmlSerializer(typeof(T));
            return xs.Deserialize(ms) as T;
        }

        public static XmlNode ConvertToNode<T>(object o)  where T : class
        {
            XmlNode retVal;
            var xs = new XmlSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                try
                {
                    xs.Serialize(ms, o);
                }
                catch (System.InvalidOperationException)
                {
                    throw;
                }
                ms.Position = 0;

                var xd = new XmlDocument();
                xd.Load(ms);
                // The root belongs to the new document, which is why callers such as the
                // delayed-install database import it before appending.
                retVal = xd.DocumentElement;
            }
            return retVal;
        }
    }
}
