/*
 * Describes a line as a user id, brush byte, RGBA colour, zoom scale, a latitude/longitude
 * bounding box and a list of float latitude/longitude points, and converts it to and from bytes.
 * ToBytes writes the shared 9-byte header and then each field in order, handing the points to
 * LinePoint.ListToBytes. FromBytes reads the fields back in the same order through
 * LinePoint.ListFromBytes. The array length comes from PointCount while the point bytes come from
 * Points, so the two are expected to agree.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
    [Serializable]
    public class LinePacket : Packet
    {
		public int UserId {get; set; }
        
        public byte  	Brush   { get; set; }
        
        public uint 	ColourRgba  { get; set; }
        
        public float 	ZoomScale   { get; set; }
        
        public float 	TopLatitude   { get; set; }
        public float 	BottomLatitude   { get; set; }
        public float 	LeftLongitude   { get; set; }
        public float 	RightLongitude   { get; set; }
        
        public ushort 	PointCount   { get; set; }
		public IList<LinePoint> Points {get; set; }
		
		/// <summary>
		/// Sets PacketId to the current UTC time in ticks, so ids from this constructor increase
		/// with creation time; the full constructor takes an explicit id instead.
		/// </summary>
		public LinePacket () 
		{
            DateTime date = DateTime.Now;
            date = date.ToUniversalTime();
            PacketId = date.Ticks; 
			this.PacketType = PacketType.Line;
		}

        public LinePacket(	long		packetId, 
							int			userId, 
							byte 		brush, 
							uint 		colourRgba, 
							float 		zoomScale, 
							float 		topLatitude, 
							float 		bottomLatitude, 
							float 		leftLongitude, 
							float 		rightLongitude, 
							ushort 		pointCount, 
							IList<LinePoint> points)
        {
			PacketId = packetId;
			UserId = userId;
            this.PacketType = PacketType.Line;
            
            Brush = brush;
            ColourRgba = colourRgba;
            ZoomScale = zoomScale;
            TopLatitude = topLatitude;
            BottomLatitude = bottomLatitude;
            LeftLongitude = leftLongitude;
            RightLongitude = rightLongitude;
            PointCount = pointCount;
			
            Points = points;
        }
        
        /// <summary>
        /// Takes the id from bytes 1 to 8 through GetPacketId and the body from offset 9; each step
        /// advances offset by the field's width, in the order ToBytes writes them.
        /// </summary>
        public static LinePacket FromBytes(byte[] bytes) 
		{
			int offset = Packet.GetBaseSize();
			long packetId = GetPacketId(bytes);
			
			int id = BitConverter.ToInt32(bytes, offset);
			offset += 4;
			
			byte brush = bytes[offset];
			
			offset++;
			
            uint colour = BitConverter.ToUInt32(bytes, offset);
			
			offset += 4;
			
			float zoomScale = BitConverter.ToSingle(bytes, offset);
			
			offset += 4;
			
			float top = BitConverter.ToSingle(bytes, offset);
			
			offset += 4;
			
			float bottom = BitConverter.ToSingle(bytes, offset);
			
			offset += 4;
		    
			float left =BitConverter.ToSingle(bytes, offset);
			
			offset += 4;
		    
			float right =BitConverter.ToSingle(bytes, offset);
			
			offset += 4;
		    
			ushort pointCount = BitConverter.ToUInt16(bytes, offset);
			
			offset += 2;
		    
			// ListFromBytes advances offset by 8 per point and returns null rather than an empty
			// list when pointCount is 0, so Points can be null after decoding.
			IList<LinePoint> points = LinePoint.ListFromBytes(bytes, ref offset, pointCount);
			
			
            return new LinePacket(packetId, id, 
									brush, colour, zoomScale, top, bottom, left, right, pointCount, points);
		}        
		
		/// <summary>
		/// Example with PointCount 3: 9 + 1 + 4 + 4 + 16 + 2 + 24 + 4 = 64 bytes. The size depends
		/// on PointCount, not on Points.Count.
		/// </summary>
		public override int GetSize() 
		{
			// 1 byte for brush 
			// 4 bytes for colour
			// 4 bytes for zoomscale
			// 16 bytes for points - top, bottom, left ,right
			// 2 bytes for point count
			// (4 * 2 * PointCount) bytes for points
			// 4 bytes for userid;
            return Packet.GetBaseSize() + 1 + 4 + 4 + 16 + 2 + 4 * PointCount * 2 + 4;
		}
		
		
        public override byte[] ToBytes()
        {
            byte[] bytes = new byte[this.GetSize()];
            int offset = 0;
            
            
            offset = base.BaseToBytes(bytes, offset);

            BitConverter.GetBytes(UserId).CopyTo(bytes, offset);
            offset += 4;

            new byte[] {Brush}.CopyTo(bytes, offset);
            offset++;
            
            BitConverter.GetBytes(ColourRgba).CopyTo(bytes, offset);
            offset += 4;
  
            BitConverter.GetBytes(ZoomScale).CopyTo(bytes, offset);
            offset += 4;
  
            BitConverter.GetBytes(TopLatitude).CopyTo(bytes, offset);
            offset += 4;
  
            BitConverter.GetBytes(BottomLatitude).CopyTo(bytes, offset);
            offset += 4;

            BitConverter.GetBytes(LeftLongitude).CopyTo(bytes, offset);
            offset += 4;
            
            BitConverter.GetBytes(RightLongitude).CopyTo(bytes, offset);
            offset += 4;

            BitConverter.GetBytes(PointCount).CopyTo(bytes, offset);
            offset += 2;

			// When Points is null the point area stays zero, while the PointCount already written
			// still reports its own value.
			if(Points != null)
			{
				int size = 0;
				// size comes back as the number of bytes ListToBytes produced, 8 per point.
				byte[] pointBytes = LinePoint.ListToBytes(Points, out size);
				
				pointBytes.CopyTo(bytes, offset);
							
				offset += size;
			}
			
             
            return bytes;
        }
    }
    
    /// <summary>
    /// One position stored as two 4-byte floats, latitude first; the class also holds the list
    /// encoding that LinePacket uses.
    /// </summary>
    [Serializable]
    public class LinePoint
    {
		public float Latitude {get; set; }
		
        public float Longitude {get; set; }
		public LinePoint () {}
		
		public LinePoint(float lat, float lon) 
		{
			Latitude = lat;
			Longitude = lon;
			
		}
		
		/// <summary>
		/// Reads count consecutive 8-byte points starting at offset and leaves offset just past the
		/// last one; for example, count 2 from offset 40 ends at 56.
		/// </summary>
		public static IList<LinePoint> ListFromBytes(byte[] bytes, ref int offset, int count) 
		{
			if (count == 0) return null;
			
			List<LinePoint> points = new List<LinePoint>(count);
			
			for (int i = 0; i < count; i++) 
			{
				LinePoint p = new LinePoint();
				p.Latitude = BitConverter.ToSingle(bytes, offset);
				p.Longitude = BitConverter.ToSingle(bytes, offset + 4);
				
				points.Add(p);
				
				offset += (4 + 4);
			}
			
			return points;
		}
		
		/// <summary>
		/// Returns a new array of 8 bytes per point, with offset set to its length. A null list
		/// returns null with offset 0, and an empty list returns an empty array.
		/// </summary>
		public static byte[] ListToBytes(IList<LinePoint> linePoints, out int offset) 
		{
			offset = 0;
			
			if (linePoints == null) return null;
			
			int count = linePoints.Count;
					
			byte[] bytes = new byte[count * 4 *2];
			
			for (int i = 0; i < count; i++) 
			{
				BitConverter.GetBytes(linePoints[i].Latitude).CopyTo(bytes, offset);
				offset += 4;
					BitConverter.GetBytes(linePoints[i].Longitude).CopyTo(bytes, offset);
				offset += 4;
		    }
			
			return bytes;
		}

        public override string ToString()
        {
            return string.Format("[LinePoint] {0} {1}", this.Latitude, this.Longitude);
        }
    }
}
