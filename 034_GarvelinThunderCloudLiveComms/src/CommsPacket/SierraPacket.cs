/*
 * Describes a device position report: a 4-byte id, an 18-character device id and five floats for
 * latitude, longitude, altitude, heading and speed. ToBytes writes these after the 9-byte header
 * in the order id, device id, floats, and FromBytes reads the same layout. The constructor
 * normalises the device id so that it encodes to 18 bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class SierraPacket : Packet
    {
        public float Latitude { get; set; }

        public float Longitude { get; set; }

        public string DevId { get; set; }

        public float Altitude { get; set; }

        public float Speed { get; set; }

        public float Heading { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// heading comes before speed here, matching the order of those two fields in the byte
        /// layout.
        /// </summary>
        public SierraPacket (	long		packetId, 
							int		id, 
							byte[]		devId, 
							float		latitude, 
							float		longitude, 
							float		altitude, 
							float		heading, 
							float		speed)
        {
            this.PacketType = PacketType.SierraModem;
			this.PacketId = packetId;		
            this.Id = id;
            // Forces the id to 18 characters: shorter ids gain leading spaces and longer ones keep
            // their first 18. Example: "ABC" becomes 15 spaces followed by "ABC". ASCII maps each
            // character to one byte, so these 18 characters later encode to 18 bytes.
            this.DevId = Encoding.ASCII.GetString(devId).PadLeft(18).Substring(0,18);
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Altitude = altitude;
            this.Heading = heading;
            this.Speed = speed;

        }

        /// <summary>
        /// 9 + 20 + 4 + 18 = 51 bytes, where 20 covers the five 4-byte floats and 18 the device id.
        /// </summary>
        public override int GetSize()
        {
            return Packet.GetBaseSize() + 
            20 /* location */ + 
            4 /* user id */+ 18;
        }

        public override byte[] ToBytes()
        {
            byte[] bytes = new byte[this.GetSize()];

            int offset = 0;


            offset = base.BaseToBytes(bytes, offset);

            BitConverter.GetBytes(Id).CopyTo(bytes, offset);
            offset += 4;

            Encoding.ASCII.GetBytes(DevId).CopyTo(bytes, offset);
            // Advances by the character count, which equals the byte count under ASCII; the layout
            // relies on DevId being 18 characters, as the constructor makes it.
            offset += DevId.Length;
            
            BitConverter.GetBytes(Latitude).CopyTo(bytes, offset);
            offset += 4;

            BitConverter.GetBytes(Longitude).CopyTo(bytes, offset);
            offset += 4;
       
            BitConverter.GetBytes(Altitude).CopyTo(bytes, offset);
            offset += 4;

            BitConverter.GetBytes(Heading).CopyTo(bytes, offset);
            offset += 4;

            BitConverter.GetBytes(Speed).CopyTo(bytes, offset);
            offset += 4;
            
            return bytes;
        }

        public static SierraPacket FromBytes(byte[] bytes)
        {
            int offset = Packet.GetBaseSize();
			long packetId = GetPacketId(bytes);
			
		    int id = BitConverter.ToInt32(bytes, offset);
            offset += 4;

            // The device id has no length prefix and always occupies the 18 bytes starting at
            // offset 13.
            byte[] imeiBytes = new byte[18];
            Buffer.BlockCopy(bytes, offset, imeiBytes, 0, 18);
            offset += 18;

			float latitude = BitConverter.ToSingle(bytes, offset);
            offset += 4;
			
			float longitude = BitConverter.ToSingle(bytes, offset);
            offset += 4;
			
			float altitude = BitConverter.ToSingle(bytes, offset);
            offset += 4;

            float heading = BitConverter.ToSingle(bytes, offset);
            offset += 4;

            float speed = BitConverter.ToSingle(bytes, offset);
            offset += 4;
            
            
			return new SierraPacket(packetId, id, imeiBytes, latitude, longitude, altitude, heading, speed);
        }
    }
}
