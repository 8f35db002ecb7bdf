/*
 * Holds a text label as the control measure's 30-byte extension, passing the bytes through
 * unchanged on the wire and decoding them only for the XML element.
 */
using Garvelin.ThunderCloud.LiveComms.Xsl;
using System;
using System.Text;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// The text fills the whole 30-byte extension as UTF-8, padded with spaces.
    /// </summary>
    public class ControlMeasureExtensionText : AwesControlMeasureExtension
    {
        private const int TextSize = 30;

        public byte[] Text { get; set; }

        public ControlMeasureExtensionText(byte[] text)
        {
            _padding = new byte[0];
            // Both readers also pass through this constructor, so Text is sized by GetSafeArray
            // with TextSize on every path.
            Text = Packet.GetSafeArray(text, TextSize);
        }

        public override void CopyToBuffer(byte[] buffer, ref int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, Text);
        }

        public static ControlMeasureExtensionText FromBytes(byte[] buffer, ref int offset)
        {
            return new ControlMeasureExtensionText(Packet.ToArray(buffer, ref offset, TextSize));
        }

        public static ControlMeasureExtensionText FromRawBytes(byte[] buffer, int offset)
        {
            return new ControlMeasureExtensionText(Packet.ToArray(buffer, ref offset, TextSize));
        }

        public override void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var extensionElement = dom.CreateChild(parentNode, "extension");
            // TrimEnd strips the trailing padding spaces from the decoded string, so a short label
            // reaches the attribute without them.
            extensionElement.SetAttribute("text", Encoding.UTF8.GetString(Text).TrimEnd());
        }
    }
}
