/*
 * Builds and parses the ClearAreaWeapons packet, which carries no payload beyond the shared base
 * header, so its size, its serialized bytes and its parsing all come down to the base header
 * handled by Packet.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesClearAreaWeaponsPacket : Packet
    {
        public AwesClearAreaWeaponsPacket(long packetId) 
        {
            PacketId = packetId;
            PacketType = PacketType.ClearAreaWeapons;
        }

        public override int GetSize()
        {
            return GetBaseSize();
        }

        public override byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            int offset = 0;

            offset = BaseToBytes(buffer, offset);

            return buffer;
        }

        public static AwesClearAreaWeaponsPacket FromBytes(byte[] data, int offset = 0)
        {
            offset += GetBaseSize();
            // The id is taken from the header by GetPacketId, which receives only the array and
            // not the offset.
            long packetId = GetPacketId(data);

            return new AwesClearAreaWeaponsPacket(packetId);
        }

    }
}
