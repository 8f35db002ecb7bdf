/*
 * Serializes a user's position report into a fixed 24-byte body after the shared header: latitude,
 * longitude, altitude, heading, speed and a colour byte. LocationPacket2 extends it with one
 * trailing flags byte. The body is laid out as an int and two floats, then a 4-byte slot holding
 * the 2-byte altitude, the colour byte and one padding byte, then heading and speed.
 * LocationPacket2 reuses the base serializer and parser and only appends its byte, so the base
 * layout must stay valid for both classes.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// JsonDerivedType lets System.Text.Json, when serializing through the LocationPacket type, tag
    /// LocationPacket2 instances with the "LocationPacket2" discriminator and restore them as that
    /// type.
    /// </summary>
    [Serializable]
    [JsonDerivedType(typeof(LocationPacket2), "LocationPacket2")]
    public class LocationPacket : Packet
    {
        public int UserId { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public float Heading { get; set; }
        public ushort Altitude { get; set; }
        public float SpeedMetresPerSecond { get; set; }
        public byte Colour { get; set; }

        public LocationPacket(long packetId, int userId, float latitude, float longitude, ushort altitude, float heading, float speedMetresPerSecond, byte colour)
        {
            PacketType = PacketType.Location;

            PacketId = packetId;
            UserId = userId;
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
            // A NaN heading is stored as 0, so a constructed packet never carries NaN there.
            Heading = float.IsNaN(heading) ? 0 : heading;
            SpeedMetresPerSecond = speedMetresPerSecond;
            Colour = colour;
        }

        public override int GetSize()
        {
            // Example: 4 bytes for the user id plus 20 for lat, lon, the altitude/colour/padding
            // slot, heading and speed gives header + 24.
            return GetBaseSize() + 
                sizeof(int) + // userId
                (sizeof(float) * 5)  // rest of data
                ;
        }

        public override byte[] ToBytes()
        {
            var buffer = new byte[GetSize()];
            int offset = 0;
            offset = BaseToBytes(buffer, offset);

            BitConverter.GetBytes(UserId).CopyTo(buffer, offset);
            offset += sizeof(int);

            BitConverter.GetBytes(Latitude).CopyTo(buffer, offset);
            offset += sizeof(float);

            BitConverter.GetBytes(Longitude).CopyTo(buffer, offset);
            offset += sizeof(float);
            
            BitConverter.GetBytes(Altitude).CopyTo(buffer, offset);
            offset+=sizeof(ushort);
            
            // The colour byte is followed by one unused byte, which keeps that slot 4 bytes wide
            // as GetSize counts it and places heading 16 bytes into the body.
            buffer[offset] = Colour;
            offset++;
            offset++;// Alignment

            BitConverter.GetBytes(Heading).CopyTo(buffer, offset);
            offset+=sizeof(float);

            BitConverter.GetBytes(SpeedMetresPerSecond).CopyTo(buffer, offset);
            offset+=sizeof(float);
            return buffer;
        }

        public static LocationPacket FromBytes(byte[] bytes)
        {
            int offset = GetBaseSize();
            
            long packetId = GetPacketId(bytes);
            int userId = BitConverter.ToInt32(bytes, offset);
            offset += sizeof(int);
            float lat = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(float);
            float lon = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(float);
            ushort alt = BitConverter.ToUInt16(bytes, offset);
            offset += sizeof(ushort);
            var colour = bytes[offset++];
            offset++; //align

            float heading = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(float);
            // Speed is read only when four bytes remain, so a body that ends after heading parses
            // with speed 0.
            float speedMetresSec = offset + 4 <= bytes.Length ? BitConverter.ToSingle(bytes, offset) : 0;

            var result = new LocationPacket(packetId, userId, lat, lon, alt, heading, speedMetresSec, colour);

            return result;
        }


        public override string ToString()
        {
            return string.Format("user id={0}, lat:{1}, lon:{2}, alt:{3},heading:{4}, speed:{5},color:{6}",
                UserId,
                Latitude.ToString("0.0000"),
                Longitude.ToString("0.0000"),
                Altitude.ToString("0.0"),
                Heading,
                SpeedMetresPerSecond,
                Colour);
        }
    }


    [Serializable]
    public class LocationPacket2 : LocationPacket
    {
        [Flags]
        public enum StatusFlags
        {
            /// <summary>
            /// Bit value for Flags; because Flags is a plain byte, this bit is tested by casting
            /// the enum value.
            /// </summary>
            IsTracker = 1
        }

        public byte Flags { get; set; } = 0x00;

        public LocationPacket2(
            long packetId,
            int userId,
            float latitude,
            float longitude,
            ushort altitude,
            float heading,
            float speedMetresPerSecond,
            byte colour,
            byte flags) :
            base(packetId, userId, latitude, longitude, altitude, heading, speedMetresPerSecond, colour)
        {
            // Replaces the Location type that the base constructor set.
            PacketType = PacketType.Location2;
            Flags = flags;
        }

        public override int GetSize()
        {
            // One byte more than the base, giving header + 25.
            return base.GetSize() + sizeof(byte);
        }

        public override byte[] ToBytes()
        {
            var buffer = new byte[GetSize()];
            var offset = 0;

            // base.ToBytes calls the virtual GetSize, which resolves here, so it returns a buffer
            // one byte longer than its content. Only the first GetSize() - 1 bytes, which form the
            // base layout, are copied.
            Array.Copy(base.ToBytes(), buffer, GetSize() - sizeof(byte));
            offset = GetSize() - sizeof(byte);

            // Flags occupies the final byte.
            buffer[offset] = Flags;
            
            return buffer;
        }

        public static LocationPacket2 FromBytes(byte[] bytes)
        {
            // The base parser reads the shared 24-byte body and returns a plain LocationPacket, so
            // its GetSize gives the base size, which is exactly the offset of the flags byte.
            var prevPacket = LocationPacket.FromBytes(bytes);

            var offset = prevPacket.GetSize();
            // Unlike speed, the flags byte has no length check and must be present.
            var newFlags = bytes[offset++];

            var result = new LocationPacket2(
                prevPacket.PacketId,
                prevPacket.UserId,
                prevPacket.Latitude,
                prevPacket.Longitude,
                prevPacket.Altitude,
                prevPacket.Heading,
                prevPacket.SpeedMetresPerSecond,
                prevPacket.Colour,
                newFlags);

            return result;
        }

        public override string ToString()
        {
            return string.Format("user id={0}, lat:{1}, lon:{2}, alt:{3},heading:{4}, speed:{5}, color:{6}, flags:{7:X}",
                UserId,
                Latitude.ToString("0.0000"),
                Longitude.ToString("0.0000"),
                Altitude.ToString("0.0"),
                Heading,
                SpeedMetresPerSecond,
                Colour,
                Flags);
        }
    }
}
