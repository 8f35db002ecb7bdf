/*
 * Carries a text message with a sender id and a recipient id. The layout is the 9-byte header, the
 * 4-byte UserId, the 4-byte RecipientId, then the text as 2-byte UTF-16 code units up to the end
 * of the array. It differs from TextPacket only by the added recipient id, and it does not
 * implement IOnBehalfOfUserPacket even though it has a UserId.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class TextPacket2 : Packet
    {
		public string Text 
		{get; set; }
		
		public int	  UserId 
		{get; set; }

        public int RecipientId
		{get; set; }
		
		public TextPacket2 (long packetId, 
						int userId, 
						int recipientId, 
						string text) 
		{ 
            this.PacketType = PacketType.Text2;
			PacketId = packetId;
			Text = text;
			UserId = userId;
			RecipientId = recipientId;
		}
        
        public static TextPacket2 FromBytes(byte[] bytes) 
		{
			int offset = Packet.GetBaseSize();
			long packetId = GetPacketId(bytes);
			
            int userid = BitConverter.ToInt32(bytes, offset);
		    offset += 4;
		    int recipientid = BitConverter.ToInt32(bytes, offset);
		    offset += 4;
			
		    // The text starts at offset 17 and runs to the end; a 21-byte array leaves 4 bytes,
		    // which become 2 characters.
		    int bytecount = bytes.Length - offset;
		    Char[] chars = new Char[bytecount / 2];
            Buffer.BlockCopy(bytes, offset, chars, 0, bytecount);
					
			return new TextPacket2(packetId, userid, recipientid, new string(chars));
		}

        /// <summary>
        /// Example for "Hi": 9 + 4 + 4 + 4 = 21 bytes, matching the length FromBytes infers from
        /// the array.
        /// </summary>
        public override int GetSize() 
		{
            return Packet.GetBaseSize() + 
                4 /* userid*/ + 
                4 /* recipientid*/ + 
                Text.Length * 2;
		}
        
        public override byte[] ToBytes()
        {
            byte[] bytes = new byte[this.GetSize()];
            int offset = 0;
            
            
            offset = base.BaseToBytes(bytes, offset);

            BitConverter.GetBytes(UserId).CopyTo(bytes, offset);
            offset += 4;

            BitConverter.GetBytes(RecipientId).CopyTo(bytes, offset);
            offset += 4;

            int length = Text.Length * 2;
            Buffer.BlockCopy(Text.ToCharArray(), 0, bytes, offset, length);

            return bytes;
        }
    }
}
