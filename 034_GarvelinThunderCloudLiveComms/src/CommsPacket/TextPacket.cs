/*
 * Carries a text message with the sender's user id. After the 9-byte header come the 4-byte user
 * id and then the string's UTF-16 code units, 2 bytes each, with no length field. The text length
 * is inferred from the array length, so the text must stay the last field.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class TextPacket : Packet, IOnBehalfOfUserPacket
    {
		public string Text 
		{get; set; }
		
		public int	  UserId 
		{get; set; }
		
		public TextPacket (long packetId, int userId, string text) 
		{ 
            this.PacketType = PacketType.Text;
			PacketId = packetId;
			Text = text;
			UserId = userId;
		}
        
        public static TextPacket FromBytes(byte[] bytes) 
		{
			int offset = Packet.GetBaseSize();
			long packetId = GetPacketId(bytes);
			
            int    id  = BitConverter.ToInt32(bytes, offset);
		    offset += 4;
			
		    // Everything after the user id is taken as text; for example, a 17-byte array leaves 4
		    // bytes, which become 2 characters. Buffer.BlockCopy copies raw char memory, so the
		    // byte order is the host's.
		    int bytecount = bytes.Length - offset;
		    Char[] chars = new Char[bytecount / 2];
            Buffer.BlockCopy(bytes, offset, chars, 0, bytecount);
					
			return new TextPacket(packetId, id, new string(chars));
		}


        public override int GetSize() 
		{
            // Example for "Hi": 9 + 4 + 4 = 17 bytes.
            return Packet.GetBaseSize() + 
                4  + // userid
                Text.Length * 2;
		}

        
        public override byte[] ToBytes()
        {
            byte[] bytes = new byte[this.GetSize()];
            int offset = 0;
            
            offset = base.BaseToBytes(bytes, offset);

			BitConverter.GetBytes(UserId).CopyTo(bytes, offset);
            offset += 4;

            int length = Text.Length * 2;
            Buffer.BlockCopy(Text.ToCharArray(), 0, bytes, offset, length);

            return bytes;
        }
    }
}
