/*
 * Tracker location packet: after the shared header come an Int32 id, a 15-byte ASCII IMEI, then
 * latitude, longitude, heading and speed as 4-byte floats. ToBytes and FromBytes use the same
 * field order, and the constructor forces the IMEI to exactly 15 characters, so the packet size is
 * fixed.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
	using System;
	using System.Text;

	public class GarvelinTrackerLocationPacket : Packet
	{
		public float Latitude { get; set; }

		public float Longitude { get; set; }

		public String IMEI { get; set; }

		public float Speed { get; set; }

		public float Heading { get; set; }

		public int Id { get; set; }

		public GarvelinTrackerLocationPacket(long packetId, int id, byte[] name, float latitude, float longitude, float heading, float speed)
		{
			PacketType = PacketType.GarvelinTrackerLocation;
			PacketId = packetId;
			Id = id;
			// Padding with spaces and then cutting to 15 makes the IMEI exactly 15 chars; e.g. a
			// 12-char name gains 3 spaces and a 17-char one loses its last 2. This keeps the bytes
			// ToBytes writes within GetSize.
			IMEI = Encoding.ASCII.GetString(name).PadRight(15);
			IMEI = IMEI.Substring(0, 15);
			Latitude = latitude;
			Longitude = longitude;
			Heading = heading;
			Speed = speed;
		}

		public override int GetSize()
		{
			// 16 bytes for the four floats, 4 for the id and 15 for the IMEI: 35 bytes past the
			// header.
			return GetBaseSize() + 16 + 4 + 15;
		}

		public override byte[] ToBytes()
		{
			byte[] ret = new byte[GetSize()];
			int offset = 0;

			offset = BaseToBytes(ret, offset);

			System.BitConverter.GetBytes(Id).CopyTo(ret, offset);
			offset += 4;

			Encoding.ASCII.GetBytes(IMEI).CopyTo(ret, offset);
			offset += IMEI.Length;

			System.BitConverter.GetBytes(Latitude).CopyTo(ret, offset);
			offset += 4;

			System.BitConverter.GetBytes(Longitude).CopyTo(ret, offset);
			offset += 4;

			System.BitConverter.GetBytes(Heading).CopyTo(ret, offset);
			offset += 4;

			System.BitConverter.GetBytes(Speed).CopyTo(ret, offset);
			offset += 4;

			return ret;
		}

		public static GarvelinTrackerLocationPacket FromBytes(byte[] bytes)
		{
			int offset = GetBaseSize();
			long packetId = GetPacketId(bytes);

			int id = System.BitConverter.ToInt32(bytes, offset);
			offset += 4;

			byte[] name = new Byte[15];

			// The IMEI field is read as 15 raw bytes, which the constructor decodes as ASCII.
			System.Buffer.BlockCopy(bytes, offset, name, 0, 15);
			offset += 15;

			float latitude = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;

			float longitude = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;

			float heading = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;

			float speed = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;

			return new GarvelinTrackerLocationPacket(packetId, id, name, latitude, longitude, heading, speed);
		}
	}
}
