/*
 * Frames one ObstacleData record as a Packet of type ObstacleOrMinefield. ToBytes sizes the buffer
 * as the header plus the fixed 92-byte record, writes the header, and then writes the record after
 * it. FromBytes takes the packet id from the header and parses the record from the byte just past
 * it.
 */
using System;
using System.Collections.Generic;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class ObstaclePacket : Packet
    {
        public ObstaclePacket(Int64 packetId, ObstacleData obstacleData)
        {
            this.PacketId = packetId;
            this.PacketType = PacketType.ObstacleOrMinefield;
            this.ObstacleData = obstacleData;
        }

        public ObstacleData ObstacleData { get; private set; }

        public override int GetSize()
        {
            return GetBaseSize() + ObstacleData.GetSize();
        }

        public override byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            int offset = 0;
            offset = base.BaseToBytes(buffer, offset);
            this.ObstacleData.CopyTo(buffer, offset);
            return buffer;
        }

        public static ObstaclePacket FromBytes(byte[] buffer)
        {
            // The type is not read back from the buffer. The constructor sets it.
            int offset = Packet.GetBaseSize();
            Int64 packetId = Packet.GetPacketId(buffer);
            var obstacleData = Garvelin.ThunderCloud.LiveComms.CommsPacket.ObstacleData.FromBytes(buffer, ref offset);
            return new ObstaclePacket(packetId, obstacleData);
        }
    }
}
