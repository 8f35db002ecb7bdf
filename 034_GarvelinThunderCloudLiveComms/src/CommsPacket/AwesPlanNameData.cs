using Garvelin.ThunderCloud.LiveComms.Xsl;
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// Wire layout is a 4-byte id, a 1-byte length and then the name bytes, so names are limited to
    /// 255 bytes.
    /// </summary>
    public class AwesPlanNameData
    {
        public int PlanId { get; set; }
        public byte NameLength { get; set; }
        public byte[] PlanName { get; set; }

        public AwesPlanNameData()
        {

        }

        public AwesPlanNameData(int id, byte length, byte[] name)
        {
            PlanId = id;
            NameLength = length;
            PlanName = name;
        }

        /// <summary>
        /// NameLength is written separately from PlanName, so it must equal PlanName.Length or
        /// readers will misplace later fields.
        /// </summary>
        public void CopyToBuffer(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, PlanId);
            Packet.CopyToBuffer(buffer, ref offset, NameLength);
            Packet.CopyToBuffer(buffer, ref offset, PlanName);
        }

        /// <summary>
        /// A zero length gives an empty name. The length byte is trusted, so a short buffer makes
        /// BlockCopy throw.
        /// </summary>
        public static AwesPlanNameData FromBytes(byte[] buffer, ref int offset)
        {
            int id = Packet.ToInt(buffer, ref offset);
            byte length = buffer[offset++];

            byte[] name = new byte[length];

            Buffer.BlockCopy(buffer, offset, name, 0, length);
            offset += length;

            return new AwesPlanNameData(id, length, name);
        }

        /// <summary>
        /// Add a new From method to construct a new instance from a portion of a buffer that represents AWES data 
        /// i.e. rather than copied out as is done in the FromBytes method above.
        /// This is to avoid change all the packet payload methods and doing memory copies.
        /// </summary>
        public static AwesPlanNameData FromRawBytes(byte[] buffer, int offset)
        {
            int id = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            byte length = buffer[offset];
            offset++;

            byte[] name = new byte[length];

            Buffer.BlockCopy(buffer, offset, name, 0, length);
            offset += length;

            return new AwesPlanNameData(id, length, name);
        }

        public int GetSize()
        {
            // 4-byte id plus 1 length byte, e.g. a 10-byte name gives 15.
            return PlanName.Length + 5;
        }

        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var nameElement = dom.CreateChild(parentNode, "planname");
            nameElement.SetAttribute("id", PlanId.ToString());
            // Name bytes are decoded as UTF-8 for the XML attribute.
            nameElement.SetAttribute("name", Encoding.UTF8.GetString(PlanName));
        }
    }
}
