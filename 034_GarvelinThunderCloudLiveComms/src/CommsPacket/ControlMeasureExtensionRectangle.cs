/*
 * Rectangle variant of the control measure extension: a 4-byte Length and a 4-byte Width followed
 * by 22 zero bytes of padding. The written slot is therefore 30 bytes, the size that
 * AwesControlMeasureExtension.GetSize reports.
 */
using Garvelin.ThunderCloud.LiveComms.Xsl;
using System;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class ControlMeasureExtensionRectangle : AwesControlMeasureExtension
    {
        private const int PaddingSize = 22;

        public int Length { get; set; }
        public int Width { get; set; }

        public ControlMeasureExtensionRectangle(int length, int width)
        {
            // A newly created array is zero-filled, so the padding written out is zeros.
            _padding = new byte[PaddingSize];
            Length = length;
            Width = width;
        }

        public override void CopyToBuffer(byte[] buffer, ref int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, Length);
            Packet.CopyToBuffer(buffer, ref offset, Width);
            // The padding is copied explicitly and offset is advanced by 22, so the caller sees
            // offset move by the full 30 bytes.
            Buffer.BlockCopy(Padding, 0, buffer, offset, PaddingSize);
            offset += PaddingSize;
        }

        /// <summary>
        /// Only the 8 data bytes are read and the padding is not; the caller's skip by the
        /// extension GetSize covers the rest.
        /// </summary>
        public static ControlMeasureExtensionRectangle FromBytes(byte[] buffer, ref int offset)
        {
            int length = Packet.ToInt(buffer, ref offset);
            int width = Packet.ToInt(buffer, ref offset);

            return new ControlMeasureExtensionRectangle(length, width);
        }

        /// <summary>
        /// Reads the same two ints at offsets 0 and 4 from the start of the slot.
        /// </summary>
        public static ControlMeasureExtensionRectangle FromRawBytes(byte[] buffer, int offset)
        {
            int length = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            int width = AwesPacket.ToInt(buffer, offset);
            offset += 4;

            return new ControlMeasureExtensionRectangle(length, width);
        }

        public override void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var extensionElement = dom.CreateChild(parentNode, "extension");
            extensionElement.SetAttribute("length", Length.ToString());
            extensionElement.SetAttribute("width", Width.ToString());
        }
    }
}
