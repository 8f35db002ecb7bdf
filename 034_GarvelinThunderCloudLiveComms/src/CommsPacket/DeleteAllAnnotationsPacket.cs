using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// Base header plus the filename hash of the document whose annotations are all deleted, as
    /// two-byte chars up to the end of the buffer (the layout of PlaybackAnnotationPacket).
    /// </summary>
    [Serializable]
    public class DeleteAllAnnotationsPacket : Packet
    {
        public string FilenameHash { get; set; }

        public DeleteAllAnnotationsPacket(long packetId, string filenameHash)
        {
            PacketType = PacketType.DeleteAnnotation;
            PacketId = packetId;
            FilenameHash = filenameHash;
        }

        public static DeleteAllAnnotationsPacket FromBytes(byte[] bytes)
        {
            var offset = GetBaseSize();
            var packetId = GetPacketId(bytes);

            var stringPartLength = bytes.Length - offset;
            var chars = new char[stringPartLength / 2];
            Buffer.BlockCopy(bytes, offset, chars, 0, stringPartLength);

            return new DeleteAllAnnotationsPacket(packetId, new string(chars));
        }

        public override int GetSize()
        {
            return GetBaseSize() + FilenameHash.Length * 2;
        }

        public override byte[] ToBytes()
        {
            var bytes = new byte[GetSize()];
            var offset = 0;

            offset = BaseToBytes(bytes, offset);

            Buffer.BlockCopy(FilenameHash.ToCharArray(), 0, bytes, offset, FilenameHash.Length * 2);

            return bytes;
        }
    }
}
