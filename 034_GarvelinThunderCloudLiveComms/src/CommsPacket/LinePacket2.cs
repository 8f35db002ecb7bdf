/*
 * Encodes a drawn line as one variable-length packet after the shared header. The packet holds the
 * owner, brush, stroke and fill colours, the chart viewport it was drawn in, its points and its
 * styling flags. ToBytes writes the fields in a fixed order with BitConverter, which uses the
 * machine's byte order, and FromBytes reads them in the same order. Both delegate the point list
 * to LinePoint. The styling fields after the points are optional when reading, so a packet that
 * ends right after its points is still accepted, with defaults filled in.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class LinePacket2 : Packet
    {
        public int UserId { get; set; }

        //The brush used to draw the line. This is the same for all vertices of the line 
        public byte Brush { get; set; }

        //The color of the line. This is the same for all vertices of the line 
        public uint ColourRgba { get; set; }

        public uint FillColourRgba { get; set; }

        /// <summary>
        /// Defaults to 6, both in the parameterless constructor and when FromBytes finds the field
        /// absent.
        /// </summary>
        public ushort LineThickness { get; set; }
        
        /// <summary>The scale of the chart viewport. For example, a ZoomScale of 0.5 means
        /// that the chart covers a physical distance twice as great as the distance
        /// it covers when the ZoomScale is 1.0.</summary>
        public float ZoomScale { get; set; }

        ///<summary>Top, bottom, left and right edges of the display. Knowing their values
        /// allows us to map line positions to their coordinates on the chart</summary>
        public float TopLatitude { get; set; }
        public float BottomLatitude { get; set; }
        public float LeftLongitude { get; set; }
        public float RightLongitude { get; set; }

        ///<summary>The number of vertices of the line and the vertices themselves</summary>
        public ushort PointCount { get; set; }
        /// <summary>
        /// Serialized separately from PointCount, and the size calculation trusts PointCount rather
        /// than the list.
        /// </summary>
        public IList<LinePoint> Points { get; set; }

        public bool ArrowAtStart { get; set; }
        public bool ArrowAtEnd { get; set; }
        public bool IsDashed{ get; set; }
        /// <summary>
        /// A single byte written last; FromBytes uses 0 when it is absent.
        /// </summary>
        public byte HatchStyle { get; set; }


        /// <summary>
        /// The id is the current UTC time in 100-nanosecond ticks. Points stays null and PointCount
        /// stays 0, so the point area is empty.
        /// </summary>
        public LinePacket2()
        {
            DateTime now = DateTime.Now;
            now = now.ToUniversalTime();
            PacketId = now.Ticks;
            
            PacketType = PacketType.Line2;

            LineThickness = 6;
        }

        /// <summary>
        /// pointCount is stored as given and is not checked against points.
        /// </summary>
        public LinePacket2(
            long packetId,
            int userId, 
            byte brush,
            uint colourRgba, 
            uint fillColourRgba, 
            float zoomScale,
            float topLatitude, 
            float bottomLatitude, 
            float leftLongitude, 
            float rightLongitude, 
            ushort pointCount,
            IList<LinePoint> points,
            ushort lineThickness,
            bool arrowAtStart,
            bool arrowAtEnd,
            bool isDashed,
            byte hatchStyle)
        {
            PacketId = packetId;
            UserId = userId;
        
            PacketType = PacketType.Line2;

            Brush = brush;
            ColourRgba = colourRgba;
            FillColourRgba = fillColourRgba;
            ZoomScale = zoomScale;
            TopLatitude = topLatitude;
            BottomLatitude = bottomLatitude;
            LeftLongitude = leftLongitude;
            RightLongitude = rightLongitude;
            PointCount = pointCount;
            Points = points;
            LineThickness = lineThickness;
            ArrowAtStart = arrowAtStart;
            ArrowAtEnd = arrowAtEnd;
            IsDashed = isDashed;
            HatchStyle = hatchStyle;
        }

        public static LinePacket2 FromBytes(byte[] bytes)
        {
            // The body starts after the header, and GetPacketId takes the packet id from the
            // header.
            int pos = GetBaseSize();

            long packetId = GetPacketId(bytes);

            int userId = BitConverter.ToInt32(bytes, pos);
                pos += 4;

            byte brush = bytes[pos];
                pos += 1;

            uint colourRgba = BitConverter.ToUInt32(bytes, pos);
                pos += 4;

            uint fillColourRgba = BitConverter.ToUInt32(bytes, pos);
                pos += 4;

            float zoomScale = BitConverter.ToSingle(bytes, pos); 
                pos += 4;
            float topLatitude = BitConverter.ToSingle(bytes, pos);
                pos += 4;
            float bottomLatitude = BitConverter.ToSingle(bytes, pos);
                pos += 4;
            float leftLongitude = BitConverter.ToSingle(bytes, pos);
                pos += 4;
            float rightLongitude = BitConverter.ToSingle(bytes, pos);
                pos += 4;

            ushort pointCount = BitConverter.ToUInt16(bytes, pos);
                pos += 2;

            // The point reader advances pos through the ref parameter past the pointCount points.
            var points = LinePoint.ListFromBytes(bytes, ref pos, pointCount);
            
            // From here on, each field is read only if the buffer extends past pos. pos advances
            // either way, so once one field is missing, every later field also takes its default.
            // Example: a buffer ending right after the points yields thickness 6, no arrows, a
            // solid line and hatch style 0.
            ushort lineThickness = bytes.Length > pos ? BitConverter.ToUInt16(bytes, pos) : (ushort)6;
                pos += 2;
            
            bool arrowAtStart = bytes.Length > pos ? BitConverter.ToBoolean(bytes, pos) : false;
                pos += 1;
            bool arrowAtEnd = bytes.Length > pos ? BitConverter.ToBoolean(bytes, pos) : false;
                pos += 1;
            bool isDashed = bytes.Length > pos ? BitConverter.ToBoolean(bytes, pos) : false;
                pos += 1;

            byte hatchStyle = bytes.Length > pos ? bytes[pos] : (byte)0;
                pos += 1;
            
            return new LinePacket2(
                packetId,
                userId, 
                brush, 
                colourRgba, 
                fillColourRgba,
                zoomScale,
                topLatitude,
                bottomLatitude,
                leftLongitude,
                rightLongitude,
                pointCount,
                points,
                lineThickness,
                arrowAtStart,
                arrowAtEnd,
                isDashed,
                hatchStyle);
        }

        /// <summary>
        /// The fixed part is 41 bytes plus 8 per point. Example: a 3-point line is header + 41 + 24
        /// = header + 65 bytes.
        /// </summary>
        public override int GetSize()
        {
            return GetBaseSize() +

                   4 + //userid
                   1 + //brush
                   4 + //colourRgba
                   4 + //FillColourRgba
                   
                   4 + //ZoomScale
                   4 + // Top
                   4 + //Bottom
                   4 + //Left
                   4 + //Right

                   2 + // PointCount

                   4*2 * PointCount + // Data

                    2 +  // LineThickness

                    1 +  // ArrowAtStart
                    1 +  // ArrowAtEnd
                    1 +  // IsDashed
                    1;   //HatchStyle
        }

        /// <summary>
        /// Writes the fields in exactly the order FromBytes reads them. The buffer length comes
        /// from GetSize, so every field written here must be counted there.
        /// </summary>
        public override byte[] ToBytes()
        {
            byte[] result = new byte[GetSize()];
            int offset = 0;
            offset = BaseToBytes(result, offset);

            BitConverter.GetBytes(UserId).CopyTo(result, offset);
            offset += 4;

            var b = new byte[]{Brush};
            b.CopyTo(result, offset);
            offset += 1;

            BitConverter.GetBytes(ColourRgba).CopyTo(result, offset);
            offset += 4;

            BitConverter.GetBytes(FillColourRgba).CopyTo(result, offset);
            offset += 4;

            BitConverter.GetBytes(ZoomScale).CopyTo(result, offset);
            offset += 4;

            BitConverter.GetBytes(TopLatitude).CopyTo(result, offset);
            offset += 4;
            BitConverter.GetBytes(BottomLatitude).CopyTo(result, offset);
            offset += 4;
            BitConverter.GetBytes(LeftLongitude).CopyTo(result, offset);
            offset += 4;
            BitConverter.GetBytes(RightLongitude).CopyTo(result, offset);
            offset += 4;

            BitConverter.GetBytes(PointCount).CopyTo(result, offset);
            offset += 2;

            // GetSize reserves 8 bytes per PointCount, so the length ListToBytes reports has to
            // match. A null list writes no point bytes and leaves offset unchanged, which lines up
            // with PointCount 0.
            if (Points != null)
            {
                var pointBytes = LinePoint.ListToBytes(Points, out int length);
                pointBytes.CopyTo(result, offset);
                offset += length;
            }
            BitConverter.GetBytes(LineThickness).CopyTo(result, offset);
            offset += 2;

            BitConverter.GetBytes(ArrowAtStart).CopyTo(result, offset);
            offset += 1;
            BitConverter.GetBytes(ArrowAtEnd).CopyTo(result, offset);
            offset += 1;
            BitConverter.GetBytes(IsDashed).CopyTo(result, offset);
            offset += 1;
            // The hatch style is the last byte of the buffer, completing the size GetSize counted.
            result[offset] = HatchStyle;
            offset += 1; 

            return result;
        }
    }
}
