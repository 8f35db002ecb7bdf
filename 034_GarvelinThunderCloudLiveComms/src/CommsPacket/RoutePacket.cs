/*
 * Carries a single recipient id after the shared Packet header, making the packet header + 4
 * bytes. ToBytes writes the header and then the id with BitConverter in the machine's byte order.
 * FromBytes reads the packet id from the header and the recipient id from the four bytes that
 * follow.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class RoutePacket : Packet
    {
        public int RecipientId {get;set;}

        public RoutePacket(long packetId, int recipientId)
        {
            PacketType = PacketType.Route;
            PacketId = packetId;
            RecipientId = recipientId;
        }

        public override int GetSize()
        {
            return
                GetBaseSize() +
                sizeof(int);
        }

        public override byte[] ToBytes()
        {
            var rawBytes = new byte[GetSize()];

            var offset = 0;
            offset = BaseToBytes(rawBytes, offset);

            BitConverter.GetBytes(RecipientId).CopyTo(rawBytes, offset);
            offset += sizeof(int);

            return rawBytes;
        }

        public static RoutePacket FromBytes(byte[] bytes)
        {
            var offset = GetBaseSize();
            var packetId = GetPacketId(bytes);

            var recipientId = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);

            return new RoutePacket(packetId, recipientId);
        }
    }
}
