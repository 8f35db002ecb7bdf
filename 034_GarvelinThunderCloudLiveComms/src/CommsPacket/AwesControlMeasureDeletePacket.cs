/*
 * Builds and parses the DeleteMeasure packet, which is the base header followed by a single 4-byte
 * PlanId.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesControlMeasureDeletePacket : Packet
    {
        public int PlanId { get; set; }

        public AwesControlMeasureDeletePacket(long packetId, int planId)
        {
            PacketId = packetId;
            PacketType = PacketType.DeleteMeasure;
            PlanId = planId;
        }

        public override int GetSize()
        {
            // The 4 extra bytes hold the PlanId int written after the header.
            return GetBaseSize() + 4;
        }

        public override byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            int offset = 0;

            offset = BaseToBytes(buffer, offset);

            Packet.CopyToBuffer(buffer, ref offset, PlanId);

            return buffer;
        }

        public static AwesControlMeasureDeletePacket FromBytes(byte[] buffer)
        {
            // PlanId starts right after the base header, so reading begins at GetBaseSize; the
            // packet id is read from the header separately.
            int offset = GetBaseSize();
            var packetId = Packet.GetPacketId(buffer);
            var id = Packet.ToInt(buffer, ref offset);

            return new AwesControlMeasureDeletePacket(packetId, id);
        }

    }
}
