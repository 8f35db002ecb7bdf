/*
 * Ack packet: the shared header followed by one 8-byte AckId, written by ToBytes and read back at
 * the same offset by FromBytes, which takes the packet id from the header.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
	public class AckPacket : Packet
	{
		public long AckId { get; set; }

		public AckPacket(long packetId, long ackId)
		{
			PacketType = PacketType.Ack;
			PacketId = packetId;
			AckId = ackId;
		}

		public override int GetSize()
		{
			// The body past the header is just the Int64 AckId.
			return GetBaseSize() + 8;
		}

		public override byte[] ToBytes()
		{
			byte[] ret = new byte[GetSize()];
			int offset = 0;

			offset = BaseToBytes(ret, offset);

			System.BitConverter.GetBytes(AckId).CopyTo(ret, offset);
			offset += 8;

			return ret;
		}

		public static AckPacket FromBytes(byte[] bytes)
		{
			int offset = GetBaseSize();
			long packetId = GetPacketId(bytes);

			long ackId = System.BitConverter.ToInt64(bytes, offset);
			offset += 8;

			return new AckPacket(packetId, ackId);
		}
	}
}
