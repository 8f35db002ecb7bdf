/*
 * Holds one group's id, fixed-width name, force type, colour and parent id. It moves that data
 * between a 34-byte binary record, a second byte layout read through TorvavanPacket helpers, and
 * an XML element. Both readers take exactly GroupNameLength name bytes, so a parsed name is always
 * 25 bytes with any padding kept, which ToXml trims for display. CopyTo takes its offset by value,
 * so a caller writing several records must advance its own offset by GetSize, as GroupOrgPacket
 * does.
 */
using System;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class GroupOrgData
    {
        public const int GroupNameLength = 25;

        public ushort Id { get; set; }
        public byte[] GroupName { get; set; }
        public byte ForceType { get; set; }
        public int Colour { get; set; }
        public ushort ParentId { get; set; }

        public GroupOrgData()
        {
        }
        /// <summary>
        /// Names longer than GroupNameLength are rejected, while shorter ones are kept as given; a
        /// null name fails at the Length check.
        /// </summary>
        public GroupOrgData(ushort id, byte[] groupName, byte forceType, int colour, ushort parentId)
        {
            if (groupName.Length > GroupNameLength)
            {
                throw new ArgumentException("Group name too long");
            }
            Id = id;
            GroupName = groupName;
            ForceType = forceType;
            Colour = colour;
            ParentId = parentId;
        }

        public void CopyTo(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, Id);
            // The name always takes GroupNameLength bytes, the rest left zero, to match FromBytes.
            Packet.CopyToBuffer(buffer, ref offset, GroupName);
            offset += GroupNameLength - GroupName.Length;
            Packet.CopyToBuffer(buffer, ref offset, ForceType);
            Packet.CopyToBuffer(buffer, ref offset, Colour);
            Packet.CopyToBuffer(buffer, ref offset, ParentId);
        }

        public static GroupOrgData FromBytes(byte[] buffer, ref int offset)
        {
            ushort id =  Packet.ToUshort(buffer, ref offset);
            byte[] groupName = new byte[GroupNameLength];
            Buffer.BlockCopy(buffer, offset, groupName, 0, GroupNameLength);
            offset += GroupNameLength;
            byte forceType = buffer[offset++];
            int colour = Packet.ToInt(buffer, ref offset);
            ushort parentId = Packet.ToUshort(buffer, ref offset);
            return new GroupOrgData(id, groupName, forceType, colour, parentId);
        }

        public static GroupOrgData FromTorvavanData(byte[] buffer, ref int offset)
        {
            // The check looks at the second byte of the whole buffer, not at the position given by
            // offset, so the buffer passed in must start at the packet's beginning.
            if (buffer[1] != 5)
            {
                throw new ArgumentException("Bad packet id byte");
            }
            // The TorvavanPacket helpers take the offset by value, so each read is followed by an
            // explicit increment of that field's width.
            ushort id = TorvavanPacket.ToUshort(buffer, offset);
            offset += 2;
            byte[] groupName = new byte[GroupNameLength];
            Buffer.BlockCopy(buffer, offset, groupName, 0, GroupNameLength);
            offset += GroupNameLength;
            byte forceType = buffer[offset];
            offset++;
            int colour = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            ushort parentId = TorvavanPacket.ToUshort(buffer, offset);
            offset += 2;
            return new GroupOrgData(id, groupName, forceType, colour, parentId);
        }

        public static int GetSize()
        {
            // Id 2, name 25, force type 1, colour 4, parent id 2.
            return 2 + GroupNameLength + 1 + 4 + 2; // 34
        }

        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            XmlElement groupNode = XmlUtil.CreateChild(dom, parentNode, "group");
            groupNode.SetAttribute("id", Id.ToString());
            // The whole byte array is decoded, and trailing zero padding is trimmed from the
            // attribute text.
            groupNode.SetAttribute("groupname", Encoding.UTF8.GetString(GroupName).TrimEnd('\0'));
            groupNode.SetAttribute("forcetype", ForceType.ToString());
            groupNode.SetAttribute("colour", Colour.ToString());
            groupNode.SetAttribute("parentid", ParentId.ToString());
        }
    }
}
