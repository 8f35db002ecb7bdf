/*
 * Defines a group organisation record and a packet that carries a counted list of such records.
 * Each record has a fixed 34-byte layout that includes a 25-byte name field, padded when the name
 * is shorter. The packet writes the shared header, one count byte, then the records back to back.
 * Records are written with CopyToBuffer and read back in one of two ways: FromBytes uses the
 * Packet helpers with a ref offset, and FromRawBytes first checks the type byte at index 1 and
 * then uses the AwesPacket helpers.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    #region AwesGroupPacket

    public class AwesGroupOrgData
    {
        /// <summary>
        /// Fixed width of the name field on the wire; the constructor rejects longer names, and the
        /// writer skips past the unused tail of shorter ones.
        /// </summary>
        public const int GroupNameLength = 25;
        
        public ushort Id { get; set; }
        public byte[] GroupName { get; set; }
        public byte ForceType { get; set; }
        public int Colour { get; set; }
        public ushort ParentId { get; set; }

        public AwesGroupOrgData() { }

        public AwesGroupOrgData(ushort id, byte[] groupName, byte forceType, int colour, ushort parentId)
        {
            // A name of up to 25 bytes is kept as given; a shorter array is only padded out when
            // it is written.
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
        /// <summary>
        /// Writes exactly GetSize() bytes starting at offset. offset is a by-value copy, so the
        /// caller must advance its own position.
        /// </summary>
        public void CopyToBuffer(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, Id);
            Packet.CopyToBuffer(buffer, ref offset, GroupName);
            // Skips the unused tail of the name field. That padding relies on the target bytes
            // already being zero, as they are in the new array that ToBytes allocates.
            offset += GroupNameLength - GroupName.Length;
            Packet.CopyToBuffer(buffer, ref offset, ForceType);
            Packet.CopyToBuffer(buffer, ref offset, Colour);
            Packet.CopyToBuffer(buffer, ref offset, ParentId);
        }
        
        /// <summary>
        /// Reads one record and advances offset by 34 through the ref parameter, so consecutive
        /// calls walk through a list of records.
        /// </summary>
        public static AwesGroupOrgData FromBytes(byte[] buffer, ref int offset)
        {
            ushort id = Packet.ToUshort(buffer, ref offset);
           
            // The name is always read as the full 25 bytes, so a parsed record's GroupName
            // includes any zero padding.
            var groupName = new byte[GroupNameLength];
            System.Buffer.BlockCopy(buffer, offset, groupName, 0, GroupNameLength);
            offset += GroupNameLength;
            
            var forceType = buffer[offset++];
            var colour = Packet.ToInt(buffer, ref offset);
            var parentId = Packet.ToUshort(buffer, ref offset);

            AwesGroupOrgData result = new AwesGroupOrgData(
                id, 
                groupName,
                forceType,
                colour,
                parentId);

            return result;
        }

        /// <summary>
        /// Parses a record from a raw buffer whose byte at index 1 must be the AwesGroupOrg type.
        /// The record itself is read from the given offset, and offset is advanced by 34.
        /// </summary>
        public static AwesGroupOrgData FromRawBytes(byte[] buffer, ref int offset)
        {
            if (buffer[1] != (byte)PacketType.AwesGroupOrg)
                throw new ArgumentException("Bad packet id byte");

            var id = AwesPacket.ToUshort(buffer, offset);
            offset += 2;

            var groupName = new byte[GroupNameLength];
            System.Buffer.BlockCopy(buffer, offset, groupName, 0, GroupNameLength);
            offset += GroupNameLength;

            var forceType = buffer[offset];
            offset += 1;
            var colour = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            var parentId = AwesPacket.ToUshort(buffer, offset);
            offset += 2;
            
            var result = new AwesGroupOrgData(
                id,
                groupName,
                forceType,
                colour,
                parentId);

            return result;
        }

        /// <summary>
        /// 2 + 25 + 1 + 4 + 2 = 34 bytes per record.
        /// </summary>
        public static int GetSize()
        {
            return 
                2 +//Id
                GroupNameLength +
                1 +// forceType
                4 +// colour
                2;//parentid
        }

        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var element = XmlUtil.CreateChild(dom, parentNode, "group");
            element.SetAttribute("id", this.Id.ToString());
            // All 25 bytes are decoded, and trailing zero padding is trimmed from the attribute text.
            element.SetAttribute("groupname", System.Text.Encoding.UTF8.GetString(this.GroupName).TrimEnd('\0'));
            element.SetAttribute("forcetype", this.ForceType.ToString());
            element.SetAttribute("colour", this.Colour.ToString());
            element.SetAttribute("parentid", this.ParentId.ToString());
            
        }
    }

    public class AwesGroupOrgPacket : Packet
    {
        public AwesGroupOrgData[] GroupOrgData { get; private set; }
        /// <summary>
        /// GetSize sizes the buffer from this count, while ToBytes iterates GroupOrgData, so the
        /// two must agree.
        /// </summary>
        public byte GroupCount { get; set; }

        public AwesGroupOrgPacket(long packetId, AwesGroupOrgData[] groupOrgData)
        {
            PacketId = packetId;
            PacketType = PacketType.AwesGroupOrg;
            GroupOrgData = groupOrgData;
            // The count is stored in a single byte on the wire.
            GroupCount = (byte)GroupOrgData.Count();
        }

        public override int GetSize()
        {
            // Example: three groups give header + 34 * 3 + 1 = header + 103 bytes.
            return 
                GetBaseSize() +
                AwesGroupOrgData.GetSize() * GroupCount +
                1; // First data is count
        }

        public override byte[] ToBytes()
        {
            var buffer = new byte[GetSize()];
            var offset = 0;
            offset = BaseToBytes(buffer, offset);

            // The count byte comes before the records so that FromBytes can size its array before
            // reading them.
            Packet.CopyToBuffer(buffer, ref offset, (byte)GroupCount);

            foreach (var data in GroupOrgData)
            {
                // CopyToBuffer does not return the new position, so the loop advances offset by
                // the fixed record size.
                data.CopyToBuffer(buffer, offset);

                offset += AwesGroupOrgData.GetSize();
            }
            return buffer;
        }

        public static AwesGroupOrgPacket FromBytes(byte[] buffer)
        {
            // Records begin after the header, and the first body byte is the group count.
            int offset = GetBaseSize();

            long packetId = GetPacketId(buffer);
            var groupCount = Packet.ToByte(buffer, ref offset);

            // A count of zero yields an empty array and a packet with no records.
            var groupOrgData = new AwesGroupOrgData[groupCount];

            for (int i = 0; i < groupCount; i++)
            {
                groupOrgData[i] = AwesGroupOrgData.FromBytes(buffer, ref offset);
            }

            var result = new AwesGroupOrgPacket(packetId, groupOrgData);

            return result;
        }
    }

    #endregion
}
