/*
 * Holds one control measure record and moves it between three forms: the packet payload (FromBytes
 * and CopyToBuffer, through the Packet helpers with a ref offset), a raw buffer read through the
 * AwesPacket helpers (FromRawBytes), and an XML element (ToXml). The record is a fixed 27-byte
 * header, then a 30-byte extension slot whose subclass is chosen by Command, then PointCount
 * vertices. Both readers read the same fields in the same order and widths. GetSize adds up the
 * same parts so that the packet can allocate its buffer before CopyToBuffer writes into it.
 */
using Garvelin.ThunderCloud.LiveComms.Xsl;
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    public class AwesControlMeasureData
    {
        public int PlanId { get; set; }
        /// <summary>
        /// Command selects which extension subclass is read, and values that
        /// AwesControlMeasureExtension does not map give a null Extension.
        /// </summary>
        public byte Command {get; set;}
        /// <summary>
        /// PointCount is the number of vertices written and read; as a byte it allows at most 255.
        /// </summary>
        public byte PointCount {get; set;}
        public byte LineWidth { get; set; }
        public UInt16 Rotation { get; set; }
        public byte LineType { get; set; }
        public byte FillType { get; set; }
        public int Colour { get; set; }
        public int FillColour { get; set; }
        public byte FontType { get; set; }
        public byte FontSize { get; set; }
        public byte Status { get; set; }
        public byte Echelon { get; set; }
        public int LineBuffer { get; set; }

        public AwesControlMeasureExtension Extension { get; set; }
        public AwesVertex[] VertexData { get; set; }

        public AwesControlMeasureData()
        {

        }

        public AwesControlMeasureData(int id, byte command, byte pointCount, byte lineWidth, UInt16 rotation, byte line, byte fill,
                              int colour, int fillColour, byte fontType, byte fontSize, byte status, byte echelon,
                              int lineBuffer, AwesControlMeasureExtension extension, AwesVertex[] vertexData)
        {
            PlanId = id;
            Command = command;
            PointCount = pointCount;
            LineWidth = lineWidth;
            Rotation = rotation;
            LineType = line;
            FillType = fill;
            Colour = colour;
            FillColour = fillColour;
            FontType = fontType;
            FontSize = fontSize;
            Status = status;
            Echelon = echelon;
            LineBuffer = lineBuffer;
            Extension = extension;
            VertexData = vertexData;
        }

        /// <summary>
        /// Writes the fields in the header's fixed order. The offset is a local copy, so the
        /// caller's offset is not advanced, and the buffer must already be sized with GetSize.
        /// </summary>
        public virtual void CopyToBuffer(byte[] buffer, int offset)
        {
            Packet.CopyToBuffer(buffer, ref offset, PlanId);
            Packet.CopyToBuffer(buffer, ref offset, this.Command);
            Packet.CopyToBuffer(buffer, ref offset, PointCount);
            Packet.CopyToBuffer(buffer, ref offset, LineWidth);
            Packet.CopyToBuffer(buffer, ref offset, Rotation);
            Packet.CopyToBuffer(buffer, ref offset, LineType);
            Packet.CopyToBuffer(buffer, ref offset, FillType);
            Packet.CopyToBuffer(buffer, ref offset, Colour);
            Packet.CopyToBuffer(buffer, ref offset, FillColour);
            Packet.CopyToBuffer(buffer, ref offset, FontType);
            Packet.CopyToBuffer(buffer, ref offset, FontSize);
            Packet.CopyToBuffer(buffer, ref offset, Status);
            Packet.CopyToBuffer(buffer, ref offset, Echelon);
            Packet.CopyToBuffer(buffer, ref offset, LineBuffer);
            // Extension must not be null here, so a record read with an unmapped command cannot be
            // written back. The rectangle extension, for example, advances offset by 8 data bytes
            // plus 22 padding bytes, filling the 30-byte slot that GetSize counts.
            Extension.CopyToBuffer(buffer, ref offset);

            // Vertices follow the extension
            for (int i = 0; i < PointCount; i++)
            {
                VertexData[i].CopyToBuffer(buffer, ref offset);
            }
        }

        /// <summary>
        /// Reads a record starting at offset and leaves offset just past the last vertex, so the
        /// caller can go on reading what follows.
        /// </summary>
        public static AwesControlMeasureData FromBytes(byte[] buffer, ref int offset)
        {
            int planId = Packet.ToInt(buffer, ref offset);
            byte command = buffer[offset++];
            byte pointCount = buffer[offset++];
            byte lineWidth = buffer[offset++];
            UInt16 rotation = Packet.ToUshort(buffer, ref offset);
            byte line = buffer[offset++];
            byte fill = buffer[offset++];
            int colour = Packet.ToInt(buffer, ref offset);
            int fillColour = Packet.ToInt(buffer, ref offset);
            byte fontType = buffer[offset++];
            byte fontSize = buffer[offset++];
            byte status = buffer[offset++];
            byte echelon = buffer[offset++];
            int lineBuffer = Packet.ToInt(buffer, ref offset);
            // The extension reader gets offset by value and reads only its own fields, so the next
            // line skips the whole fixed slot whatever that subclass used; a rectangle reads 8
            // bytes while 30 are skipped.
            var extension = AwesControlMeasureExtension.FromBytes(command, buffer, offset);
            offset += AwesControlMeasureExtension.GetSize();

            // With a point count of 0 the array is empty and no vertex bytes are read.
            var verticies = new AwesVertex[pointCount];

            for (int i = 0; i < pointCount; i++)
            {
                verticies[i] = AwesVertex.FromBytes(buffer, ref offset);
            }

            return new AwesControlMeasureData(planId, command, pointCount, lineWidth, rotation, line, fill,
                              colour, fillColour, fontType, fontSize, status, echelon,
                              lineBuffer, extension, verticies);
        }

        /// <summary>
        /// Add a new From method to construct a new instance from a portion of a buffer that represents AWES data 
        /// i.e. rather than copied out as is done in the FromBytes method above.
        /// This is to avoid change all the packet payload methods and doing memory copies.
        /// </summary>
        public static AwesControlMeasureData FromRawBytes(byte[] buffer, int offset)
        {
            // Same layout as FromBytes, but offset is a local value moved by hand after each field
            // by its width (4 for int, 2 for ushort, 1 for byte). The caller's offset therefore
            // does not move and must be advanced with GetSize.
            int planId = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            byte command = buffer[offset];
            offset++;
            byte pointCount = buffer[offset];
            offset++;
            byte lineWidth = buffer[offset];
            offset++;
            UInt16 rotation = AwesPacket.ToUshort(buffer, offset);
            offset += 2;
            byte line = buffer[offset];
            offset++;
            byte fill = buffer[offset];
            offset++;
            int colour = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            int fillColour = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            byte fontType = buffer[offset];
            offset++;
            byte fontSize = buffer[offset];
            offset++;
            byte status = buffer[offset];
            offset++;
            byte echelon = buffer[offset];
            offset++;
            int lineBuffer = AwesPacket.ToInt(buffer, offset);
            offset += 4;
            // As in FromBytes, the extension slot is skipped by its fixed size rather than by what
            // the subclass read.
            var extension = AwesControlMeasureExtension.FromRawBytes(command, buffer, offset);
            offset += AwesControlMeasureExtension.GetSize();
            var verticies = new AwesVertex[pointCount];

            for (int i = 0; i < pointCount; i++)
            {
                // Each vertex takes a fixed AwesVertex.GetSize bytes, so offset steps by that
                // amount after each one.
                verticies[i] = AwesVertex.FromRawBytes(buffer, offset);
                offset += AwesVertex.GetSize();
            }

            return new AwesControlMeasureData(planId, command, pointCount, lineWidth, rotation, line, fill,
                              colour, fillColour, fontType, fontSize, status, echelon,
                              lineBuffer, extension, verticies);
        }

        /// <summary>
        /// The 19 + 8 is the 27-byte header: four ints (PlanId, Colour, FillColour, LineBuffer)
        /// make 16, Rotation adds 2, and nine single bytes add 9. With no vertices the record is 27
        /// + 30 = 57 bytes.
        /// </summary>
        public int GetSize()
        {
            return (VertexData.Length *AwesVertex.GetSize())
                   + AwesControlMeasureExtension.GetSize() + 19 + 8;
        }

        public void ToXml(XmlDocument dom, XmlElement parentNode)
        {
            var measureElement = dom.CreateChild(parentNode, "controlmeasure");
            measureElement.SetAttribute("planid", PlanId.ToString());
            measureElement.SetAttribute("command", Command.ToString());
            measureElement.SetAttribute("pointcount", PointCount.ToString());
            measureElement.SetAttribute("linewidth", LineWidth.ToString());
            measureElement.SetAttribute("rotation", Rotation.ToString());
            measureElement.SetAttribute("linetype", LineType.ToString());
            measureElement.SetAttribute("filltype", FillType.ToString());
            measureElement.SetAttribute("colour", Colour.ToString());
            measureElement.SetAttribute("fillcolour", FillColour.ToString());
            measureElement.SetAttribute("fonttype", FontType.ToString());
            measureElement.SetAttribute("fontsize", FontSize.ToString());
            measureElement.SetAttribute("status", Status.ToString());
            measureElement.SetAttribute("echelon", Echelon.ToString());
            measureElement.SetAttribute("linebuffer", LineBuffer.ToString());

            // A null Extension, as produced for an unmapped command, just leaves out the extension
            // element.
            if (Extension != null)
            {
                Extension.ToXml(dom, measureElement);
            }

            XmlElement vertices = dom.CreateChild(measureElement, "verticies");

            // All VertexData entries are written here, whatever PointCount says.
            foreach (var v in VertexData)
            {
                XmlElement vertice = dom.CreateChild(vertices, "vertex");

                // The integer coordinates are cast to float and divided by 10,000,000, so a stored
                // Lat of 515000000 is written as 51.5.
                vertice.SetAttribute("lat", (((float)v.Lat) / 10000000).ToString());
                vertice.SetAttribute("lon", (((float)v.Lon) / 10000000).ToString());
            }
        }
    }
}
