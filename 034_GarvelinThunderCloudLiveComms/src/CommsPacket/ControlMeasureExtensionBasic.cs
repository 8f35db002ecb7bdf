/*
 * Stands for a control measure whose 30-byte extension carries only zeros, so writing it copies
 * padding and reading it builds an empty instance.
 */
using System;
using System.Xml;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    /// <summary>
    /// Lines, arrows and areas carry no shape data: the 30-byte extension is all padding.
    /// </summary>
    public class ControlMeasureExtensionBasic : AwesControlMeasureExtension
    {
        private const int PaddingSize = 30;

        public ControlMeasureExtensionBasic()
        {
            _padding = new byte[PaddingSize];
        }

        public override void CopyToBuffer(byte[] buffer, ref int offset)
        {
            Buffer.BlockCopy(Padding, 0, buffer, offset, PaddingSize);
            offset += PaddingSize;
        }

        /// <summary>
        /// Reads no bytes and leaves offset where it is.
        /// </summary>
        public static ControlMeasureExtensionBasic FromBytes(byte[] buffer, ref int offset)
        {
            return new ControlMeasureExtensionBasic();
        }

        public static ControlMeasureExtensionBasic FromRawBytes(byte[] buffer, int offset)
        {
            return new ControlMeasureExtensionBasic();
        }

        /// <summary>
        /// Adds no extension element, so the parent node gets no shape attributes.
        /// </summary>
        public override void ToXml(XmlDocument dom, XmlElement parentNode)
        {
        }
    }
}
