/*
 * Wraps one AwesControlMeasureData as a ControlMeasure packet: the base header followed directly
 * by the record. The buffer is sized from both parts before the record copies itself in.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesControlMeasurePacket : Packet
    {
        public AwesControlMeasureData ControlMeasureData { get; private set; }
        public AwesControlMeasurePacket(long packetId, AwesControlMeasureData controlData)
        {
            PacketId = packetId;
            PacketType = PacketType.ControlMeasure;
            ControlMeasureData = controlData;
        }

        public override int GetSize()
        {
            return GetBaseSize() + ControlMeasureData.GetSize();
        }

        public override byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            int offset = 0;

            offset = BaseToBytes(buffer, offset);

            // The record writes from the offset returned by BaseToBytes and fills the rest of the
            // buffer.
            ControlMeasureData.CopyToBuffer(buffer, offset);

            return buffer;
        }

        public static AwesControlMeasurePacket FromBytes(byte[] buffer)
        {
            // The record starts right after the header; FromBytes moves offset past it, and
            // nothing else follows.
            int offset = GetBaseSize();
            long packetId = GetPacketId(buffer);
            var controldata = AwesControlMeasureData.FromBytes(buffer, ref offset);

            return new AwesControlMeasurePacket(packetId, controldata);
        }
    }
}
