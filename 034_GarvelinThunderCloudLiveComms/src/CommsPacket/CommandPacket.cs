/*
 * Builds and parses the command packet: ToBytes writes the shared header through BaseToBytes and
 * then the command and user id after it, and FromBytes reads them back from the same offsets,
 * taking the packet id from the header with GetPacketId.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// Base header, a one-byte command and the Int32 user id it concerns: 9 + 1 + 4 = 14 bytes.
    /// </summary>
    [Serializable]
    public class CommandPacket : Packet
    {
        public Command Command { get; set; }

        public int UserId { get; set; }

        public CommandPacket(long packetId, Command command, int userId)
        {
            PacketType = PacketType.Command;
            PacketId = packetId;
            Command = command;
            UserId = userId;
        }

        public static CommandPacket FromBytes(byte[] bytes)
        {
            var offset = GetBaseSize();

            var packetId = GetPacketId(bytes);

            // Any byte value is cast to Command without a check; with the 9-byte header the
            // command sits at index 9.
            var command = (Command)bytes[offset];
            offset += sizeof(byte);

            // BitConverter uses the machine's byte order, so ToBytes and FromBytes agree on one
            // platform; the id fills indexes 10 to 13.
            var userId = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);

            return new CommandPacket(packetId, command, userId);
        }

        public override byte[] ToBytes()
        {
            var bytes = new byte[GetSize()];
            var offset = 0;

            offset = BaseToBytes(bytes, offset);

            bytes[offset] = (byte)Command;
            offset += sizeof(byte);

            BitConverter.GetBytes(UserId).CopyTo(bytes, offset);
            offset += sizeof(int);

            return bytes;
        }

        public override int GetSize()
        {
            return
                GetBaseSize() +
                sizeof(byte) + //Command
                sizeof(int); //UserId
        }
    }
}
