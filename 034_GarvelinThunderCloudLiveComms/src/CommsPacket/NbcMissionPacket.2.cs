/*
 * Frames one NbcMissionData record as a Packet of type NbcMission. ToBytes allocates the header
 * size plus the record's vertex-dependent size, then writes the header followed by the record.
 * FromBytes reads the packet id and parses the record from just past the header.
 */
using System;
using System.Collections.Generic;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class NbcMissionPacket : Packet
    {
        public NbcMissionPacket(Int64 packetId, NbcMissionData nbcData)
        {
            this.PacketId = packetId;
            this.PacketType = PacketType.NbcMission;
            this.NbcData = nbcData;
        }

        public NbcMissionData NbcData { get; private set; }

        public override int GetSize()
        {
            return GetBaseSize() + NbcData.GetSize();
        }

        public override byte[] ToBytes()
        {
            // The size depends on NbcData.VertexCount, so the count and the vertex array must be
            // in place before ToBytes.
            byte[] buffer = new byte[GetSize()];
            int offset = 0;
            offset = BaseToBytes(buffer, offset);
            NbcData.CopyTo(buffer, offset);
            return buffer;
        }

        public static NbcMissionPacket FromBytes(byte[] buffer)
        {
            int offset = Packet.GetBaseSize();
            Int64 packetId = Packet.GetPacketId(buffer);
            var nbcData = NbcMissionData.FromBytes(buffer, ref offset);
            return new NbcMissionPacket(packetId, nbcData);
        }
    }
}
