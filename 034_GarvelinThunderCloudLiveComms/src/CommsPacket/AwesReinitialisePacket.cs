/*
 * A packet with no body, whose bytes are just the shared Packet header. FromBytes takes only the
 * packet id from the header of data and sets the type itself, so any bytes after the header are
 * not read.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesReinitialisePacket : Packet
    {

        public AwesReinitialisePacket(long packetId)
        {
            PacketId = packetId;
            PacketType = PacketType.Reinitialise;
        }

        public override int GetSize()
        {
            return
                GetBaseSize();
        }

        public override byte[] ToBytes()
        {
            var rawBytes = new byte[GetSize()];

            var offset = 0;
            offset = BaseToBytes(rawBytes, offset);

            return rawBytes;
        }

        public static AwesReinitialisePacket FromBytes(byte[] data, int offset = 0)
        {
            offset += GetBaseSize();

            var packetId = GetPacketId(data);

            return new AwesReinitialisePacket(packetId);
        }
    }
}
