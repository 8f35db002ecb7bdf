/*
 * Converts a group invitation to and from a fixed-length byte array that follows the shared Packet
 * header. The invitation holds a sender, a recipient, a set id and an acceptance flag. ToBytes and
 * FromBytes must keep the same field order: sender, recipient, set, then the one-byte flag.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class GroupInvitePacket : Packet
    {
        public int SenderId { get; set; }
        public int RecipientId { get; set; }
        public int SetId { get; set; }
        public bool Accepted { get; set; }

        /// <summary>
        /// The arguments take setId before senderId, which is not the order used on the wire, so
        /// positional calls need care.
        /// </summary>
        public GroupInvitePacket(long packetId, int setId, int senderId, int recipientId,bool accepted)
        {
            PacketType = PacketType.GroupInvite;

            PacketId = packetId;
            SetId = setId;
            SenderId = senderId;
            RecipientId = recipientId;
            Accepted = accepted;
        }

        public override int GetSize()
        {
            // Three 4-byte ints plus one byte for the bool, so the body is 13 bytes after the
            // header.
            return GetBaseSize() + 4 + 4 + 4 +1;
        }

        public static GroupInvitePacket FromBytes(byte[] bytes)
        {
            // The body starts right after the header, and GetPacketId reads the packet id from the
            // header separately.
            int pos = GetBaseSize();

            long packetId = GetPacketId(bytes);
            int senderId = BitConverter.ToInt32(bytes, pos);
            pos += 4;
            int recipientId = BitConverter.ToInt32(bytes, pos);
            pos += 4;

            int setId = BitConverter.ToInt32(bytes, pos);
            pos += 4;
            // BitConverter.ToBoolean treats any nonzero byte as true.
            bool accepted = BitConverter.ToBoolean(bytes, pos);
            pos+=1;
            
            return new GroupInvitePacket(packetId, setId, senderId, recipientId,accepted);
        }

        public override byte[] ToBytes()
        {
            byte[] buffer = new byte[GetSize()];
            int offset = 0;
            offset = BaseToBytes(buffer, offset);

            BitConverter.GetBytes(SenderId).CopyTo(buffer, offset);
            offset += 4;

            BitConverter.GetBytes(RecipientId).CopyTo(buffer, offset);
            offset += 4;

            BitConverter.GetBytes(SetId).CopyTo(buffer, offset);
            offset += 4;

            BitConverter.GetBytes(Accepted).CopyTo(buffer, offset);
            offset+=1;

            return buffer;
        }
    }
}
