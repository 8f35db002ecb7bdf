/*
 * Serializes a delete request as the base packet header followed by the eight-byte id of the
 * packet to remove. FromBytes reads the same layout back, so GetSize, ToBytes and FromBytes must
 * change together.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// Base header plus the Int64 id of the packet (line, annotation) to delete.
    /// </summary>
    [Serializable]
    public class DeletePacket : Packet
    {
        public long PacketToDeleteId { get; set; }

        public DeletePacket(long packetId, long packetToDeleteId)
        {
            PacketType = PacketType.Delete;
            PacketId = packetId;
            PacketToDeleteId = packetToDeleteId;
        }

        public static DeletePacket FromBytes(byte[] bytes)
        {
            var offset = GetBaseSize();
            var packetId = GetPacketId(bytes);

            // Reads the id right after the header, in BitConverter's byte order, which is how
            // ToBytes writes it.
            var packetToDeleteId = BitConverter.ToInt64(bytes, offset);
            offset += sizeof(long);

            return new DeletePacket(packetId, packetToDeleteId);
        }

        public override int GetSize()
        {
            return GetBaseSize() + sizeof(long);
        }

        public override byte[] ToBytes()
        {
            var bytes = new byte[GetSize()];
            var offset = 0;

            // BaseToBytes fills in the header and returns the offset just past it.
            offset = BaseToBytes(bytes, offset);

            BitConverter.GetBytes(PacketToDeleteId).CopyTo(bytes, offset);
            offset += sizeof(long);

            return bytes;
        }
    }
}
