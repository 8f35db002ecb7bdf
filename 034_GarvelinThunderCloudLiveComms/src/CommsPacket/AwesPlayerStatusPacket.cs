/*
 * Carries one player's position and state as a fixed body after the shared Packet header: a 4-byte
 * user id, five 4-byte floats and three single bytes. ToBytes writes them with BitConverter, so
 * numbers follow the machine's byte order, and FromBytes reads them back in the same order. On the
 * wire, altitude comes before heading, which matches the constructor's parameter order rather than
 * the order of the property declarations.
 */
using System;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class AwesPlayerStatusPacket : Packet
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

        /// <summary>
        /// Parameters run latitude, longitude, altitude, heading, then speed, and the status
        /// parameter is stored in BattleStatus.
        /// </summary>
        public AwesPlayerStatusPacket(long packetId,
            int userId, float latitude, float longitude, float altitude, float heading,
            float speedMetresPerSecond, byte status, byte contamination, byte instrumentation)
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
        /// Header + 4 + 5 * 4 + 3 = header + 27 bytes.
        /// </summary>
        public override int GetSize()
        {
            return
                GetBaseSize() +
                sizeof(int) +
                sizeof(float) * 5 +
                sizeof(byte) * 3;
        }

        public override byte[] ToBytes()
        {
            var bytes = new byte[GetSize()];
            var offset = 0;

            offset = BaseToBytes(bytes, offset);

            // Each value is converted to its own small array and copied in. The offset is then
            // advanced by the type's size, since CopyTo leaves it unchanged.
            BitConverter.GetBytes(UserId).CopyTo(bytes, offset);
            offset += sizeof(int);

            BitConverter.GetBytes(Latitude).CopyTo(bytes, offset);
            offset += sizeof(float);

            BitConverter.GetBytes(Longitude).CopyTo(bytes, offset);
            offset += sizeof(float);

            BitConverter.GetBytes(Altitude).CopyTo(bytes, offset);
            offset += sizeof(float);

            BitConverter.GetBytes(Heading).CopyTo(bytes, offset);
            offset += sizeof(float);

            BitConverter.GetBytes(SpeedMetresPerSecond).CopyTo(bytes, offset);
            offset += sizeof(float);

            // The three state bytes fill the last three positions of the array.
            bytes[offset] = BattleStatus;
            offset += sizeof(byte);

            bytes[offset] = Contamination;
            offset += sizeof(byte);

            bytes[offset] = Instrumentation;
            offset += sizeof(byte);

            return bytes;
        }

        /// <summary>
        /// Reads the body from just after the header, in the same order ToBytes writes it, and
        /// takes the packet id from the header.
        /// </summary>
        public static AwesPlayerStatusPacket FromBytes(byte[] bytes)
        {
            var offset = GetBaseSize();

            var packetId = GetPacketId(bytes);

            var userId = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);

            var latitude = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(float);

            var longitude = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(float);

            var altitude = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(float);

            var heading = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(float);

            // Speed is decoded only when four bytes remain for it, and is 0 otherwise. The offset
            // moves on by four in either case.
            var speed = offset + sizeof(float) <= bytes.Length ? BitConverter.ToSingle(bytes, offset) : 0.0f;
            offset += sizeof(float);

            var status = bytes[offset];
            offset += sizeof(byte);

            var contamination = bytes[offset];
            offset += sizeof(byte);

            var instrumentation = bytes[offset];
            offset += sizeof(byte);

            return new AwesPlayerStatusPacket(packetId, userId, latitude, longitude,
                altitude, heading, speed, status, contamination, instrumentation);
        }
    }
}
