/*
 * Holds a plan id and a length-prefixed name as a variable-size record: a 4-byte id, a 1-byte
 * length, then the name bytes. FromBytes and FromTorvavanData read the length byte and copy that
 * many bytes. CopyTo writes the three parts back to back, and GetSize adds 5 to the name's length.
 */
using System;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class PlanNameData
    {
        public int PlanId { get; set; }
        /// <summary>
        /// At most 255, since it is one byte. The parsers set it from the wire and size PlanName to
        /// match.
        /// </summary>
        public byte NameLength { get; set; }
        public byte[] PlanName { get; set; }

        public PlanNameData() { }

        public PlanNameData(int id, byte length, byte[] name)
        {
            this.PlanId = id;
            this.NameLength = length;
            this.PlanName = name;
        }

        public void CopyTo(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, this.PlanId);
            Packet.CopyToBuffer(buffer, ref offset, this.NameLength);
            Packet.CopyToBuffer(buffer, ref offset, this.PlanName);
        }

        public static PlanNameData FromBytes(byte[] buffer, ref int offset)
        {
            int id = Packet.ToInt(buffer, ref offset);
            byte nameLength = buffer[offset++];
            byte[] planName = new byte[nameLength];
            Buffer.BlockCopy(buffer, offset, planName, 0, nameLength);
            offset += nameLength;
            return new PlanNameData(id, nameLength, planName);
        }

        /// <summary>
        /// The offset is taken by value, so the caller's copy stays where it was. Unlike the
        /// obstacle and indirect-fire readers, there is no type-byte check.
        /// </summary>
        public static PlanNameData FromTorvavanData(byte[] buffer, int offset)
        {
            int id = TorvavanPacket.ToInt(buffer, offset);
            offset += sizeof(Int32);
            byte nameLength = buffer[offset];
            offset++;
            byte[] planName = new byte[nameLength];
            Buffer.BlockCopy(buffer, offset, planName, 0, nameLength);
            offset += nameLength;
            return new PlanNameData(id, nameLength, planName);
        }

        public int GetSize()
        {
            // A 5-byte name gives 4 + 1 + 5 = 10.
            return PlanName.Length + 5;
        }

        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var domNode = XmlUtil.CreateChild(dom, parentNode, "planname");
            domNode.SetAttribute("id", this.PlanId.ToString());
            // The name is decoded whole with no trimming, unlike the fixed-width names in the
            // other records.
            domNode.SetAttribute("name", System.Text.Encoding.UTF8.GetString(this.PlanName));
        }
    }
}
