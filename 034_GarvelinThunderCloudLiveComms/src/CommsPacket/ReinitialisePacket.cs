/*
 * Builds a packet that carries only the shared base header, so its size equals GetBaseSize and
 * ToBytes writes nothing after BaseToBytes. FromBytes rebuilds it from the packet id alone.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
	public class ReinitialisePacket : Packet
	{
		public ReinitialisePacket(long packetId)
		{
			PacketId = packetId;
			PacketType = PacketType.Reinitialise;
		}
		public override int GetSize()
		{
			return GetBaseSize();
		}
		public override byte[] ToBytes()
		{
			var buffer = new byte[GetSize()];
			var offset = 0;
			offset = BaseToBytes(buffer, offset);
			return buffer;
		}
		public static ReinitialisePacket FromBytes(byte[] data, int offset = 0)
		{
			offset += GetBaseSize();
			return new ReinitialisePacket(GetPacketId(data));
		}
	}
}
