/*
 * Packs a single group's id, 25-byte name, force type, colour and parent id directly after the
 * base header. Each field is written and read with BitConverter at hand-advanced offsets, so byte
 * order follows the machine's. The payload has the same field order and widths as one GroupOrgData
 * record.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class TorvavanGroupOrgPacket :Packet
    {
        public TorvavanGroupOrgPacket(long packetId, ushort groupId, byte[] groupName, byte forceType, int colour, ushort parentId)
        {
            PacketType = PacketType.TorvavanGroupOrg;
            PacketId = packetId;
            GroupId = groupId;
            GroupName = GetSafeArray(groupName, 25);
            ForceType = forceType;
            Colour = colour;
            ParentId = parentId;
        }

        public ushort GroupId { get; set; }
        public byte[] GroupName { get; set; }
        public byte ForceType { get; set; }
        public int Colour { get; set; }
        public ushort ParentId { get; set; }

        public override int GetSize()
        {
            // Colour 4 plus parent id 2 plus 28 for group id 2, name 25 and force type 1, giving a
            // 34-byte payload.
            return GetBaseSize() + 4 + 2 + (28);
        }

        public override byte[] ToBytes()
        {
            var bytes = new byte[GetSize()];
            int offset = 0;
            offset = BaseToBytes(bytes, offset);

            BitConverter.GetBytes(GroupId).CopyTo(bytes, offset); offset += 2;

            // The offset moves a full 25 bytes whatever the name length, keeping the later fields
            // at fixed positions.
            Buffer.BlockCopy(GroupName, 0, bytes, offset, GroupName.Length); offset += 25;
            
            bytes[offset] = ForceType; offset++;
            BitConverter.GetBytes(Colour).CopyTo(bytes, offset); offset += 4;
            BitConverter.GetBytes(ParentId).CopyTo(bytes, offset); offset += 2;

            return bytes;
        }

        public static TorvavanGroupOrgPacket FromBytes(byte[] bytes)
        {
            int offset = GetBaseSize();
            long packetId = GetPacketId(bytes);

            // Reading as a signed short and then casting keeps the bit pattern, so an id of 40000
            // reads as -25536 and casts back to 40000.
            ushort groupId = (ushort)BitConverter.ToInt16(bytes, offset); offset += 2;
            byte[] groupName = new byte[25];
            Buffer.BlockCopy(bytes, offset, groupName, 0, 25); offset += 25;
            byte forceType = bytes[offset]; offset++;
            int colour = BitConverter.ToInt32(bytes, offset); offset += 4;

            ushort parentId = (ushort)BitConverter.ToInt16(bytes, offset); offset += 2;
            return new TorvavanGroupOrgPacket(packetId, groupId, groupName, forceType, colour, parentId);
        }
    }
}
