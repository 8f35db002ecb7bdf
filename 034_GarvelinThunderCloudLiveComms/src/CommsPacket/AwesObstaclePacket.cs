/*
 * Wraps one AwesObstacleData record in a packet made of the shared header from the Packet base
 * followed by the 92-byte record. ToBytes sizes the buffer as header size plus record size, then
 * writes the header and then the record. FromBytes skips the header, takes the packet id from it,
 * and decodes the record starting right after it.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesObstaclePacket : Packet
    {
        public AwesObstacleData ObstacleData { get; private set; }

        public AwesObstaclePacket(long packetId, AwesObstacleData obstacleData)
        {
            PacketId = packetId;
            PacketType = PacketType.ObstacleOrMinefield;

            ObstacleData = obstacleData;
        }

        public override int GetSize()
        {
            return
                GetBaseSize() +
                AwesObstacleData.GetSize();
        }

        public override byte[] ToBytes()
        {
            var rawBytes = new byte[GetSize()];

            var offset = 0;
            offset = BaseToBytes(rawBytes, offset);

            ObstacleData.CopyToBuffer(rawBytes, offset);

            return rawBytes;
        }

        public static AwesObstaclePacket FromBytes(byte[] buffer)
        {
            var offset = GetBaseSize();

            var packetId = GetPacketId(buffer);

            var obstacleData = AwesObstacleData.FromBytes(buffer, ref offset);

            return new AwesObstaclePacket(packetId, obstacleData);
        }
    }
}
