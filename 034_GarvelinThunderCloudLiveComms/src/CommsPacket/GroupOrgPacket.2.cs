/*
 * Carries a list of group records in one packet. After the base header comes a one-byte count,
 * then that many 34-byte GroupOrgData records back to back. ToBytes sizes its buffer from GetSize,
 * so GroupCount must match the array length. FromBytes takes the id from the header and rebuilds
 * the records in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class GroupOrgPacket : Packet
    {
        public GroupOrgData[] GroupOrgData { get; private set; }

        public byte GroupCount { get; set; }

        public GroupOrgPacket(long packetId, GroupOrgData[] groupOrgData)
        {
            PacketId = packetId;
            PacketType = PacketType.TorvavanGroupOrg;
            GroupOrgData = groupOrgData;
            // The count is stored in one byte, so the array may hold at most 255 groups; the cast
            // keeps only the low eight bits.
            GroupCount = (byte)groupOrgData.Count();
        }

        public override int GetSize()
        {
            return GetBaseSize() + CommsPacket.GroupOrgData.GetSize() * GroupCount + 1;
        }

        public override byte[] ToBytes()
        {
            byte[] bytes = new byte[GetSize()];
            int offset = 0;
            offset = BaseToBytes(bytes, offset);
            
            CopyToBuffer(bytes, ref offset, GroupCount);

            foreach (GroupOrgData g in GroupOrgData)
            {
                g.CopyTo(bytes, offset);
                offset += CommsPacket.GroupOrgData.GetSize();
            }

            return bytes;
        }



        public static GroupOrgPacket FromBytes(byte[] buffer)
        {
            int offset = GetBaseSize();

            long packetId = GetPacketId(buffer);

            byte count = ToByte(buffer, ref offset);
            GroupOrgData[] data = new GroupOrgData[count];

            for (int i = 0; i < count; i++)
            {
                data[i] = CommsPacket.GroupOrgData.FromBytes(buffer, ref offset);
            }

            return new GroupOrgPacket(packetId, data);
        }
    }
}
