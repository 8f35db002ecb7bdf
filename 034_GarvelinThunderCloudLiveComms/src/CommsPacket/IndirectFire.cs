/*
 * Carries one indirect-fire mission record in a fixed 49-byte layout after the shared packet
 * header. The record holds a 15-byte force name, a 5-byte display id, and coordinates stored as
 * scaled integers. CopyToBuffer writes the record and FromBytes reads it back through a ref
 * offset. FromRawBytes reads the same layout from a raw buffer that has its type byte at index 1
 * and the record starting at index 2. ToXml renders a record as an element with attributes and
 * turns the coordinates back into decimal values.
 */
using System;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    #region AwesIndirectFirePacket

    public class AwesIndirectFireData
    {
        /// <summary>
        /// Fixed widths of the two text fields on the wire; the constructor rejects longer arrays,
        /// and the writer skips past the unused tail of shorter ones.
        /// </summary>
        public const int ForceNameLength = 15;
        public const int DisplayIdLength = 5;

        public int MissionId { get; set; }
        public byte[] ForceName { get; set; }
        public int Colour { get; set; }
        public byte[] DisplayId { get; set; }
        public byte Status { get; set; }
        public byte OrdnanceKind { get; set; }
        public byte AreaType { get; set; }
        /// <summary>
        /// Lat and Lon are integers scaled by 10,000,000, and ToXml divides the scale back out.
        /// </summary>
        public int Lat { get; set; }
        public int Lon { get; set; }
        public ushort Orientation { get; set; }
        public int V1 { get; set; }
        public int V2 { get; set; }
        
        public AwesIndirectFireData() { }

        /// <summary>
        /// Only the lengths of the two text arrays are checked, so shorter arrays are accepted and
        /// padded when written.
        /// </summary>
        public AwesIndirectFireData(
            int id, 
            byte[] forceName, 
            int colour,
            byte[] displayId, 
            byte status, 
            byte ordnance, 
            byte areaType, 
            int lat, 
            int lon, 
            ushort orientation,
            int v1, int v2)
        {
            if (forceName.Length > ForceNameLength)
            {
                throw new ArgumentException("ForceName too long");
            }

            if (displayId.Length > DisplayIdLength)
            {
                throw new ArgumentException("DisplayId too long");
            }

            MissionId = id;
            ForceName = forceName;
            Colour = colour;
            DisplayId = displayId;
            Status = status;
            OrdnanceKind = ordnance;
            AreaType = areaType;
            Lat = lat;
            Lon = lon;
            Orientation = orientation;
            V1 = v1;
            V2 = v2;
        }

        /// <summary>
        /// Writes 49 bytes from offset, in the same order that FromBytes reads them. offset is
        /// passed by value; that works in the packet because this record is the last thing in the
        /// body.
        /// </summary>
        public void CopyToBuffer(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, MissionId);
            Packet.CopyToBuffer(buffer, ref offset, ForceName);
            // Skips the unused part of the 15-byte name field, leaving those bytes as they already
            // were in the buffer (zero in a new array).
            offset += ForceNameLength - ForceName.Length;
            Packet.CopyToBuffer(buffer, ref offset, Colour);
            Packet.CopyToBuffer(buffer, ref offset, DisplayId);
            // Example: a 3-byte display id leaves 2 bytes of padding before Status.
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
        /// Reads one record and advances offset by 49. The text fields come back at their full
        /// fixed width, padding included.
        /// </summary>
        public static AwesIndirectFireData FromBytes(byte[] buffer, ref int offset)
        {
            var missionId = Packet.ToInt(buffer, ref offset);

            var forceName = new byte[ForceNameLength];
            System.Buffer.BlockCopy(buffer, offset, forceName, 0, ForceNameLength);
            offset+=ForceNameLength;

            var colour = Packet.ToInt(buffer, ref offset);

            var displayId = new byte[DisplayIdLength];
            System.Buffer.BlockCopy(buffer, offset, displayId, 0, DisplayIdLength);
            offset+=DisplayIdLength;

            var status = buffer[offset++];
            var ordnance = buffer[offset++];
            var areaType = buffer[offset++];
            var lat = Packet.ToInt(buffer, ref offset);
            var lon = Packet.ToInt(buffer, ref offset);
            var orientation = Packet.ToUshort(buffer, ref offset);
            var v1 = Packet.ToInt(buffer, ref offset);
            var v2 = Packet.ToInt(buffer, ref offset);

            AwesIndirectFireData result = new AwesIndirectFireData(
                missionId, 
                forceName, 
                colour, 
                displayId, 
                status, 
                ordnance, 
                areaType, 
                lat, 
                lon, 
                orientation,
                v1, v2);

            return result;
        }

        /// <summary>
        /// Unlike FromBytes, this reads from a fixed start after checking the type byte at index 1,
        /// and it does not report how far it read.
        /// </summary>
        public static AwesIndirectFireData FromRawBytes(byte[] buffer)
        {
            if (buffer[1] != (byte)PacketType.IndirectFire)
            {
                throw new ArgumentException("Bad packet id byte");
            }

            // The record starts right after the two leading bytes of the raw buffer.
            int offset = 2;
            var missionId = AwesPacket.ToInt(buffer, offset);
            offset+=4;

            var forceName = new byte[ForceNameLength];
            System.Buffer.BlockCopy(buffer, offset, forceName, 0, ForceNameLength);
            offset+=ForceNameLength;

            var colour = AwesPacket.ToInt(buffer, offset);
            offset+=4;

            var displayId = new byte[DisplayIdLength];
            System.Buffer.BlockCopy(buffer, offset, displayId, 0, DisplayIdLength);
            offset+=DisplayIdLength;

            var status = buffer[offset];
            offset++;
            var ordnance = buffer[offset];
            offset++;
            var areaType = buffer[offset];
            offset++;
            var lat = AwesPacket.ToInt(buffer, offset);
            offset+=4;
            var lon = AwesPacket.ToInt(buffer, offset);
            offset+=4;
            var orientation = AwesPacket.ToUshort(buffer, offset);
            offset+=2;
            var v1 = AwesPacket.ToInt(buffer, offset); offset+=4;
            // There is no advance after the last field, because offset is local and is not
            // returned.
            var v2 = AwesPacket.ToInt(buffer, offset);
            
            AwesIndirectFireData data = new AwesIndirectFireData(
                missionId, 
                forceName, 
                colour, 
                displayId, 
                status, 
                ordnance, 
                areaType, 
                lat, 
                lon, 
                orientation,
                v1, v2);

            return data;
        }

        /// <summary>
        /// 4 + 15 + 4 + 5 + 1 + 1 + 1 + 4 + 4 + 2 + 4 + 4 = 49 bytes.
        /// </summary>
        public static int GetSize()
        {
            return 
                4 + //Id
                ForceNameLength +
                4 + //colour
                DisplayIdLength +
                1 + //status
                1 + //ordnance
                1 + //areatype
                4 + //lat
                4 + //lon
                2 + //orient
                4 + //v1
                4;//v2
        }

        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var element = XmlUtil.CreateChild(dom, parentNode, "indirectfireelement");
            element.SetAttribute("missionid", this.MissionId.ToString());
            // Zero padding bytes are removed first, then surrounding whitespace.
            element.SetAttribute("forcename", System.Text.Encoding.UTF8.GetString(this.ForceName).Trim('\0').Trim());
            element.SetAttribute("forcecolour", this.Colour.ToString());
            // Same trimming as the force name, so a display id padded with zeros yields only its
            // text.
            element.SetAttribute("displayid", System.Text.Encoding.UTF8.GetString(this.DisplayId).Trim('\0').Trim());
            element.SetAttribute("status", this.Status.ToString());
            element.SetAttribute("ordnance", this.OrdnanceKind.ToString());
            element.SetAttribute("areatype", this.AreaType.ToString());
            // Example: a stored Lat of 515000000 is written as 51.5.
            element.SetAttribute("lat", ((float)this.Lat / 10000000f).ToString());
            element.SetAttribute("lon", ((float)this.Lon / 10000000f).ToString());
            element.SetAttribute("orientation", this.Orientation.ToString());
            element.SetAttribute("v1", this.V1.ToString());
            element.SetAttribute("v2", this.V2.ToString());
        }
    }

    public class AwesIndirectFirePacket : Packet
    {
        public AwesIndirectFireData IndirectFireData { get; private set; }

        public AwesIndirectFirePacket(long packetId, AwesIndirectFireData fireData)
        {
            PacketId = packetId;
            PacketType = PacketType.IndirectFire;
            IndirectFireData = fireData;
        }

        /// <summary>
        /// Header plus one 49-byte record, so the size never varies.
        /// </summary>
        public override int GetSize()
        {
            return 
                GetBaseSize() +
                AwesIndirectFireData.GetSize();
        }

        public override byte[] ToBytes()
        {
            var buffer = new byte[GetSize()];
            var offset = 0;
            offset = BaseToBytes(buffer, offset);

            // The record fills the whole body, so no offset is needed after this call.
            IndirectFireData.CopyToBuffer(buffer, offset);

            return buffer;
        }

        public static AwesIndirectFirePacket FromBytes(byte[] buffer)
        {
            // The record starts right after the header, and the packet id is taken from the header
            // separately.
            int offset = GetBaseSize();

            long packetId = GetPacketId(buffer);
            var fireData = AwesIndirectFireData.FromBytes(buffer, ref offset);

            return new AwesIndirectFirePacket(packetId, fireData);
        }
    }

    #endregion


}
