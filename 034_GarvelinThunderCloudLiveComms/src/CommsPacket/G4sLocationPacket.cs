/*
 * Converts a location record between an object and a fixed-length byte layout. ToBytes writes the
 * base header through BaseToBytes, then the fields in a set order. FromBytes skips that header,
 * reads the same fields in the same order and rebuilds the object through the constructor. The
 * field order, the offsets and GetSize must therefore change together.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class G4sLocationPacket : Packet
    {
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public string Name { get; set; }
        public float Speed { get; set; }
        public float Heading { get; set; }
        public int Id { get; set; }
        public int Cep { get; set; }
        public byte FixType { get; set; }

        public G4sLocationPacket(long packetId, int id, byte[] name, Single latitude, Single longitude, Single heading, float speed, byte fix, int cep)
            :base()
        {
            PacketType = PacketType.G4sLocation;
            PacketId = packetId;
            Id = id;
            // The name arrives as raw bytes and is decoded as ASCII. FromBytes passes its whole
            // 15-byte slot, so any zero padding in that slot stays in the string.
            Name = Encoding.ASCII.GetString(name);
            Latitude = latitude;
            Longitude = longitude;
            Heading = heading;
            Speed = speed;
            FixType = fix;
            Cep = cep;
        }

        public override int GetSize()
        {
            // The payload is 40 bytes: six four-byte values (16 + 8), the one-byte fix type and
            // the 15-byte name.
            return GetBaseSize() + 16 + 8 + 1 + 15;
        }

        public override byte[] ToBytes()
        {
            byte[] buff = new byte[GetSize()];

            int index = 0;
            index = BaseToBytes(buff, index);

            BitConverter.GetBytes(Id).CopyTo(buff, index);
            index += 4;
            // The name has a fixed 15-byte slot, and a shorter name leaves the rest of the freshly
            // zeroed buffer as padding.
            Encoding.ASCII.GetBytes(Name).CopyTo(buff, index);
            index += 15;

            // BitConverter writes in the machine's own byte order, so both ends must share the
            // same endianness.
            BitConverter.GetBytes(Latitude).CopyTo(buff, index);
            index += 4;
            BitConverter.GetBytes(Longitude).CopyTo(buff, index);
            index += 4;
            buff[index] = FixType;
            index++;
            BitConverter.GetBytes(Cep).CopyTo(buff, index);
            index += 4;

            BitConverter.GetBytes(Heading).CopyTo(buff, index);
            index += 4;
            BitConverter.GetBytes(Speed).CopyTo(buff, index);
            index += 4;

            return buff;
        }

        public static G4sLocationPacket FromBytes(byte[] bytes)
        {
            // Reading starts right after the base header, at the same offset where ToBytes began
            // writing.
            int index = GetBaseSize();

            long packetId = GetPacketId(bytes);

            int id = BitConverter.ToInt32(bytes, index);
            index += 4;

            byte[] name = new byte[15];

            Buffer.BlockCopy(bytes, index, name, 0, 15);
            index += 15;


            float latitude = BitConverter.ToSingle(bytes, index);
            index += 4;

            float longitude = BitConverter.ToSingle(bytes, index);
            index += 4;

            byte fix = bytes[index];
            index += 1;

            int cep = BitConverter.ToInt32(bytes, index);
            index += 4;

            float heading = BitConverter.ToSingle(bytes, index);
            index += 4;

            float speed = BitConverter.ToSingle(bytes, index);

            index += 4;
            return new G4sLocationPacket(packetId, id, name, latitude, longitude, heading, speed, fix, cep);
        }
    }
}
