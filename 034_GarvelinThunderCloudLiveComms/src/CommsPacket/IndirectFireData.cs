/*
 * Holds one indirect-fire zone record and moves it between three forms: a fixed 49-byte layout
 * that CopyTo writes and FromBytes reads inside an IndirectFirePacket, the same field sequence
 * read from a whole TorvavanPacket buffer, and an XML element built by ToXml. GetSize gives the
 * fixed width that callers use to allocate a buffer before CopyTo. The force-name and display-id
 * slots have a fixed width on the wire. When an array is shorter, the writer skips the rest of the
 * slot, and those bytes are zero in a freshly allocated buffer.
 */
using System;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// One indirect-fire zone record; the field order here is the wire order for CopyTo, FromBytes,
    /// FromTorvavanData and GetSize alike, so a field added or moved must change all four together.
    /// </summary>
    public class IndirectFireData
    {
        /// <summary>
        /// Width in bytes of the force-name slot. The constructor rejects longer arrays, and both
        /// readers always copy exactly this many bytes, padding included.
        /// </summary>
        public const int ForceNameLength = 15;
        /// <summary>
        /// Width of the display-id slot, five bytes. The constructor enforces it and the readers
        /// use it in the same way as ForceNameLength.
        /// </summary>
        public const int DisplayIdLength = 5;
        public int MissionId { get; set; }
		/// <summary>
		/// May be shorter than ForceNameLength when built by hand. After FromBytes or
		/// FromTorvavanData it is always exactly 15 bytes, with any trailing padding kept.
		/// </summary>
		public byte[] ForceName { get; set; }
		public int Colour { get; set; }
		public byte[] DisplayId { get; set; }
        public byte Status { get; set; }
        public byte OrdnanceKind { get; set; }
        public byte AreaType { get; set; }
        public int Lat { get; set; }
        public int Lon { get; set; }
        /// <summary>
        /// Orientation is the only two-byte field in the record.
        /// </summary>
        public UInt16 Orientation { get; set; }
        public int V1 { get; set; }
        public int V2 { get; set; }

        public IndirectFireData() { }

        /// <summary>
        /// Only over-long name or display-id arrays throw ArgumentException. A null array fails on
        /// its Length with a NullReferenceException, and shorter arrays are kept as given.
        /// </summary>
        public IndirectFireData(int id, byte[] forceName, int colour, byte[] displayId, byte status, byte ordnance, byte areaType, int lat, int lon, UInt16 orientation, int v1, int v2)
        {
            if (forceName.Length > ForceNameLength)
                throw new ArgumentException("ForceName too long");
            if (displayId.Length > DisplayIdLength)
                throw new ArgumentException("DisplayId too long");
            this.MissionId = id;
			this.ForceName = forceName;
			this.Colour = colour;
			this.DisplayId = displayId;
            this.Status = status;
            this.OrdnanceKind = ordnance;
            this.AreaType = areaType;
            this.Lat = lat;
            this.Lon = lon;
            this.Orientation = orientation;
            this.V1 = v1;
            this.V2 = v2;
        }

        /// <summary>
        /// Writes the fields in the same order FromBytes reads them; the caller must size the
        /// buffer with GetSize; shorter name and display-id arrays still take their full width.
        /// </summary>
        public void CopyTo(byte[] buffer, int offset)
        {
            // Each CopyToBuffer call moves the local offset past what it wrote, so the fields land
            // back to back. The caller's offset is passed by value and is left unchanged.
            Packet.CopyToBuffer(buffer, ref offset, MissionId);
            Packet.CopyToBuffer(buffer, ref offset, ForceName);
            // Skips the unused tail of the 15-byte slot. For a 10-byte name the offset jumps 5,
            // and those 5 bytes stay as they were, which is zero in the fresh array from ToBytes.
            offset += ForceNameLength - ForceName.Length;
            Packet.CopyToBuffer(buffer, ref offset, Colour);
            Packet.CopyToBuffer(buffer, ref offset, DisplayId);
            // Same skip for the display id: a 3-byte id leaves 2 bytes untouched before Status.
            offset += DisplayIdLength - DisplayId.Length;
            Packet.CopyToBuffer(buffer, ref offset, Status);
            Packet.CopyToBuffer(buffer, ref offset, OrdnanceKind);
            Packet.CopyToBuffer(buffer, ref offset, AreaType);
            Packet.CopyToBuffer(buffer, ref offset, Lat);
            Packet.CopyToBuffer(buffer, ref offset, Lon);
            Packet.CopyToBuffer(buffer, ref offset, Orientation);
            Packet.CopyToBuffer(buffer, ref offset, V1);
            Packet.CopyToBuffer(buffer, ref offset, V2);
        }

        /// <summary>
        /// Reads from the current offset and advances the caller's offset by exactly GetSize, 49
        /// bytes, so the next field can be read from there. The fixed-width arrays are returned
        /// with their padding intact.
        /// </summary>
        public static IndirectFireData FromBytes(byte[] buffer, ref int offset)
        {
            int id = Packet.ToInt(buffer, ref offset);
			byte[] forceName = new byte[ForceNameLength];
			Buffer.BlockCopy(buffer, offset, forceName, 0, ForceNameLength);
			offset += ForceNameLength;
			int colour = Packet.ToInt(buffer, ref offset);
			byte[] displayId = new byte[DisplayIdLength];
			Buffer.BlockCopy(buffer, offset, displayId, 0, DisplayIdLength);
			offset += DisplayIdLength;
			byte status = buffer[offset++];
            byte ordnance = buffer[offset++];
            byte areaType = buffer[offset++];
            int lat = Packet.ToInt(buffer, ref offset);
            int lon = Packet.ToInt(buffer, ref offset);
            UInt16 orientation = Packet.ToUshort(buffer, ref offset);
            int v1 = Packet.ToInt(buffer, ref offset);
            int v2 = Packet.ToInt(buffer, ref offset);
            return new IndirectFireData(id, forceName, colour, displayId, status, ordnance, areaType, lat, lon, orientation, v1, v2);
        }

        /// <summary>
        /// Parses a whole TorvavanPacket buffer, not a slice of one. Byte 1 must equal the
        /// IndirectFire packet type or ArgumentException is thrown. The record then fills bytes 2
        /// through 50, in the same field order as FromBytes.
        /// </summary>
        public static IndirectFireData FromTorvavanData(byte[] buffer)
        {
            if (buffer[1] != (byte)PacketType.IndirectFire)
                throw new ArgumentException("Bad packet id byte");

            // Offset is tracked by hand here because TorvavanPacket readers take the offset by value
            // and do not advance it.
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

			byte status = buffer[offset];
            offset++;
            byte ordnance = buffer[offset];
            offset++;
            byte areaType = buffer[offset];
            offset++;
            int lat = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            int lon = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            UInt16 orientation = TorvavanPacket.ToUshort(buffer, offset);
            offset += 2;
            int x1 = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            // The last field needs no offset advance, because offset is local and is not returned.
            int x2 = TorvavanPacket.ToInt(buffer, offset);
    
            return new IndirectFireData(id, forceName, colour, displayId, status, ordnance, areaType, lat, lon, orientation, x1, x2);
        }

        /// <summary>
        /// Sums the field widths in wire order: 4+15+4+5+1+1+1+4+4+2+4+4 = 49 bytes. The result
        /// does not depend on how long the stored arrays are.
        /// </summary>
        public static int GetSize()
        {
            return sizeof(Int32)        // id
				   + ForceNameLength    // forcename
                   + sizeof(Int32)      // colour
				   + DisplayIdLength    // displayid
				   + sizeof(byte)       // status
                   + sizeof(byte)       // ordnance
                   + sizeof(byte)       // area type
                   + sizeof(Int32)      // lat
                   + sizeof(Int32)      // lon
                   + sizeof(UInt16)     // orientation
                   + sizeof(Int32)      // v1
                   + sizeof(Int32);     // v2
        }

        /// <summary>
        /// Names are decoded as UTF-8 and trimmed of zero padding and whitespace; coordinates are
        /// stored as integers scaled by 10^7, so 515000000 is shown as 51.5.
        /// </summary>
        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var domNode = XmlUtil.CreateChild(dom, parentNode, "indirectfireelement");
            domNode.SetAttribute("missionid", this.MissionId.ToString());
            // Trim('\0') strips zero padding at both ends before whitespace is trimmed. A 15-byte
            // slot holding a 5-character name therefore yields just those 5 characters.
            domNode.SetAttribute("forcename", Encoding.UTF8.GetString(this.ForceName).Trim('\0').Trim());
            domNode.SetAttribute("forcecolour", this.Colour.ToString());
            domNode.SetAttribute("displayid", Encoding.UTF8.GetString(this.DisplayId).Trim('\0').Trim());
            domNode.SetAttribute("status", this.Status.ToString());
            domNode.SetAttribute("ordnance", this.OrdnanceKind.ToString());
            domNode.SetAttribute("areatype", this.AreaType.ToString());
            // The float division keeps about seven significant digits, so the last digits of a
            // scaled coordinate may be rounded. ToString uses the current culture, so the decimal
            // separator may be a comma.
            domNode.SetAttribute("lat", ((float)this.Lat / 10000000.0f).ToString());
            domNode.SetAttribute("lon", ((float)this.Lon / 10000000.0f).ToString());
            domNode.SetAttribute("orientation", this.Orientation.ToString());
            domNode.SetAttribute("v1", this.V1.ToString());
            domNode.SetAttribute("v2", this.V2.ToString());
        }
    }
}
