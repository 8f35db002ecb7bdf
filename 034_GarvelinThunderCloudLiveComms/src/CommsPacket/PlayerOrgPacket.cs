using System.Linq;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
	/// <summary>
	/// Uses the new non-serialization bit shifting "FromBytes()" and "ToBytes()" methods with
	/// out of the box TCP sockets comms for communicating Battle Royale data for
	/// all players in the current Battle Royale match.
	/// </summary>
	public class PlayerOrgPacket : Packet
	{
		public PlayerOrgData[] PlayerOrgData { get; private set; }
		public byte PlayerCount { get; set; }

		public PlayerOrgPacket(long packetId, PlayerOrgData[] playerData)
		{
			PacketId = packetId;
			PacketType = PacketType.TorvavanPlayerOrg;
			PlayerOrgData = playerData;
			// Count is stored in one byte, so more than 255 players wraps and the roster no longer
			// round-trips.
			PlayerCount = (byte)playerData.Count();

		}
		public override int GetSize()
		{
			// Base header, then one count byte, then a fixed-size record per player.
			return PlayerOrgData.Count() * CommsPacket.PlayerOrgData.GetSize() + GetBaseSize() + 1;

		}
		public override byte[] ToBytes()
		{
			var buffer = new byte[GetSize()];
			var offset = 0;
			offset = BaseToBytes(buffer, offset);
			CopyToBuffer(buffer, ref offset, PlayerCount);
			foreach (var item in PlayerOrgData)
			{
				item.CopyTo(buffer, offset);
				offset += CommsPacket.PlayerOrgData.GetSize();
			}

			return buffer;
		}
		public static PlayerOrgPacket FromBytes(byte[] buffer)
		{
			var offset = GetBaseSize();
			var packetId = GetPacketId(buffer);
			// The count byte follows the base header and drives how many records are read back.
			var playerCount = ToByte(buffer, ref offset);
			var teamPlayerIds = new PlayerOrgData[playerCount];
			for (int i = 0; i < playerCount; i++)
			{
				teamPlayerIds[i] = CommsPacket.PlayerOrgData.FromBytes(buffer, ref offset);
			}
			return new PlayerOrgPacket(packetId, teamPlayerIds);
		}
	}

}
