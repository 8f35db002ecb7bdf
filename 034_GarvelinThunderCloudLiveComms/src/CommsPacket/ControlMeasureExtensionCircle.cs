/*
 * Holds the radius of a circle control measure and moves it between the 30-byte wire extension and
 * an extension XML element with a radius attribute.
 */
using Garvelin.ThunderCloud.LiveComms.Xsl;
using System;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// The radius (int) followed by zero padding: 4 + 26 = 30.
    /// </summary>
    public class ControlMeasureExtensionCircle : AwesControlMeasureExtension
    {
        private const int PaddingSize = 26;

        public int Radius { get; set; }

        public ControlMeasureExtensionCircle(int radius)
        {
            _padding = new byte[PaddingSize];
            Radius = radius;
        }

        public override void CopyToBuffer(byte[] buffer, ref int offset)
        {
            // The radius takes the first four bytes, so written at offset 0 the padding fills
            // bytes 4 to 29 and offset ends at 30.
            Packet.CopyToBuffer(buffer, ref offset, Radius);
            Buffer.BlockCopy(Padding, 0, buffer, offset, PaddingSize);
            offset += PaddingSize;
        }

        public static ControlMeasureExtensionCircle FromBytes(byte[] buffer, ref int offset)
        {
            int radius = Packet.ToInt(buffer, ref offset);

            return new ControlMeasureExtensionCircle(radius);
        }

        /// <summary>
        /// Reads only the radius through AwesPacket; the offset is a copy, so the caller's position
        /// is not advanced.
        /// </summary>
        public static ControlMeasureExtensionCircle FromRawBytes(byte[] buffer, int offset)
        {
            int radius = AwesPacket.ToInt(buffer, offset);

            return new ControlMeasureExtensionCircle(radius);
        }

        public override void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var extensionElement = dom.CreateChild(parentNode, "extension");
            extensionElement.SetAttribute("radius", Radius.ToString());
        }
    }
}
