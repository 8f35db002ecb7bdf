/*
 * Describes one player as a fixed 32-byte record with a 15-byte force-name slot and a 4-byte
 * callsign slot. CopyTo and FromBytes move it through the Packet helpers, and FromTorvavanData
 * reads the same order from a TorvavanPacket buffer. Both readers take the offset by ref, so the
 * caller's offset ends 32 bytes later, ready for whatever follows. ToXml renders a player element
 * with trailing zero padding trimmed from the text fields.
 */
using System;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class PlayerOrgData
    {
        public const int ForceNameLength = 15;
        public const int CallsignLength = 4;

        /// <summary>
        /// Ids are 16-bit here, unlike the 32-bit ids of the mission records. ParentId has the same
        /// width.
        /// </summary>
        public UInt16 Id { get; set; }
        public byte[] ForceName { get; set; }
        public byte ForceType { get; set; }
        public int Colour { get; set; }
        public UInt16 ParentId { get; set; }
        public byte PlatformType { get; set; }
        /// <summary>
        /// Despite its name, this is a 16-bit number, both on the wire and in the XML.
        /// </summary>
        public ushort PlatformName { get; set; }
        public byte[] Callsign { get; set; }
        public byte Instrumentation { get; set; }

        public PlayerOrgData() { }

        public PlayerOrgData(UInt16 id, byte[] forceName, byte forceType, int colour, UInt16 parentId, byte platformType, UInt16 platformName, byte[] callsign, byte instrumentation)
        {
            // Only over-length arrays are rejected. Shorter ones pass, and a null array throws
            // NullReferenceException at Length.
            if (forceName.Length > ForceNameLength)
                throw new ArgumentException("Force name too long");
            if (callsign.Length > CallsignLength)
                throw new ArgumentException("Callsign too long");
            this.Id = id;
            this.ForceName = forceName;
            this.ForceType = forceType;
            this.Colour = colour;
            this.ParentId = parentId;
            this.PlatformType = platformType;
            this.PlatformName = platformName;
            this.Callsign = callsign;
            this.Instrumentation = instrumentation;
        }

        /// <summary>
        /// Shorter name or callsign arrays still take their fixed widths, so the bytes
        /// written match GetSize.
        /// </summary>
        public void CopyTo(byte[] buffer, int offset)
        {
            // Id is 2 bytes, so the force name starts at record offset 2 and ForceType at 17.
            Packet.CopyToBuffer(buffer, ref offset, Id);
            Packet.CopyToBuffer(buffer, ref offset, ForceName);
            // Fills out the force-name slot: a 7-byte name skips 8 bytes.
            offset += ForceNameLength - ForceName.Length;
            Packet.CopyToBuffer(buffer, ref offset, ForceType);
            Packet.CopyToBuffer(buffer, ref offset, Colour);
            Packet.CopyToBuffer(buffer, ref offset, ParentId);
            Packet.CopyToBuffer(buffer, ref offset, PlatformType);
            Packet.CopyToBuffer(buffer, ref offset, PlatformName);
            Packet.CopyToBuffer(buffer, ref offset, Callsign);
            // The callsign slot covers record offsets 27 to 30, so Instrumentation is byte 31, the
            // last of the 32.
            offset += CallsignLength - Callsign.Length;
            Packet.CopyToBuffer(buffer, ref offset, Instrumentation);
        }

        /// <summary>
        /// Reads 32 bytes and advances the caller's offset past them. The arrays come back at full
        /// width, padding included.
        /// </summary>
        public static PlayerOrgData FromBytes(byte[] buffer, ref int offset)
        {
            UInt16 id = Packet.ToUshort(buffer, ref offset);
            byte[] forceName = new byte[ForceNameLength];
            Buffer.BlockCopy(buffer, offset, forceName, 0, ForceNameLength);
            offset += ForceNameLength;
            byte forceType = buffer[offset++];
            int colour = Packet.ToInt(buffer, ref offset);
            UInt16 parentId = Packet.ToUshort(buffer, ref offset);
            byte platformType = buffer[offset++];
            UInt16 platformName = Packet.ToUshort(buffer, ref offset);
            byte[] callsign = new byte[CallsignLength];
            Buffer.BlockCopy(buffer, offset, callsign, 0, CallsignLength);
            offset += CallsignLength;
            byte Instrumentation = buffer[offset++];
            return new PlayerOrgData(id, forceName, forceType, colour, parentId, platformType, platformName, callsign, Instrumentation);
        }

        /// <summary>
        /// Unlike the NBC and plan-name readers, this one takes the offset by ref and advances the
        /// caller's copy by 32 bytes. It does not check a type byte.
        /// </summary>
        public static PlayerOrgData FromTorvavanData(byte[] buffer, ref int offset)
        {
            UInt16 id = TorvavanPacket.ToUshort(buffer, offset);
            offset += sizeof(UInt16);
            byte[] forceName = new byte[ForceNameLength];
            Buffer.BlockCopy(buffer, offset, forceName, 0, ForceNameLength);
            offset += ForceNameLength;
            byte forceType = buffer[offset];
            offset++;
            int colour = TorvavanPacket.ToInt(buffer, offset);
            offset += 4;
            UInt16 parentId = TorvavanPacket.ToUshort(buffer, offset);
            offset += sizeof(UInt16);
            byte platformType = buffer[offset];
            offset++;
            UInt16 platformName = TorvavanPacket.ToUshort(buffer, offset);
            offset += sizeof(UInt16);
            byte[] callsign = new byte[CallsignLength];
            Buffer.BlockCopy(buffer, offset, callsign, 0, CallsignLength);
            offset += CallsignLength;
            byte Instrumentation = buffer[offset];
            offset++;
            return new PlayerOrgData(id, forceName, forceType, colour, parentId, platformType, platformName, callsign, Instrumentation);
        }

        /// <summary>
        /// 2+15+1+4+2+1+2+4+1 = 32 bytes, whatever the lengths of the stored arrays.
        /// </summary>
        public static int GetSize()
        {
            return sizeof(UInt16)           // id
                   + ForceNameLength        // force name
                   + sizeof(byte)           // force type
                   + sizeof(Int32)          // colour
                   + sizeof(UInt16)         // parent id (player)
                   + sizeof(byte)           // platform type
                   + sizeof(UInt16)         // platform name
                   + CallsignLength         // callsign
                   + sizeof(byte);          // instrumentation
        }

        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var domNode = XmlUtil.CreateChild(dom, parentNode, "player");
            domNode.SetAttribute("id", this.Id.ToString());
            // Trailing zero pad bytes are trimmed from the force name and callsign.
            domNode.SetAttribute("forcename", Encoding.UTF8.GetString(this.ForceName).TrimEnd('\0'));
            domNode.SetAttribute("forcetype", this.ForceType.ToString());
            domNode.SetAttribute("colour", this.Colour.ToString());
            domNode.SetAttribute("parentid", this.ParentId.ToString());
            domNode.SetAttribute("platformtype", this.PlatformType.ToString());
            domNode.SetAttribute("platformname", this.PlatformName.ToString());
            // Only trailing zeros are removed, not whitespace, so a callsign padded with spaces
            // keeps them.
            domNode.SetAttribute("callsign", Encoding.UTF8.GetString(this.Callsign).TrimEnd('\0'));
            domNode.SetAttribute("instrumentation", this.Instrumentation.ToString());
        }
    }
}
