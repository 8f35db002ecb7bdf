/*
 * Abstract base for the 30-byte extension slot inside a control measure record, where the record's
 * Command byte picks the subclass. FromBytes and FromRawBytes map command values to the same
 * subclasses: FromBytes uses readers that take a ref offset, and FromRawBytes uses readers with
 * explicit offsets. Both return null for a command with no entry. Subclasses write themselves with
 * CopyToBuffer and produce XML with ToXml, while GetSize is shared and fixed.
 */
using Garvelin.ThunderCloud.LiveComms.Xsl;
using System.Linq;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public abstract class AwesControlMeasureExtension
    {
        /// <summary>
        /// Filler that subclasses allocate so that their data plus padding fills the fixed slot;
        /// the rectangle uses 22 bytes after its 8 data bytes.
        /// </summary>
        protected byte[] _padding;

        public byte[] Padding => _padding;

        public abstract void CopyToBuffer(byte[] buffer, ref int offset);

        /// <summary>
        /// offset is taken by value and only passed by ref to the subclass reader, so the caller's
        /// position does not move; AwesControlMeasureData skips the slot with GetSize afterwards.
        /// </summary>
        public static AwesControlMeasureExtension FromBytes(byte command, byte[] data, int offset)
        {
            AwesControlMeasureExtension result = null;

            // Several command values share a subclass, for example 4 and 12 both give a circle; 0,
            // 11 and anything above 17 match no case.
            switch (command)
            {
                case 1:
                case 2:
                case 6:
                case 7:
                case 14:
                case 15:
                case 16:
                    result = ControlMeasureExtensionBasic.FromBytes(data, ref offset);
                    break;
                case 3:
                    result = ControlMeasureExtensionArc.FromBytes(data, ref offset);
                    break;
                case 4:
                case 12:
                    result = ControlMeasureExtensionCircle.FromBytes(data, ref offset);
                    break;
                case 5:
                case 13:
                    result = ControlMeasureExtensionEllipse.FromBytes(data, ref offset);
                    break;
                case 8:
                case 17:
                    result = ControlMeasureExtensionRectangle.FromBytes(data, ref offset);
                    break;
                case 9:
                    result = ControlMeasureExtensionSymbol.FromBytes(data, ref offset);
                    break;
                case 10:
                    result = ControlMeasureExtensionText.FromBytes(data, ref offset);
                    break;
            }

            // Null comes back for unmatched commands. ToXml in AwesControlMeasureData allows for
            // it, but CopyToBuffer there calls through it.
            return result;
        }

        /// <summary>
        /// Add a new From method to construct a new instance from a portion of a buffer that represents AWES data 
        /// i.e. rather than copied out as is done in the FromBytes method above.
        /// This is to avoid change all the packet payload methods and doing memory copies.
        /// </summary>
        public static AwesControlMeasureExtension FromRawBytes(byte command, byte[] data, int offset)
        {
            // Uses the same command mapping as FromBytes, so the two switches must be changed
            // together.
            AwesControlMeasureExtension result = null;

            switch (command)
            {
                case 1:
                case 2:
                case 6:
                case 7:
                case 14:
                case 15:
                case 16:
                    result = ControlMeasureExtensionBasic.FromRawBytes(data, offset);
                    break;
                case 3:
                    result = ControlMeasureExtensionArc.FromRawBytes(data, offset);
                    break;
                case 4:
                case 12:
                    result = ControlMeasureExtensionCircle.FromRawBytes(data, offset);
                    break;
                case 5:
                case 13:
                    result = ControlMeasureExtensionEllipse.FromRawBytes(data, offset);
                    break;
                case 8:
                case 17:
                    result = ControlMeasureExtensionRectangle.FromRawBytes(data, offset);
                    break;
                case 9:
                    result = ControlMeasureExtensionSymbol.FromRawBytes(data, offset);
                    break;
                case 10:
                    result = ControlMeasureExtensionText.FromRawBytes(data, offset);
                    break;
            }

            return result;
        }

        /// <summary>
        /// The size is static and constant, so every extension takes 30 bytes whatever its
        /// subclass, and readers skip that much rather than what they actually read.
        /// </summary>
        public static int GetSize()
        {
            return 30;
        }

        public abstract void ToXml(XmlDocument dom, XmlElement parentNode);
    }
}
