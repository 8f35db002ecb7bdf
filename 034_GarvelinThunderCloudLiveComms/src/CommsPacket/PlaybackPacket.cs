/*
 * Carries a single int count after the common header, so its binary form is 13 bytes: the type
 * byte, the 8-byte id, then the 4-byte count, which ToBytes writes and FromBytes reads with
 * BitConverter.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class PlaybackPacket : Packet
    {
		public int Count { get; set;}
        
		public PlaybackPacket (long packetId, int count) 
		{
            this.PacketType = PacketType.Playback;
			PacketId = packetId;
			Count = count;
		}
        
        public static PlaybackPacket FromBytes(byte[] bytes) 
		{
			int offset = Packet.GetBaseSize();
			
			long packetId = GetPacketId(bytes);
			
			// Reads the count at offset 9 without checking the array length; a shorter array makes
			// BitConverter throw ArgumentException.
			int count = BitConverter.ToInt32(bytes, offset);
					
			return new PlaybackPacket(packetId, count);
		}

        public override int GetSize() 
		{
            return Packet.GetBaseSize() + 4;
		}
        
        public override byte[] ToBytes()
        {
            byte[] bytes = new byte[this.GetSize()];
            int offset = 0;
            
            offset = base.BaseToBytes(bytes, offset);

            BitConverter.GetBytes(Count).CopyTo(bytes, offset);

            return bytes;
        }
    }
}
