/*
 * Extends the playback annotation layout with a 4-byte share state placed between the count and
 * the hash string. Everything after the two integers is the string as UTF-16 code units, two bytes
 * per char. The share state must therefore come before the string for FromBytes to find it at a
 * fixed offset.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class PlaybackAnnotationPacket2 : Packet
    {

        public int Count { get; set; }

        public string FilenameHash { get; set; }

        public int ShareState { get; set; }

        /// <summary>
        /// The constructor takes the string before the share state, while the wire order is count,
        /// share state, string.
        /// </summary>
        public PlaybackAnnotationPacket2(long packetId, int count, string filenameHash, int shareState)
        {
            PacketType = PacketType.PlaybackAnnotation2;
            PacketId = packetId;
            Count = count;
            FilenameHash = filenameHash;
            ShareState = shareState;
        }

        public static PlaybackAnnotationPacket2 FromBytes(byte[] bytes)
        {
            var offset = GetBaseSize();
            var packetId = GetPacketId(bytes);

            var count = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);

            var shareState = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);

            // All bytes past the two integers form the string, so 8 remaining bytes give 4 chars.
            var stringPartLength = bytes.Length - offset;
            var chars = new char[stringPartLength / 2];
            Buffer.BlockCopy(bytes, offset, chars, 0, stringPartLength);

            var filenameHash = new string(chars);

            return new PlaybackAnnotationPacket2(packetId, count, filenameHash, shareState);
        }

        /// <summary>
        /// For a 4-char hash the size is header + 4 + 4 + 8 bytes. FilenameHash must be non-null,
        /// since its Length is read directly.
        /// </summary>
        public override int GetSize() =>
            GetBaseSize() +
            sizeof(int) + //Count
            sizeof(int) + //share state
            FilenameHash.Length * 2; //Filename

        public override byte[] ToBytes()
        {
            var bytes = new byte[GetSize()];
            var offset = 0;

            offset = BaseToBytes(bytes, offset);

            BitConverter.GetBytes(Count).CopyTo(bytes, offset);
            offset += sizeof(int);

            BitConverter.GetBytes(ShareState).CopyTo(bytes, offset);
            offset += sizeof(int);

            var length = FilenameHash.Length * 2;

            Buffer.BlockCopy(FilenameHash.ToCharArray(), 0, bytes, offset, length);

            return bytes;
        }
    }
}
