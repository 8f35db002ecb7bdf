/*
 * Holds one obstacle record and moves it between objects, a fixed 92-byte binary layout and an XML
 * element. The constructor enforces the maximum widths of the two byte-array text fields.
 * CopyToBuffer writes every field in a fixed order and pads short arrays to full width. FromBytes
 * reads the fields back in the same order through the Packet helpers, advancing the caller's
 * offset. FromRawBytes decodes the same field order from a buffer that carries two leading bytes
 * of its own, using the AwesPacket helpers, and GetSize gives the record width that packet classes
 * add to their header size.
 */
using System;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesObstacleData
    {
        /// <summary>
        /// Fixed on-wire widths of the force-name and display-id fields. Shorter arrays are padded
        /// up to these widths when written, and longer ones are rejected by the constructor.
        /// </summary>
        public const int ForceNameLength = 15;
        public const int DisplayIdLength = 8;

        // data packet
        public int MissionId { get; set; }
        /// <summary>
        /// Raw text bytes, at most ForceNameLength long. After FromRawBytes the array is exactly 15
        /// bytes, including any zero padding.
        /// </summary>
        public byte[] ForceName { get; set; }
        public int ForceColour { get; set; }
        public byte[] DisplayId { get; set; }
        public byte ObstacleType { get; set; }
        public byte Status { get; set; }
        public byte AreaType { get; set; }
        /// <summary>
        /// Lat, Lon and the V3 to V7 pairs are integer coordinates that ToXml divides by
        /// 10,000,000. V1, V2 and Orientation are passed through unscaled.
        /// </summary>
        public int Lat { get; set; }
        public int Lon { get; set; }
        public ushort Orientation { get; set; }
        public int V1 { get; set; }
        public int V2 { get; set; }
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

        /// <summary>
        /// Leaves both arrays null, so ForceName and DisplayId must be set before CopyToBuffer or
        /// ToXml is called.
        /// </summary>
        public AwesObstacleData()
        {

        }

        /// <summary>
        /// Only upper bounds are checked. Shorter arrays, including empty ones, are accepted and
        /// padded when written, and a null array throws NullReferenceException at the Length check.
        /// The arrays are stored by reference, not copied.
        /// </summary>
        public AwesObstacleData(int id, byte[] forceName, int colour, byte[] displayId, byte type,
            byte status, byte areaType, int lat, int lon, ushort orientation, int v1, int v2, int v3Lat,
            int v3Lon, int v4Lat, int v4Lon, int v5Lat, int v5Lon, int v6Lat, int v6Lon, int v7Lat, int v7Lon)

        {
            if (forceName.Length > ForceNameLength) throw new ArgumentException("ForceName too long");
            if (displayId.Length > DisplayIdLength) throw new ArgumentException("DisplayId too long");

            MissionId = id;
            ForceName = forceName;
            ForceColour = colour;
            DisplayId = displayId;
            ObstacleType = type;
            Status = status;
            AreaType = areaType;
            Lat = lat;
            Lon = lon;
            Orientation = orientation;
            V1 = v1;
            V2 = v2;
            V3Lat = v3Lat;
            V3Lon = v3Lon;
            V4Lat = v4Lat;
            V4Lon = v4Lon;
            V5Lat = v5Lat;
            V5Lon = v5Lon;
            V6Lat = v6Lat;
            V6Lon = v6Lon;
            V7Lat = v7Lat;
            V7Lon = v7Lon;
        }

        /// <summary>
        /// Writes the record at offset in the layout FromBytes reads. The offset is a by-value
        /// copy, so the caller does not learn the end position and must advance by GetSize itself.
        /// Skipped padding bytes are not written and keep whatever the buffer already held; the
        /// packet classes pass a freshly allocated array, where those bytes are zero.
        /// </summary>
        public void CopyToBuffer(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, MissionId);
            Packet.CopyToBuffer(buffer, ref offset, ForceName);
            // Skips the rest of the 15-byte field so later fields stay at fixed positions. A
            // 10-byte name leaves 5 bytes untouched, and ForceColour still starts 15 bytes after
            // the name's start.
            offset += ForceNameLength - ForceName.Length;
            Packet.CopyToBuffer(buffer, ref offset, ForceColour);
            Packet.CopyToBuffer(buffer, ref offset, DisplayId);
            // Pads the display id to its 8-byte width in the same way; a 3-byte id skips 5 bytes.
            offset += DisplayIdLength - DisplayId.Length;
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
        /// Reverses CopyToBuffer field by field, so the order here must match it exactly. The ref
        /// offset is left just past the record, 92 bytes after where it started, which lets records
        /// be read one after another.
        /// </summary>
        public static AwesObstacleData FromBytes(byte[] buffer, ref int offset)
        {
            var missionId = Packet.ToInt(buffer, ref offset);
            var forceName = Packet.ToArray(buffer, ref offset, ForceNameLength);
            var forceColour = Packet.ToInt(buffer, ref offset);
            var displayId = Packet.ToArray(buffer, ref offset, DisplayIdLength);
            // Single-byte fields are read directly, and the offset is advanced by one each time.
            var type = buffer[offset++];
            var status = buffer[offset++];
            var areaType = buffer[offset++];
            var lat = Packet.ToInt(buffer, ref offset);
            var lon = Packet.ToInt(buffer, ref offset);
            var orientation = Packet.ToUshort(buffer, ref offset);
            var v1 = Packet.ToInt(buffer, ref offset);
            var v2 = Packet.ToInt(buffer, ref offset);
            var v3Lat = Packet.ToInt(buffer, ref offset);
            var v3Lon = Packet.ToInt(buffer, ref offset);
            var v4Lat = Packet.ToInt(buffer, ref offset);
            var v4Lon = Packet.ToInt(buffer, ref offset);
            var v5Lat = Packet.ToInt(buffer, ref offset);
            var v5Lon = Packet.ToInt(buffer, ref offset);
            var v6Lat = Packet.ToInt(buffer, ref offset);
            var v6Lon = Packet.ToInt(buffer, ref offset);
            var v7Lat = Packet.ToInt(buffer, ref offset);
            var v7Lon = Packet.ToInt(buffer, ref offset);

            return new AwesObstacleData(missionId, forceName, forceColour, displayId, type, status, areaType, lat,
                lon, orientation, v1, v2, v3Lat, v3Lon, v4Lat, v4Lon, v5Lat, v5Lon, v6Lat, v6Lon, v7Lat, v7Lon);
        }

        /// <summary>
        /// Decodes the same field order from a standalone buffer. The byte at index 1 must be 9,
        /// otherwise ArgumentException is thrown, and the fields start at index 2. The AwesPacket
        /// helpers take the offset by value, so each read is followed by an explicit advance by
        /// that field's size. A buffer shorter than 94 bytes cannot hold the whole record.
        /// </summary>
        public static AwesObstacleData FromRawBytes(byte[] buffer)
        {
            if (buffer[1] != 9) throw new ArgumentException("Bad packet id byte");
            var offset = 2;

            var missionId = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            // Text fields are copied at their full fixed width, so the arrays passed on include
            // any padding and always pass the constructor's length checks.
            var forceName = new byte[ForceNameLength];
            Buffer.BlockCopy(buffer, offset, forceName, 0, ForceNameLength);
            offset += ForceNameLength;

            var forceColour = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var displayId = new byte[DisplayIdLength];
            Buffer.BlockCopy(buffer, offset, displayId, 0, DisplayIdLength);
            offset += DisplayIdLength;

            var type = buffer[offset];
            offset += sizeof(byte);

            var status = buffer[offset];
            offset += sizeof(byte);

            var areaType = buffer[offset];
            offset += sizeof(byte);

            var lat = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var lon = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var orientation = AwesPacket.ToUshort(buffer, offset);
            offset += sizeof(ushort);

            var v1 = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v2 = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v3Lat = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v3Lon = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v4Lat = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v4Lon = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v5Lat = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v5Lon = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v6Lat = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v6Lon = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v7Lat = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var v7Lon = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            return new AwesObstacleData(missionId, forceName, forceColour, displayId, type, status, areaType, lat,
                lon, orientation, v1, v2, v3Lat, v3Lon, v4Lat, v4Lon, v5Lat, v5Lon, v6Lat, v6Lon, v7Lat, v7Lon);
        }

        /// <summary>
        /// Sum of the field widths in write order: 4 + 15 + 4 + 8 + 3 single bytes + 4 + 4 + 2 + 12
        /// ints of 4 bytes (V1, V2 and five lat/lon pairs) = 92 bytes. A field added to
        /// CopyToBuffer must also be added here, because packet buffers are sized from this value.
        /// </summary>
        public static int GetSize()
        {
            return sizeof(int) + ForceNameLength + sizeof(int) + DisplayIdLength + 3 + sizeof(int) +
                sizeof(int) + sizeof(ushort) + 12 * sizeof(int);
        }

        /// <summary>
        /// Adds an obstacle child under parentNode with one attribute per field. Numbers use
        /// ToString with the current culture, so the decimal separator of the scaled coordinates
        /// follows that culture.
        /// </summary>
        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var el = XmlUtil.CreateChild(dom, parentNode, "obstacle");

            el.SetAttribute("missionid", MissionId.ToString());
            // The trailing zero padding of the fixed-width fields is removed first, then Trim
            // removes surrounding whitespace.
            el.SetAttribute("forcename", Encoding.UTF8.GetString(ForceName).TrimEnd('\0').Trim());
            el.SetAttribute("forcecolour", ForceColour.ToString());
            el.SetAttribute("displayid", Encoding.UTF8.GetString(DisplayId).TrimEnd('\0').Trim());
            el.SetAttribute("obstacletype", ObstacleType.ToString());
            el.SetAttribute("status", Status.ToString());
            el.SetAttribute("areatype", AreaType.ToString());
            // Coordinates are scaled in float, so a Lat of 515000000 becomes 51.5. A float holds
            // about seven significant digits, so low-order digits of larger values may not
            // survive.
            el.SetAttribute("lat", (Lat / 1e7f).ToString());
            el.SetAttribute("lon", (Lon / 1e7f).ToString());
            el.SetAttribute("orientation", Orientation.ToString());
            // V1 and V2 are written as raw integers, unlike the scaled vertex pairs that follow.
            el.SetAttribute("v1", V1.ToString());
            el.SetAttribute("v2", V2.ToString());
            el.SetAttribute("v3lat", (V3Lat / 1e7f).ToString());
            el.SetAttribute("v3lon", (V3Lon / 1e7f).ToString());
            el.SetAttribute("v4lat", (V4Lat / 1e7f).ToString());
            el.SetAttribute("v4lon", (V4Lon / 1e7f).ToString());
            el.SetAttribute("v5lat", (V5Lat / 1e7f).ToString());
            el.SetAttribute("v5lon", (V5Lon / 1e7f).ToString());
            el.SetAttribute("v6lat", (V6Lat / 1e7f).ToString());
            el.SetAttribute("v6lon", (V6Lon / 1e7f).ToString());
            el.SetAttribute("v7lat", (V7Lat / 1e7f).ToString());
            el.SetAttribute("v7lon", (V7Lon / 1e7f).ToString());
        }
    }
}
