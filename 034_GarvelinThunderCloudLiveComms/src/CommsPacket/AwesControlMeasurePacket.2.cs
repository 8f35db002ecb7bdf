/*
 * Converts a control-measure record to and from a fixed-length byte array. The record holds style
 * codes, flag bytes, colours, a fill texture, fixed-length label and text buffers and a list of
 * points. ToBytes writes the common header through BaseToBytes, then every field in a set order.
 * FromBytes skips that header and reads the same fields in the same order, so the two methods and
 * GetSize must change together. The length is set from AwesPacket.MaximumPoints rather than the
 * number of points in use, so the array size does not depend on the point list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{
	public class AwesControlMeasurePacket : AwesPlannerPacket
	{
		public ushort Type { get; set; }

		public ushort LineStyle { get; set; }

		public Byte IsMarker { get; set; }
		public Byte IsSymbol { get; set; }
		public Byte IsFixed { get; set; }

		public ushort FillStyle { get; set; }

		public uint LinePrimaryColour { get; set; }

		public uint LineSecondaryColour { get; set; }

		/// <summary>
		/// Fill texture of AwesPacket.TexturePalette 16-bit entries, 2 bytes each in the array;
		/// when it is null, ToBytes leaves that region as zeros.
		/// </summary>
		public ushort[] Texture { get; set; }

		public uint LinkId { get; set; }

		/// <summary>
		/// Fixed-length buffer: ToBytes copies exactly AwesPacket.LabelLength bytes from it, so it
		/// must be at least that long or Buffer.BlockCopy throws.
		/// </summary>
		public byte[] Label { get; set; }

		public uint LabelColour { get; set; }

		public uint LabelFont { get; set; }

		/// <summary>
		/// Fixed-length buffer of AwesPacket.MessageLength bytes, copied whole in both directions
		/// just like Label.
		/// </summary>
		public byte[] Text { get; set; }

		public List<AwesLinePoint> Points { get; set; }

		/// <summary>
		/// Count of points in use, kept separately from Points because the point area is sized
		/// through GetPointsSize(AwesPacket.MaximumPoints) rather than from the list.
		/// </summary>
		public int PointsCount { get; set; }

		public static AwesControlMeasurePacket FromBytes(byte[] bytes)
		{
			// Starts after the 9-byte common header (type byte plus packet id); the packet id read
			// next is the second copy that ToBytes writes straight after that header.
			int offset = Packet.GetBaseSize();

			var packetId = BitConverter.ToInt64(bytes, offset);
			offset += 8;

			var time = BitConverter.ToInt64(bytes, offset);
			offset += 8;

			var ownerId = BitConverter.ToInt32(bytes, offset);
			offset += 4;

			ushort type = BitConverter.ToUInt16(bytes, offset);
			offset += 2;

			var lineStyle = BitConverter.ToUInt16(bytes, offset);
			offset += 2;

			var isMarker = bytes[offset];
			offset += 1;

			var isSymbol = bytes[offset];
			offset += 1;

			var isFixed = bytes[offset];
			offset += 1;

			var fillStyle = BitConverter.ToUInt16(bytes, offset);
			offset += 2;

			var linePrimary = BitConverter.ToUInt32(bytes, offset);
			offset += 4;

			var lineSecondary = BitConverter.ToUInt32(bytes, offset);
			offset += 4;

			// UnPackTextureBytes is not given the offset by ref, so the texture width is added
			// here by hand: TexturePalette entries times 2 bytes.
			ushort[] fillTexture = UnPackTextureBytes(bytes, offset);
			offset += (AwesPacket.TexturePalette * 2);

			var linkId = BitConverter.ToUInt32(bytes, offset);
			offset += sizeof(uint);

			// Label and text are copied verbatim at their fixed lengths, so any padding bytes
			// inside them are kept.
			var label = new byte[AwesPacket.LabelLength];
			Buffer.BlockCopy(bytes, offset, label, 0, AwesPacket.LabelLength);
			offset += AwesPacket.LabelLength;

			var labelColour = BitConverter.ToUInt32(bytes, offset);
			offset += 4;

			var labelFont = BitConverter.ToUInt32(bytes, offset);
			offset += 4;

			var textString = new byte[AwesPacket.MessageLength];
			Buffer.BlockCopy(bytes, offset, textString, 0, AwesPacket.MessageLength);
			offset += AwesPacket.MessageLength;

			var pointCount = BitConverter.ToUInt16(bytes, offset);
			offset += 2;

			List<AwesLinePoint> points = UnpackPointList(
				bytes,
				AwesPacket.MaximumPoints,
				ref pointCount
			);

			return new AwesControlMeasurePacket
			{
				PacketId = packetId,
				Time = time,
				OwnerId = ownerId,
				Type = type,
				LineStyle = lineStyle,
				IsMarker = isMarker,
				IsSymbol = isSymbol,
				IsFixed = isFixed,
				FillStyle = fillStyle,
				LinePrimaryColour = linePrimary,
				LineSecondaryColour = lineSecondary,
				Texture = fillTexture,
				LinkId = linkId,
				Label = label,
				LabelColour = labelColour,
				LabelFont = labelFont,
				Text = textString,
				PointsCount = pointCount,
				Points = points
			};

		}

		/// <summary>
		/// Each term matches one read in FromBytes and one write in ToBytes, in the same order, so
		/// adding a field means updating all three. The point area is reserved for
		/// AwesPacket.MaximumPoints whatever PointsCount holds.
		/// </summary>
		public override int GetSize()
		{
			return Packet.GetBaseSize() +
				8 + //Packet ID
				8 + // timestamp
				4 + // planner id
				2 + // control measure type
				2 + // line style of the frame
				1 + // marker indicator
				1 + // symbol indicator
				1 + // fixed indicator
				2 + // fill style
				4 + // line primary colour
				4 + // line secondary colour
				AwesPacket.TexturePalette * 2 + // fill bitmap information
				4 + //link id
				AwesPacket.LabelLength + //labeltext
				4 + //label colour
				4 + //label font
				AwesPacket.MessageLength + //general purpose text
				GetPointsSize(AwesPacket.MaximumPoints); //point list
		}

		public override byte[] ToBytes()
		{
			// The array is allocated at full size first, so any region that is skipped, such as a
			// null Texture, stays zero.
			byte[] bytes = new byte[this.GetSize()];
			int offset = 0;

			// BaseToBytes writes the type byte and PacketId and returns 9; PacketId is then
			// written again as the first body field, which FromBytes reads at offset 9.
			offset = base.BaseToBytes(bytes, offset);

			BitConverter.GetBytes(this.PacketId).CopyTo(bytes, offset);
			offset += sizeof(long);

			BitConverter.GetBytes(this.Time).CopyTo(bytes, offset);
			offset += sizeof(long);

			BitConverter.GetBytes(this.OwnerId).CopyTo(bytes, offset);
			offset += 4;

			BitConverter.GetBytes(this.Type).CopyTo(bytes, offset);
			offset += sizeof(ushort);

			BitConverter.GetBytes(this.LineStyle).CopyTo(bytes, offset);
			offset += sizeof(ushort);

			bytes[offset] = this.IsMarker;
			offset += 1;

			bytes[offset] = this.IsSymbol;
			offset += 1;

			bytes[offset] = this.IsFixed;
			offset += 1;

			BitConverter.GetBytes(this.FillStyle).CopyTo(bytes, offset);
			offset += sizeof(ushort);

			BitConverter.GetBytes(this.LinePrimaryColour).CopyTo(bytes, offset);
			offset += sizeof(uint);

			BitConverter.GetBytes(this.LineSecondaryColour).CopyTo(bytes, offset);
			offset += sizeof(uint);

			// A null texture is skipped but its space is still reserved, which keeps later fields
			// at the offsets FromBytes expects.
			if (this.Texture != null)
			{
				offset = PackTextureBytes(this.Texture, bytes, AwesPacket.TexturePalette, offset);
			}
			else
			{
				offset += AwesPacket.TexturePalette * 2;
			}

			BitConverter.GetBytes(this.LinkId).CopyTo(bytes, offset);

			offset += sizeof(uint);

			Buffer.BlockCopy(this.Label, 0, bytes, offset, AwesPacket.LabelLength);
			offset += AwesPacket.LabelLength;

			BitConverter.GetBytes(this.LabelColour).CopyTo(bytes, offset);
			offset += sizeof(uint);

			BitConverter.GetBytes(this.LabelFont).CopyTo(bytes, offset);
			offset += sizeof(uint);

			Buffer.BlockCopy(this.Text, 0, bytes, offset, AwesPacket.MessageLength);
			offset += AwesPacket.MessageLength;

			BitConverter.GetBytes(PointsCount).CopyTo(bytes, offset);
			offset += 2;

			offset = PackPointList(Points, bytes, offset);

			// A mismatch between GetSize and the bytes actually written is only logged to the
			// console, and the array is still returned.
			if (offset != bytes.Length)
			{
				Console.WriteLine("Expected size mismatch! Expected "
						+ bytes.Length
						+ ", but was "
						+ offset
						+ ".");
			}

			return bytes;
		}
	}
}
