/*
 * Holds the two axes of an ellipse control measure and converts them between the 30-byte wire
 * extension and an extension XML element with majoraxis and minoraxis attributes.
 */
using Garvelin.ThunderCloud.LiveComms.Xsl;
using System;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// Major and minor axis (int each) followed by zero padding: 4 + 4 + 22 = 30.
    /// </summary>
    public class ControlMeasureExtensionEllipse : AwesControlMeasureExtension
    {
        private const int PaddingSize = 22;

        public int MajorAxis { get; set; }
        public int MinorAxis { get; set; }

        public ControlMeasureExtensionEllipse(int majorAxis, int minorAxis)
        {
            // The padding array matches PaddingSize exactly so the block copy in CopyToBuffer
            // stays inside it; a new array is all zeros.
            _padding = new byte[PaddingSize];
            MajorAxis = majorAxis;
            MinorAxis = minorAxis;
        }

        public override void CopyToBuffer(byte[] buffer, ref int offset)
        {
            // Major axis comes first: written at offset 0, the axes take bytes 0 to 3 and 4 to 7,
            // then padding fills 8 to 29.
            Packet.CopyToBuffer(buffer, ref offset, MajorAxis);
            Packet.CopyToBuffer(buffer, ref offset, MinorAxis);
            Buffer.BlockCopy(Padding, 0, buffer, offset, PaddingSize);
            offset += PaddingSize;
        }

        public static ControlMeasureExtensionEllipse FromBytes(byte[] buffer, ref int offset)
        {
            int majorAxis = Packet.ToInt(buffer, ref offset);
            int minorAxis = Packet.ToInt(buffer, ref offset);

            return new ControlMeasureExtensionEllipse(majorAxis, minorAxis);
        }

        /// <summary>
        /// Steps the local offset by 4 between the axes; the caller's offset is unchanged since it
        /// is passed by value.
        /// </summary>
        public static ControlMeasureExtensionEllipse FromRawBytes(byte[] buffer, int offset)
        {
            int majorAxis = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            int minorAxis = AwesPacket.ToInt(buffer, offset);

            return new ControlMeasureExtensionEllipse(majorAxis, minorAxis);
        }

        public override void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var extensionElement = dom.CreateChild(parentNode, "extension");
            extensionElement.SetAttribute("majoraxis", MajorAxis.ToString());
            extensionElement.SetAttribute("minoraxis", MinorAxis.ToString());
        }
    }
}
