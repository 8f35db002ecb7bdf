/*
 * Holds one obstacle or minefield record in a fixed 92-byte layout. It has a centre point, two
 * values written raw, and five further lat/lon pairs that ToXml divides by 10^7 like the centre.
 * CopyTo writes it after a packet header and FromBytes reads it back through the Packet helpers.
 * FromTorvavanData reads the same order from a whole TorvavanPacket buffer after checking the type
 * byte. GetSize gives the fixed width that callers allocate, and ToXml renders an obstacle element
 * with trimmed names.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// One obstacle or minefield record; the field order here is the wire order shared by CopyTo,
    /// FromBytes, FromTorvavanData and GetSize.
    /// </summary>
    public class ObstacleData
    {
        /// <summary>
        /// The 15-byte force-name slot, the same width as in the indirect-fire record.
        /// </summary>
        public const int ForceNameLength = 15;
        /// <summary>
        /// The display-id slot is 8 bytes here, wider than the 5 in IndirectFireData, so the two
        /// layouts differ from this slot onward.
        /// </summary>
        public const int DisplayIdLength = 8;

        public int MissionId { get; set; }
		public byte[] ForceName { get; set; }
		/// <summary>
		/// Int32 is the same type as int. This is written as 4 bytes at record offset 19, straight
		/// after the force-name slot.
		/// </summary>
		public Int32 ForceColour { get; set; }
		public byte[] DisplayId { get; set; }
        public byte ObstacleType { get; set; }
        public byte Status { get; set; }
        public byte AreaType { get; set; }
        public int Lat { get; set; }
        public int Lon { get; set; }
        /// <summary>
        /// Orientation sits at record offset 42. V1 follows at 44, V2 at 48 and V3Lat at 52.
        /// </summary>
        public UInt16 Orientation { get; set; }
        public int V1 { get; set; }
        public int V2 { get; set; }
        /// <summary>
        /// The five pairs V3 to V7 fill record offsets 52 to 91. Each pair takes eight bytes,
        /// latitude first.
        /// </summary>
        public int V3Lat { get; set; }
        public int V3Lon { get; set; }
        public int V4Lat { get; set; }
        public int V4Lon { get; set; }
        public int V5Lat { get; set; }
        public int V5Lon { get; set; }
        public int V6Lat { get; set; }
        public int V6Lon { get; set; }
        public int V7Lat { get; set; }
        public int V7Lon { get; set; }

        public ObstacleData() { }

        /// <summary>
        /// Only over-long arrays are rejected; shorter ones are stored as given and written
        /// zero-padded to the width GetSize reserves.
        /// </summary>
        public ObstacleData(int id, byte[] forceName, int colour, byte[] displayId, byte type, byte status, byte areaType, int lat, int lon, UInt16 orientation, int v1, int v2, int v3Lat, int v3Lon, int v4Lat, int v4Lon, int v5Lat, int v5Lon, int v6Lat, int v6Lon, int v7Lat, int v7Lon)
        {
            // A null array throws NullReferenceException here, not ArgumentException.
            if (forceName.Length > ForceNameLength)
                throw new ArgumentException("ForceName too long");
            if (displayId.Length > DisplayIdLength)
                throw new ArgumentException("DisplayId too long");
            this.MissionId = id;
			this.ForceName = forceName;
			this.ForceColour = colour;
			this.DisplayId = displayId;
            this.ObstacleType = type;
            this.Status = status;
            this.AreaType = areaType;
            this.Lat = lat;
            this.Lon = lon;
            this.Orientation = orientation;
            this.V1 = v1;
            this.V2 = v2;
            this.V3Lat = v3Lat;
            this.V3Lon = v3Lon;
            this.V4Lat = v4Lat;
            this.V4Lon = v4Lon;
            this.V5Lat = v5Lat;
            this.V5Lon = v5Lon;
            this.V6Lat = v6Lat;
            this.V6Lon = v6Lon;
            this.V7Lat = v7Lat;
            this.V7Lon = v7Lon;
        }

        /// <summary>
        /// The caller must size the buffer with GetSize; shorter arrays still take their full width
        /// so that every following field lands at its fixed offset.
        /// </summary>
        public void CopyTo(byte[] buffer, int offset)
        {
            // The local offset moves forward with each write. After V7Lon it is 92 bytes past the
            // start, matching GetSize.
            Packet.CopyToBuffer(buffer, ref offset, MissionId);
            Packet.CopyToBuffer(buffer, ref offset, ForceName);
            // A 6-byte name skips 9 bytes, so ForceColour still lands at record offset 19.
            offset += ForceNameLength - ForceName.Length;
            Packet.CopyToBuffer(buffer, ref offset, ForceColour);
            Packet.CopyToBuffer(buffer, ref offset, DisplayId);
            // A 5-byte display id skips 3 bytes, keeping ObstacleType at record offset 31.
            offset += DisplayIdLength - DisplayId.Length;
            // ObstacleType comes before Status here, so the byte order differs from the
            // Status-first layout of IndirectFireData.
            Packet.CopyToBuffer(buffer, ref offset, ObstacleType);
            Packet.CopyToBuffer(buffer, ref offset, Status);
            Packet.CopyToBuffer(buffer, ref offset, AreaType);
            Packet.CopyToBuffer(buffer, ref offset, Lat);
            Packet.CopyToBuffer(buffer, ref offset, Lon);
            Packet.CopyToBuffer(buffer, ref offset, Orientation);
            Packet.CopyToBuffer(buffer, ref offset, V1);
            Packet.CopyToBuffer(buffer, ref offset, V2);
            Packet.CopyToBuffer(buffer, ref offset, V3Lat);
            Packet.CopyToBuffer(buffer, ref offset, V3Lon);
            Packet.CopyToBuffer(buffer, ref offset, V4Lat);
            Packet.CopyToBuffer(buffer, ref offset, V4Lon);
            Packet.CopyToBuffer(buffer, ref offset, V5Lat);
            Packet.CopyToBuffer(buffer, ref offset, V5Lon);
            Packet.CopyToBuffer(buffer, ref offset, V6Lat);
            Packet.CopyToBuffer(buffer, ref offset, V6Lon);
            Packet.CopyToBuffer(buffer, ref offset, V7Lat);
            Packet.CopyToBuffer(buffer, ref offset, V7Lon);
        }

        /// <summary>
        /// The two slots are read through Packet.ToArray with the fixed widths 15 and 8. Every
        /// other field is read in the same order CopyTo writes it.
        /// </summary>
        public static ObstacleData FromBytes(byte[] buffer, ref int offset)
        {
            int id = Packet.ToInt(buffer, ref offset);
            byte[] forceName = Packet.ToArray(buffer, ref offset, ForceNameLength);
            int colour = Packet.ToInt(buffer, ref offset);
            byte[] displayId = Packet.ToArray(buffer, ref offset, DisplayIdLength);
            byte type = buffer[offset++];
            byte status = buffer[offset++];
            byte areaType = buffer[offset++];
            int lat = Packet.ToInt(buffer, ref offset);
            int lon = Packet.ToInt(buffer, ref offset);
            UInt16 orientation = Packet.ToUshort(buffer, ref offset);
            int v1 = Packet.ToInt(buffer, ref offset);
            int v2 = Packet.ToInt(buffer, ref offset);
            int v3lat = Packet.ToInt(buffer, ref offset);
            int v3lon = Packet.ToInt(buffer, ref offset);
            int v4lat = Packet.ToInt(buffer, ref offset);
            int v4lon = Packet.ToInt(buffer, ref offset);
            int v5lat = Packet.ToInt(buffer, ref offset);
            int v5lon = Packet.ToInt(buffer, ref offset);
            int v6lat = Packet.ToInt(buffer, ref offset);
            int v6lon = Packet.ToInt(buffer, ref offset);
            int v7lat = Packet.ToInt(buffer, ref offset);
            int v7lon = Packet.ToInt(buffer, ref offset);

            return new ObstacleData(id, forceName, colour, displayId, type, status, areaType, lat, lon, orientation, v1, v2,
                v3lat, v3lon, v4lat, v4lon, v5lat, v5lon, v6lat, v6lon, v7lat, v7lon);
        }

        /// <summary>
        /// Parses a complete TorvavanPacket buffer. Byte 1 must be the ObstacleOrMinefield type or
        /// ArgumentException is thrown, and the 92-byte record then fills bytes 2 through 93.
        /// </summary>
        public static ObstacleData FromTorvavanData(byte[] buffer)
        {
            if (buffer[1] != (byte)PacketType.ObstacleOrMinefield)
                throw new ArgumentException("Bad packet id byte");

            // TorvavanPacket readers take the offset by value, so every field advances offset
            // explicitly.
            int offset = 2;
            int id = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;

			byte[] forceName = new byte[ForceNameLength];
			Buffer.BlockCopy(buffer, offset, forceName, 0, ForceNameLength);
			offset += ForceNameLength;

			int colour = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;

			byte[] displayId = new byte[DisplayIdLength];
			Buffer.BlockCopy(buffer, offset, displayId, 0, DisplayIdLength);
			offset += DisplayIdLength;

			byte type = buffer[offset];
            offset++;
            byte status = buffer[offset];
            offset++;
            byte areaType = buffer[offset];
            offset++;
            int lat = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int lon = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            UInt16 orientation = TorvavanPacket.ToUshort(buffer, offset);
            offset += 2;
            // x1 and x2 are passed to the constructor as V1 and V2.
            int x1 = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int x2 = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;

            // The five coordinate pairs follow V2, read latitude then longitude for V3 through V7.
            int v3lat = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int v3lon = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int v4lat = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int v4lon = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int v5lat = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int v5lon = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int v6lat = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int v6lon = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int v7lat = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int v7lon = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
    
            return new ObstacleData(id, forceName, colour, displayId, type, status, areaType, lat, lon, orientation, x1, x2, 
                v3lat, v3lon, v4lat, v4lon, v5lat, v5lon, v6lat, v6lon, v7lat, v7lon);
        }

        /// <summary>
        /// Adds up to 92: 52 bytes of fields and slots up to and including V2, plus ten 4-byte
        /// coordinates. It does not depend on the stored array lengths.
        /// </summary>
        public static int GetSize()
        {
            return sizeof(Int32)        // id
				   + ForceNameLength    // forcename
                   + sizeof(Int32)      // colour
				   + DisplayIdLength    // displayid
				   + sizeof(byte)       // obstacle type
                   + sizeof(byte)       // status
                   + sizeof(byte)       // area type
                   + sizeof(Int32)      // lat
                   + sizeof(Int32)      // lon
                   + sizeof(UInt16)     // orientation
                   + sizeof(Int32)      // v1
                   + sizeof(Int32)      // v2
                   + sizeof(Int32)      // v3lat
                   + sizeof(Int32)      // v3lon
                   + sizeof(Int32)      // v4lat
                   + sizeof(Int32)      // v4lon
                   + sizeof(Int32)      // v5lat
                   + sizeof(Int32)      // v5lon
                   + sizeof(Int32)      // v6lat
                   + sizeof(Int32)      // v6lon
                   + sizeof(Int32)      // v7lat
                   + sizeof(Int32);     // v7lon
        }

        /// <summary>
        /// Names are trimmed of zero padding and whitespace after UTF-8 decoding; every lat/lon
        /// pair is divided by 10^7 for display, while V1 and V2 are written raw.
        /// </summary>
        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var domNode = XmlUtil.CreateChild(dom, parentNode, "obstacle");
            domNode.SetAttribute("missionid", this.MissionId.ToString());
            // TrimEnd removes only trailing zero padding, then Trim removes whitespace at both
            // ends. Zero bytes at the start would stay.
            domNode.SetAttribute("forcename", Encoding.UTF8.GetString(this.ForceName).TrimEnd('\0').Trim());
            domNode.SetAttribute("forcecolour", this.ForceColour.ToString());
            domNode.SetAttribute("displayid", Encoding.UTF8.GetString(this.DisplayId).TrimEnd('\0').Trim());
            domNode.SetAttribute("obstacletype", this.ObstacleType.ToString());
            domNode.SetAttribute("status", this.Status.ToString());
            domNode.SetAttribute("areatype", this.AreaType.ToString());
            // Divided as a float, so the text follows the current culture and keeps about seven
            // significant digits. A raw value of 1 prints as 1E-07.
            domNode.SetAttribute("lat", ((float)this.Lat / 10000000.0f).ToString());
            domNode.SetAttribute("lon", ((float)this.Lon / 10000000.0f).ToString());
            domNode.SetAttribute("orientation", this.Orientation.ToString());
            domNode.SetAttribute("v1", this.V1.ToString());
            domNode.SetAttribute("v2", this.V2.ToString());
            // Each vertex pair gets its own two attributes, divided by 10^7 in the same way as the
            // centre point.
            domNode.SetAttribute("v3lat", ((float)this.V3Lat / 10000000.0f).ToString());
            domNode.SetAttribute("v3lon", ((float)this.V3Lon / 10000000.0f).ToString());
            domNode.SetAttribute("v4lat", ((float)this.V4Lat / 10000000.0f).ToString());
            domNode.SetAttribute("v4lon", ((float)this.V4Lon / 10000000.0f).ToString());
            domNode.SetAttribute("v5lat", ((float)this.V5Lat / 10000000.0f).ToString());
            domNode.SetAttribute("v5lon", ((float)this.V5Lon / 10000000.0f).ToString());
            domNode.SetAttribute("v6lat", ((float)this.V6Lat / 10000000.0f).ToString());
            domNode.SetAttribute("v6lon", ((float)this.V6Lon / 10000000.0f).ToString());
            domNode.SetAttribute("v7lat", ((float)this.V7Lat / 10000000.0f).ToString());
            domNode.SetAttribute("v7lon", ((float)this.V7Lon / 10000000.0f).ToString());
        }
    }
}
