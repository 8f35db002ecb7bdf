/*
 * Wraps one AwesPlanNameData record behind the shared Packet header. The size is the header plus
 * the record's own GetSize, and ToBytes writes the header and then the record into a new array.
 * FromBytes reads the packet id from the header and decodes the record from the first byte after
 * it. The packet type is fixed by the constructor rather than read from the bytes.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesPlanNamePacket : Packet
    {
        public AwesPlanNameData PlanNameData { get; private set; }

        public AwesPlanNamePacket(long packetId, AwesPlanNameData planName)
        {
            PacketId = packetId;
            PacketType = PacketType.PlanName;

            PlanNameData = planName;
        }

        public override int GetSize()
        {
            return
                GetBaseSize() +
                PlanNameData.GetSize();
        }

        public override byte[] ToBytes()
        {
            var rawBytes = new byte[GetSize()];

            var offset = 0;
            offset = BaseToBytes(rawBytes, offset);

            PlanNameData.CopyToBuffer(rawBytes, offset);

            return rawBytes;
        }

        public static AwesPlanNamePacket FromBytes(byte[] buffer)
        {
            var offset = GetBaseSize();

            var packetId = GetPacketId(buffer);

            var planData = AwesPlanNameData.FromBytes(buffer, ref offset);

            return new AwesPlanNamePacket(packetId, planData);
        }
    }
}
