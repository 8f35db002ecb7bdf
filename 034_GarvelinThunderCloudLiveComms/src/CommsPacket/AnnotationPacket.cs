/*
 * Serialises an annotation stroke. After the shared header come the user id, a brush byte, the
 * RGBA colour, the zoom and four float bounds, and a 16-bit point count. Then come the points at 8
 * bytes each, and last the filename hash as UTF-16 chars filling the tail. ToBytes sizes its
 * buffer from GetSize, and FromBytes walks the same field order, so all three must change
 * together.
 */
namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class AnnotationPacket : Packet
	{
		public int UserId { get; set; }

		public Byte Brush { get; set; }

		public UInt32 ColourRgba { get; set; }

		public float ZoomScale { get; set; }

		public float TopY { get; set; }

		public float BottomY { get; set; }

		public float LeftX { get; set; }

		public float RightX { get; set; }

		public UInt16 PointCount { get; set; }

		public IList<AnnotationPoint> Points { get; set; }

		public string FilenameHash { get; set; }

		public AnnotationPacket()
		{
			DateTime now = DateTime.Now;
			now = now.ToUniversalTime();
			// The default id is the current UTC time in ticks.
			PacketId = now.Ticks;
			PacketType = PacketType.Annotation;
		}

		public AnnotationPacket(long packetId, int userId, string filenameHash, Byte brush, UInt32 colourRgba,
			float zoomScale, float topY, float bottomY, float leftX, float rightX, UInt16 pointCount,
			IList<AnnotationPoint> points)
		{
			PacketId = packetId;
			UserId = userId;
			FilenameHash = filenameHash;
			PacketType = PacketType.Annotation;
			Brush = brush;
			ColourRgba = colourRgba;
			ZoomScale = zoomScale;
			TopY = topY;
			BottomY = bottomY;
			LeftX = leftX;
			RightX = rightX;
			PointCount = pointCount;
			Points = points;
		}

		public static AnnotationPacket FromBytes(byte[] bytes)
		{
			// Fields start right after the shared header; the packet id is read from the header
			// separately.
			int offset = GetBaseSize();

			// Message
			long packetId = GetPacketId(bytes);

			int userId = System.BitConverter.ToInt32(bytes, offset);
			offset += 4;

			Byte brush = bytes[offset];
			offset++;

			UInt32 colourRgba = System.BitConverter.ToUInt32(bytes, offset);
			offset += 4;

			float zoomScale = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;

			float topY = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;

			float bottomY = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;

			float leftX = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;

			float rightX = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;

			UInt16 pointCount = System.BitConverter.ToUInt16(bytes, offset);
			offset += 2;

			// read the points here
			IList<AnnotationPoint> points = AnnotationPoint.ListFromBytes(bytes, offset, pointCount);

			// Skip past the points, 8 bytes each; e.g. 5 points move the offset 40 bytes.
			// ListFromBytes returns null when pointCount is 0.
			offset += 4*pointCount*2;

			// The hash takes up the remaining bytes after those read so far.
			int hashBytes = bytes.Length-offset;
			// Each char is two bytes, so 20 leftover bytes give a 10-char hash.
			char[] hash = new char[hashBytes / 2];
			Buffer.BlockCopy(bytes, offset, hash, 0, hashBytes);
			string newHash = new String(hash);

			return new AnnotationPacket(packetId, userId, newHash, brush, colourRgba, zoomScale, topY, bottomY,
				leftX, rightX, pointCount, points);
		}

		public override int GetSize()
		{
			// The fixed body is 31 bytes (4 user id, 1 brush, 4 colour, 4 zoom, 16 bounds, 2
			// count), plus 8 per point and 2 per hash char; e.g. 3 points and a 32-char hash give
			// header + 31 + 24 + 64.
			return GetBaseSize() + 1 + 4 + 4 + 4 + (4 * 4) + 2 + (4 * PointCount * 2) + FilenameHash.Length * 2;
		}

		public override byte[] ToBytes()
		{
			byte[] ret = new byte[GetSize()];
			int offset = 0;

			offset = BaseToBytes(ret, offset);

			// Now build our array
			BitConverter.GetBytes(UserId).CopyTo(ret, offset);
			offset += 4;

			// Send the byte to the new array
			new byte[] {Brush}.CopyTo(ret, offset);
			offset++;

			BitConverter.GetBytes(ColourRgba).CopyTo(ret, offset);
			offset += 4;

			BitConverter.GetBytes(ZoomScale).CopyTo(ret, offset);
			offset += 4;

			BitConverter.GetBytes(TopY).CopyTo(ret, offset);
			offset += 4;

			BitConverter.GetBytes(BottomY).CopyTo(ret, offset);
			offset += 4;

			BitConverter.GetBytes(LeftX).CopyTo(ret, offset);
			offset += 4;

			BitConverter.GetBytes(RightX).CopyTo(ret, offset);
			offset += 4;

			BitConverter.GetBytes(PointCount).CopyTo(ret, offset);
			offset += 2;

			// With Points null, the point region is still sized from PointCount and left as zero
			// bytes.
			if (Points != null)
				AnnotationPoint.ListToBytes(Points).CopyTo(ret, offset);

			offset += 4*PointCount*2;

			// The hash is copied as raw UTF-16 chars with no length prefix; FromBytes finds its
			// end from the array length.
			int cnt = FilenameHash.Length*2;
			Buffer.BlockCopy(FilenameHash.ToCharArray(), 0, ret, offset, cnt);

			return ret;
		}
	}
}
