/*
 * Serialises one player's position, motion and status to a fixed-length byte array and back.
 * ToBytes writes the shared base header through BaseToBytes and then the fields in a fixed order.
 * FromBytes skips the header by starting at GetBaseSize, takes the packet id through GetPacketId,
 * and reads the fields back in that same order. Any change to the order or width of a field in one
 * method must be matched in the other and in GetSize.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{

	/// <summary>
	/// Status of a single player, written to and read from a fixed length byte array
	/// with FromBytes() and ToBytes().
	/// </summary>
	[Serializable]
	public class PlayerStatusPacket : Packet
	{
		public int UserId { get; set; }

		public float Latitude { get; set; }

		public float Longitude { get; set; }

		public float Heading { get; set; }

		public float Altitude { get; set; }

		public float SpeedMetresPerSecond { get; set; }

		public byte BattleStatus { get; set; }
		public byte Contamination { get; set; }
		public byte Instrumentation { get; set; }

		public PlayerStatusPacket(long packetId, int userId, float latitude, float longitude, float altitude,
			float heading, float speedMetresPerSecond, byte status, byte contamination, byte instrumentation)
		{
			PacketType = PacketType.PlayerStatus;
			PacketId = packetId;
			UserId = userId;
			Latitude = latitude;
			Longitude = longitude;
			Altitude = altitude;
			Heading = heading;
			SpeedMetresPerSecond = speedMetresPerSecond;
			BattleStatus = status;
			Contamination = contamination;
			Instrumentation = instrumentation;
		}


		/// <summary>
		/// The base header plus 27 bytes: 4 for the int UserId, 20 for five 4-byte floats and 3
		/// single bytes. With a base size B, BattleStatus sits at B+24 and Instrumentation at B+26.
		/// </summary>
		public override int GetSize()
		{
			//UserId, Latitude, Longitude, Altitude, Heading, SpeedMetresPerSecond, Status, Contamination, Instrumentation
			return GetBaseSize() + 4 + 20 + 3;
		}
		public override byte[] ToBytes()
		{

			var buffer = new byte[GetSize()];
			var offset = 0;
			// BaseToBytes returns the offset just past the header, so the field writes start
			// there.
			offset = BaseToBytes(buffer, offset);

			//writing the actual packet data
			BitConverter.GetBytes(UserId).CopyTo(buffer, offset);
			offset += 4;
			BitConverter.GetBytes(Latitude).CopyTo(buffer, offset);
			offset += 4;
			BitConverter.GetBytes(Longitude).CopyTo(buffer, offset);
			offset += 4;
			BitConverter.GetBytes(Altitude).CopyTo(buffer, offset);
			offset += 4;
			BitConverter.GetBytes(Heading).CopyTo(buffer, offset);
			offset += 4;
			BitConverter.GetBytes(SpeedMetresPerSecond).CopyTo(buffer, offset);
			offset += 4;
			buffer[offset] = BattleStatus;
			offset++;
			buffer[offset] = Contamination;
			offset++;
			buffer[offset] = Instrumentation;
			offset++;
			return buffer;
		}
		public static PlayerStatusPacket FromBytes(byte[] bytes)
		{
			var offset = GetBaseSize();
			var packetId = GetPacketId(bytes);
			var userId = BitConverter.ToInt32(bytes, offset);
			offset += 4;
			var latitude = BitConverter.ToSingle(bytes, offset);
			offset += 4;
			var longitude = BitConverter.ToSingle(bytes, offset);
			offset += 4;
			var altitude = BitConverter.ToSingle(bytes, offset);
			offset += 4;
			var heading = BitConverter.ToSingle(bytes, offset);
			offset += 4;
			// Speed falls back to 0 when fewer than four bytes remain at this position, and the
			// offset still advances by four.
			var metersPerSec = (offset + 4) <= bytes.Length ? BitConverter.ToSingle(bytes, offset) : 0;
			offset += 4;
			var battleSatus = bytes[offset]; offset++;
			var contType = bytes[offset]; offset++;
			var instType = bytes[offset]; offset++;
			return new PlayerStatusPacket(packetId, userId, latitude, longitude, altitude, heading, metersPerSec, battleSatus, contType, instType);

		}
	}
}
