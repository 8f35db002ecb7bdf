/*
 * Holds one player organisation record and converts it to and from a fixed 32-byte layout and an
 * XML element. The constructor caps the force-name and callsign arrays at their fixed widths, and
 * CopyToBuffer writes the fields in order with padding. FromBytes reads them back with the Packet
 * helpers and a ref offset, and FromRawBytes reads the same layout with the AwesPacket helpers
 * while also advancing the caller's offset. GetSize supplies the record width that
 * AwesPlayerOrgPacket uses to step between records.
 */
using System;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesPlayerOrgData
    {
        /// <summary>
        /// Fixed on-wire widths of the two text fields. Shorter arrays are padded to them and
        /// longer ones are rejected.
        /// </summary>
        public const int ForceNameLength = 15;
        public const int CallsignLength = 4;

        //packet fields
        public ushort Id { get; set; }
        public byte[] ForceName { get; set; } 
        public byte ForceType { get; set; }
        public int Colour { get; set; }
        public ushort ParentId { get; set; }
        public byte PlatformType { get; set; }
        public ushort PlatformName { get; set; }
        public byte[] Callsign { get; set; }
        public byte Instrumentation { get; set; }

        /// <summary>
        /// Leaves ForceName and Callsign null, so both must be set before CopyToBuffer or ToXml is
        /// called.
        /// </summary>
        public AwesPlayerOrgData()
        {
            
        }

        /// <summary>
        /// Only maximum lengths are checked. Empty arrays pass, and a null array throws at the
        /// Length check. The arrays are kept by reference.
        /// </summary>
        public AwesPlayerOrgData(ushort id, byte[] forceName, byte forceType, int colour, ushort parentId,
            byte platformType, ushort platformName, byte[] callsign, byte instrumentation)
        {
            if (forceName.Length > ForceNameLength) throw new ArgumentException("Force name too long");
            if (callsign.Length > CallsignLength) throw new ArgumentException("Callsign too long");

            Id = id;
            ForceName = forceName;
            ForceType = forceType;
            Colour = colour;
            ParentId = parentId;
            PlatformType = platformType;
            PlatformName = platformName;
            Callsign = callsign;
            Instrumentation = instrumentation;
        }

        /// <summary>
        /// Writes the record at offset in the order FromBytes expects. The offset is a local copy,
        /// so callers step on by GetSize, as AwesPlayerOrgPacket.ToBytes does. Skipped pad bytes
        /// keep the buffer's existing contents.
        /// </summary>
        public void CopyToBuffer(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, Id);
            Packet.CopyToBuffer(buffer, ref offset, ForceName);
            // Pads to the 15-byte width; a 6-byte name skips 9 bytes, so ForceType lands at record
            // offset 17.
            offset += ForceNameLength - ForceName.Length;
            Packet.CopyToBuffer(buffer, ref offset, ForceType);
            Packet.CopyToBuffer(buffer, ref offset, Colour);
            Packet.CopyToBuffer(buffer, ref offset, ParentId);
            Packet.CopyToBuffer(buffer, ref offset, PlatformType);
            Packet.CopyToBuffer(buffer, ref offset, PlatformName);
            Packet.CopyToBuffer(buffer, ref offset, Callsign);
            // Pads the callsign to 4 bytes; a 2-byte callsign skips 2 bytes before
            // Instrumentation, which is the last byte at record offset 31.
            offset += CallsignLength - Callsign.Length;
            Packet.CopyToBuffer(buffer, ref offset, Instrumentation);
        }

        /// <summary>
        /// Reads fields in the same order as CopyToBuffer and leaves the offset 32 bytes further
        /// on. Text fields are always copied at full width, so padding bytes stay in the arrays and
        /// the constructor checks always pass.
        /// </summary>
        public static AwesPlayerOrgData FromBytes(byte[] buffer, ref int offset)
        {
            var id = Packet.ToUshort(buffer, ref offset);

            var forceName = new byte[ForceNameLength];
            Buffer.BlockCopy(buffer, offset, forceName, 0, ForceNameLength);
            offset += ForceNameLength;

            var forceType = buffer[offset++];
            var colour = Packet.ToInt(buffer, ref offset);
            var parentId = Packet.ToUshort(buffer, ref offset);
            var platformType = buffer[offset++];
            var platformName = Packet.ToUshort(buffer, ref offset);

            var callsign = new byte[CallsignLength];
            Buffer.BlockCopy(buffer, offset, callsign, 0, CallsignLength);
            offset += CallsignLength;

            var instrumentation = buffer[offset++];

            return new AwesPlayerOrgData(id, forceName, forceType, colour, parentId, platformType,
                platformName, callsign, instrumentation);
        }

        /// <summary>
        /// Same layout and result as FromBytes, but uses the AwesPacket helpers. These take the
        /// offset by value, so each read is followed by an explicit advance, and the ref offset
        /// still ends just past the record.
        /// </summary>
        public static AwesPlayerOrgData FromRawBytes(byte[] buffer, ref int offset)
        {
            var id = AwesPacket.ToUshort(buffer, offset);
            offset += sizeof(ushort);

            var forceName = new byte[ForceNameLength];
            Buffer.BlockCopy(buffer, offset, forceName, 0, ForceNameLength);
            offset += ForceNameLength;

            var forceType = buffer[offset];
            offset += sizeof(byte);

            var colour = AwesPacket.ToInt(buffer, offset);
            offset += sizeof(int);

            var parentId = AwesPacket.ToUshort(buffer, offset);
            offset += sizeof(ushort);

            var platformType = buffer[offset];
            offset += sizeof(byte);

            var platformName = AwesPacket.ToUshort(buffer, offset);
            offset += sizeof(ushort);

            var callsign = new byte[CallsignLength];
            Buffer.BlockCopy(buffer, offset, callsign, 0, CallsignLength);
            offset += CallsignLength;

            var instrumentation = buffer[offset];
            offset += sizeof(byte);

            return new AwesPlayerOrgData(id, forceName, forceType, colour, parentId, platformType,
                platformName, callsign, instrumentation);
        }

        /// <summary>
        /// 2 + 15 + 1 + 4 + 2 + 1 + 2 + 4 + 1 = 32 bytes, matching the write order. This must
        /// change together with CopyToBuffer and both readers.
        /// </summary>
        public static int GetSize()
        {
            return sizeof(ushort) + ForceNameLength + 1 + sizeof(int) + sizeof(ushort) + 1 +
                sizeof(ushort) + CallsignLength + 1;
        }

        /// <summary>
        /// Adds a player child element. The text arrays are decoded as UTF-8, and numbers are
        /// formatted with ToString.
        /// </summary>
        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var el = XmlUtil.CreateChild(dom, parentNode, "player");

            el.SetAttribute("id", Id.ToString());
            // Trailing zero pad bytes are trimmed from the force name and callsign.
            el.SetAttribute("forcename", Encoding.UTF8.GetString(ForceName).TrimEnd('\0'));
            el.SetAttribute("forcetype", ForceType.ToString());
            el.SetAttribute("colour", Colour.ToString());
            el.SetAttribute("parentid", ParentId.ToString());
            el.SetAttribute("platformtype", PlatformType.ToString());
            el.SetAttribute("platformname", PlatformName.ToString());
            // Surrounding spaces are kept here, unlike in the obstacle record's ToXml, which also
            // trims them.
            el.SetAttribute("callsign", Encoding.UTF8.GetString(Callsign).TrimEnd('\0'));
            el.SetAttribute("instrumentation", Instrumentation.ToString());
        }
    }
}
