/*
 * Represents an AwesInit packet: the shared Packet header followed by one 32-bit count. ToBytes
 * writes the header with BaseToBytes and puts the count at the offset it returns. FromBytes reads
 * the count just past GetBaseSize() bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class AwesInitPacket : Packet
    {
        public int Count { get; set; }

        public AwesInitPacket(long packetId, int count)
        {
            PacketType = CommsPacket.PacketType.AwesInit;
            PacketId = packetId;
            Count = count;
        }

        public static AwesInitPacket FromBytes(byte[] bytes)
        {
            var pos = GetBaseSize();
            var packetId = GetPacketId(bytes);
            // BitConverter reads in the host's byte order, which matches BitConverter.GetBytes in
            // ToBytes.
            var count = BitConverter.ToInt32(bytes, pos);
            return new AwesInitPacket(packetId, count);
        }

        public override int GetSize()
        {
            return GetBaseSize() + 4;
        }

        public override byte[] ToBytes()
        {
            byte[] retVal = new byte[GetSize()];
            int offset = 0;
            offset = BaseToBytes(retVal, offset);
            BitConverter.GetBytes(Count).CopyTo(retVal, offset);

            return retVal;
        }
    }
}
