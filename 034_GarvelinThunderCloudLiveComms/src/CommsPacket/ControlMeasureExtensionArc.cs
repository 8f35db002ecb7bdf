/*
 * Holds the arc shape of a control measure as its 30-byte extension and converts it to the wire
 * layout, back from it, and to an extension XML element. CopyToBuffer writes the four fields and
 * then the zero padding. FromBytes reads the fields through the Packet helpers that move a shared
 * offset, while FromRawBytes reads through AwesPacket at offsets it steps itself.
 */
using Garvelin.ThunderCloud.LiveComms.Xsl;
using System;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// Start and end angle (ushort each), radius (int) and the show-radii flag (byte), then zero
    /// padding: 2 + 2 + 4 + 1 + 21 = 30.
    /// </summary>
    public class ControlMeasureExtensionArc : AwesControlMeasureExtension
    {
        private const int PaddingSize = 21;

        public ushort StartAngle { get; set; }
        public ushort EndAngle { get; set; }
        public int Radius { get; set; }
        public byte ShowRadii { get; set; }

        public ControlMeasureExtensionArc(ushort startAngle, ushort endAngle, int radius, byte showRadii)
        {
            // Allocated at exactly PaddingSize so the block copy in CopyToBuffer never reads past
            // it; a new array is all zeros.
            _padding = new byte[PaddingSize];
            StartAngle = startAngle;
            EndAngle = endAngle;
            Radius = radius;
            ShowRadii = showRadii;
        }

        public override void CopyToBuffer(byte[] buffer, ref int offset)
        {
            // Written at offset 100, the angles take bytes 100 to 103, the radius 104 to 107, the
            // flag 108 and the padding 109 to 129, leaving offset at 130.
            Packet.CopyToBuffer(buffer, ref offset, StartAngle);
            Packet.CopyToBuffer(buffer, ref offset, EndAngle);
            Packet.CopyToBuffer(buffer, ref offset, Radius);
            Packet.CopyToBuffer(buffer, ref offset, ShowRadii);
            Buffer.BlockCopy(Padding, 0, buffer, offset, PaddingSize);
            offset += PaddingSize;
        }

        public static ControlMeasureExtensionArc FromBytes(byte[] buffer, ref int offset)
        {
            ushort startAngle = Packet.ToUshort(buffer, ref offset);
            ushort endAngle = Packet.ToUshort(buffer, ref offset);
            int radius = Packet.ToInt(buffer, ref offset);
            byte showRadii = Packet.ToByte(buffer, ref offset);

            return new ControlMeasureExtensionArc(startAngle, endAngle, radius, showRadii);
        }

        /// <summary>
        /// The offset is a copy, so the caller's position does not move; steps of 2, 2 and 4 place
        /// the flag 8 bytes in.
        /// </summary>
        public static ControlMeasureExtensionArc FromRawBytes(byte[] buffer, int offset)
        {
            ushort startAngle = AwesPacket.ToUshort(buffer, offset);
            offset += 2;
            ushort endAngle = AwesPacket.ToUshort(buffer, offset);
            offset += 2;
            int radius = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            byte showRadii = buffer[offset];

            return new ControlMeasureExtensionArc(startAngle, endAngle, radius, showRadii);
        }

        public override void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var extensionElement = dom.CreateChild(parentNode, "extension");
            extensionElement.SetAttribute("startangle", StartAngle.ToString());
            extensionElement.SetAttribute("endangle", EndAngle.ToString());
            extensionElement.SetAttribute("radius", Radius.ToString());
            extensionElement.SetAttribute("showradii", ShowRadii.ToString());
        }
    }
}
