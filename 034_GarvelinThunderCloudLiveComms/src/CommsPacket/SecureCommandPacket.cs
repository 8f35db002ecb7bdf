/*
 * Extends the command packet with a UTF-8 token appended after the command byte and the user id.
 * The token has no length field and runs to the end of the buffer, so FromBytes decodes every
 * remaining byte as the token.
 */
using System;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class SecureCommandPacket : CommandPacket
    {
        public string Token { get; set; }

        public SecureCommandPacket(long packetId, Command command, int userId, string token)
            : base(packetId, command, userId)
        {
            // Assigned after the base constructor has run, so this type replaces whatever type
            // CommandPacket set.
            PacketType = PacketType.SecureCommand;

            Token = token;
        }

        public static SecureCommandPacket FromBytes(byte[] bytes)
        {
            var offset = GetBaseSize();

            var packetId = GetPacketId(bytes);

            var command = (Command)bytes[offset];
            offset += sizeof(byte);

            var userId = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);

            var stringPartLength = bytes.Length - offset;
            var bytesPart = new byte[stringPartLength];
            Buffer.BlockCopy(bytes, offset, bytesPart, 0, stringPartLength);

            var token = Encoding.UTF8.GetString(bytesPart);

            return new SecureCommandPacket(packetId, command, userId, token);
        }

        /// <summary>
        /// GetSize covers only the fixed part, so the buffer adds the token's UTF-8 byte count. A
        /// token of abc gives header + 5 + 3 bytes, and a single é adds 2. A null Token makes
        /// Encoding.GetBytes throw ArgumentNullException.
        /// </summary>
        public override byte[] ToBytes()
        {
            var tokenBytes = Encoding.UTF8.GetBytes(Token);

            var bytes = new byte[GetSize() + tokenBytes.Length];
            var offset = 0;

            offset = BaseToBytes(bytes, offset);

            new[] { (byte)Command }.CopyTo(bytes, offset);
            offset += sizeof(byte);

            BitConverter.GetBytes(UserId).CopyTo(bytes, offset);
            offset += sizeof(int);

            // Copy the token
            Array.Copy(tokenBytes, 0, bytes, offset, tokenBytes.Length);

            return bytes;
        }

        /// <summary>
        /// Counts only the header, the command byte and the user id. A caller that needs the full
        /// serialised length must add the token bytes, as ToBytes does.
        /// </summary>
        public override int GetSize()
        {
            return
                GetBaseSize() +
                sizeof(byte) + //Command
                sizeof(int); //UserId
        }
    }
}
