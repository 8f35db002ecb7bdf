/*
 * Carries a user id, a one-byte notification type, an integer parameter and free text after the
 * shared Packet header. The text fills the rest of the packet as raw UTF-16 code units, two bytes
 * per char, with no length field. FromBytes therefore treats every byte after Param1 as text.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class NotificationPacket : Packet
    {
        public int UserId { get; set; }

        public NotificationType NotificationType { get; set; }

        public int Param1 { get; set; }

        public string Text { get; set; }

        public NotificationPacket(
            long packetId, int userId, NotificationType type, int param1, string text)
        {
            PacketType = PacketType.Notification;
            PacketId = packetId;
            UserId = userId;
            NotificationType = type;
            Param1 = param1;
            Text = text;
        }

        public static NotificationPacket FromBytes(byte[] bytes)
        {
            var offset = GetBaseSize();

            var packetId = GetPacketId(bytes);

            var userId = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);

            // The type is stored as a single byte, and ToBytes casts it to byte, so only values
            // from 0 to 255 round-trip.
            var notificationType = (NotificationType)bytes[offset];
            offset += sizeof(byte);

            var param1 = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);

            // Text runs to the end of the buffer, so 10 remaining bytes give 5 chars. An empty
            // remainder gives an empty string, so a null Text comes back as empty.
            var stringPartLength = bytes.Length - offset;
            var chars = new char[stringPartLength / 2];
            Buffer.BlockCopy(bytes, offset, chars, 0, stringPartLength);

            var text = new string(chars);

            return new NotificationPacket(packetId, userId, notificationType, param1, text);
        }

        /// <summary>
        /// Null or empty text adds nothing, giving header + 9 bytes, while a two-char text adds 4
        /// bytes.
        /// </summary>
        public override int GetSize()
        {
            return
                GetBaseSize() +
                sizeof(int) + //UserId
                sizeof(byte) + //NotificationType
                sizeof(int) + //Param1
                (string.IsNullOrEmpty(Text) ? 0 : Text.Length * 2); //Text
        }

        public override byte[] ToBytes()
        {
            var bytes = new byte[GetSize()];
            var offset = 0;

            offset = BaseToBytes(bytes, offset);

            BitConverter.GetBytes(UserId).CopyTo(bytes, offset);
            offset += sizeof(int);

            bytes[offset] = (byte)NotificationType;
            offset += sizeof(byte);

            BitConverter.GetBytes(Param1).CopyTo(bytes, offset);
            offset += sizeof(int);

            // Chars are block-copied in memory order, two bytes each, and FromBytes reverses this
            // with the same kind of copy.
            if (!string.IsNullOrEmpty(Text))
            {
                var length = Text.Length * 2;
                Buffer.BlockCopy(Text.ToCharArray(), 0, bytes, offset, length);
            }

            return bytes;
        }

    }
}
