/*
 * Carries a count and a hash string after the shared Packet header, the string as raw UTF-16 code
 * units with no length prefix. ToBytes writes the count and then the string. FromBytes reads the
 * count and treats all remaining bytes as the string, two per char.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class PlaybackAnnotationPacket : Packet
    {
        public int Count { get; set; }

        public string FilenameHash { get; set; }

        public PlaybackAnnotationPacket(long packetId, int count, string filenameHash)
        {
            PacketType = PacketType.PlaybackAnnotation;
            PacketId = packetId;
            Count = count;
            FilenameHash = filenameHash;
        }

        public static PlaybackAnnotationPacket FromBytes(byte[] bytes)
        {
            var offset = GetBaseSize();
            var packetId = GetPacketId(bytes);
            var count = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);

            // A 6-byte remainder decodes to 3 chars, and a packet that ends at the count gives an
            // empty string.
            var stringPartLength = bytes.Length - offset;
            var chars = new char[stringPartLength / 2];
            Buffer.BlockCopy(bytes, offset, chars, 0, stringPartLength);

            var filenameHash = new string(chars);

            return new PlaybackAnnotationPacket(packetId, count, filenameHash);
        }

        /// <summary>
        /// FilenameHash must be non-null because its Length is read directly, so null throws
        /// NullReferenceException here and in ToBytes. The size is header + 4 + 2 bytes per char.
        /// </summary>
        public override int GetSize() =>
            GetBaseSize() +
            sizeof(int) + //Count
            FilenameHash.Length * 2; //Filename

        public override byte[] ToBytes()
        {
            var bytes = new byte[GetSize()];
            var offset = 0;

            offset = BaseToBytes(bytes, offset);

            BitConverter.GetBytes(Count).CopyTo(bytes, offset);
            offset += sizeof(int);

            var length = FilenameHash.Length * 2;

            Buffer.BlockCopy(FilenameHash.ToCharArray(), 0, bytes, offset, length);

            return bytes;
        }

    }
}
