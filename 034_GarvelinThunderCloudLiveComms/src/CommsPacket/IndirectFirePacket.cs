/*
 * Wraps one IndirectFireData record in a Packet of type IndirectFire. ToBytes writes the base
 * header and then the fixed 49-byte record into a buffer sized exactly for both. FromBytes
 * reverses this: it takes the packet id from the header and reads the record starting just past
 * it.
 */
using System;
using System.Collections.Generic;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class IndirectFirePacket : Packet
    {
        public IndirectFirePacket(Int64 packetId, IndirectFireData fireData)
        {
            this.PacketId = packetId;
            this.PacketType = PacketType.IndirectFire;
            this.IndirectFireData = fireData;
        }

        public IndirectFireData IndirectFireData { get; private set; }

        public override int GetSize()
        {
            return GetBaseSize() + IndirectFireData.GetSize();
        }

        public override byte[] ToBytes()
        {
            // Buffer is sized from the header plus the fixed record size, which CopyTo fills
            // exactly.
            byte[] buffer = new byte[GetSize()];
            int offset = 0;
            offset = base.BaseToBytes(buffer, offset);
            this.IndirectFireData.CopyTo(buffer, offset);
            return buffer;
        }

        public static IndirectFirePacket FromBytes(byte[] buffer)
        {
            // The record starts right after the header. The packet type comes from the constructor
            // and is not read from the buffer.
            int offset = Packet.GetBaseSize();
            Int64 packetId = Packet.GetPacketId(buffer);
            var fireData = Garvelin.ThunderCloud.LiveComms.CommsPacket.IndirectFireData.FromBytes(buffer, ref offset);
            return new IndirectFirePacket(packetId, fireData);
        }
    }
}
