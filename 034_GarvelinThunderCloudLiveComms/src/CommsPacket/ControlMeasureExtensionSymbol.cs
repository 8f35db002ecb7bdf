/*
 * Holds the symbol number of a symbol control measure and converts it between the 30-byte wire
 * extension and an extension XML element with a symbol attribute.
 */
using Garvelin.ThunderCloud.LiveComms.Xsl;
using System;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// The symbol number (ushort) followed by zero padding: 2 + 28 = 30.
    /// </summary>
    public class ControlMeasureExtensionSymbol : AwesControlMeasureExtension
    {
        private const int PaddingSize = 28;

        public ushort Symbol { get; set; }

        public ControlMeasureExtensionSymbol(ushort symbol)
        {
            _padding = new byte[PaddingSize];
            Symbol = symbol;
        }

        public override void CopyToBuffer(byte[] buffer, ref int offset)
        {
            // The ushort takes the first two bytes, so written at offset 0 the padding fills bytes
            // 2 to 29 and offset ends at 30.
            Packet.CopyToBuffer(buffer, ref offset, Symbol);
            Buffer.BlockCopy(Padding, 0, buffer, offset, PaddingSize);
            offset += PaddingSize;
        }

        public static ControlMeasureExtensionSymbol FromBytes(byte[] buffer, ref int offset)
        {
            ushort symbol = Packet.ToUshort(buffer, ref offset);

            return new ControlMeasureExtensionSymbol(symbol);
        }

        public static ControlMeasureExtensionSymbol FromRawBytes(byte[] buffer, int offset)
        {
            ushort symbol = AwesPacket.ToUshort(buffer, offset);

            return new ControlMeasureExtensionSymbol(symbol);
        }

        /// <summary>
        /// The number goes into the XML as its decimal string, so symbol 1205 gives symbol="1205".
        /// </summary>
        public override void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var extensionElement = dom.CreateChild(parentNode, "extension");
            extensionElement.SetAttribute("symbol", Symbol.ToString());
        }
    }
}
