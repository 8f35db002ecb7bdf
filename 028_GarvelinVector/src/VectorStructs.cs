using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Garvelin.IO;

namespace Garvelin.Vector
{
	/// <summary>
	/// Used to serialize / deserialize a string to a byte array of length Size.
	/// Each character of the string is encoded into a UTF8 byte and then into a fixed buffer of length Size.
	/// Conversion operations are significantly faster than StreamWriter.Write() and
	/// StreamReader.ReadLine().
	/// 
	/// Note: This class can represent 16 double precision numbers instead of one string
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size=128)]
	public struct String128
	{
		/// <summary>
		/// The sixteen longs exist only to give the struct 128 bytes of blittable storage;
		/// GetString128 and ToString copy it as raw bytes.
		/// </summary>
		[FieldOffset(0)]
		private long _convertedBytes8;
		[FieldOffset(8)]
		private long _convertedBytes16;
		[FieldOffset(16)]
		private long _convertedBytes24;
		[FieldOffset(24)]
		private long _convertedBytes32;
		[FieldOffset(32)]
		private long _convertedBytes40;
		[FieldOffset(40)]
		private long _convertedBytes48;
		[FieldOffset(48)]
		private long _convertedBytes56;
		[FieldOffset(56)]
		private long _convertedBytes64;
		[FieldOffset(64)]
		private long _convertedBytes72;
		[FieldOffset(72)]
		private long _convertedBytes80;
		[FieldOffset(80)]
		private long _convertedBytes88;
		[FieldOffset(88)]
		private long _convertedBytes96;
		[FieldOffset(96)]
		private long _convertedBytes104;
		[FieldOffset(104)]
		private long _convertedBytes112;
		[FieldOffset(112)]
		private long _convertedBytes120;
		[FieldOffset(120)]
		private long _convertedBytes128;

		/// <summary>
		/// Size of the buffer. Individual characters are encoded with UTF8, so while this is 128
		/// bytes, it can represent up to 128 ASCII (Standard) characters or just 32 foreign characters.
		/// </summary>
		public static unsafe int Size = sizeof(String128);

		/// <summary>
		/// Helper method to create a String128 instance from a specified text string.
		/// </summary>
		public static unsafe String128 GetString128(string text)
		{
			// A null string is stored as all zero bytes.
			if(text == null)
				text = string.Empty;
			else if(text.Length > Size)
				text = text.Substring(0, Size);

			// Cutting by characters alone is not enough because multi-byte characters can still
			// exceed Size bytes, so characters are dropped from the end until the encoded length
			// fits. A lone high surrogate left at the end is encoded by UTF8 as three replacement
			// bytes.
			while(Encoding.UTF8.GetByteCount(text) > Size)
				text = text.Substring(0, text.Length - 1);

			// The buffer starts zeroed, so unused trailing bytes stay 0, which ToString relies on
			// to find the end of the text.
			byte[] buffer = new byte[Size];
			Encoding.UTF8.GetBytes(text, 0, text.Length, buffer, 0);
			fixed (byte *b = buffer)
			{
				return *(String128*)b;
			}
		}

		/// <summary>
		/// Returns the converted byte contents as a string.
		/// </summary>
		public unsafe override string ToString()
		{
			byte[] buffer = new byte[Size];
			fixed (byte *b = buffer)
			{
				*(String128*)b = this;
			}

			//trim the end of the character buffer where no characters are encoded.
			int count = buffer.Length;
			// Trailing zero bytes mark unused space, so any text that genuinely ended in NUL
			// characters loses them on the round trip.
			while (count > 0 && buffer[count - 1] == 0)
				count--;

			return Encoding.UTF8.GetString(buffer, 0, count);
		}
	}

	/// <summary>
	/// Twenty bytes: two doubles at 0 and 8, then two ushorts at 16 and 18. Size is computed from
	/// this layout and used as the on-disk record size.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 20)]
	public struct VectorPoint
	{
		/// <summary>
		/// Size of a point in bytes
		/// </summary>
		public static int Size = Marshal.SizeOf(typeof(VectorPoint));

		/// <summary>
		/// SMc X Coordinate
		/// </summary>
		[FieldOffset(0)]
		public double X;

		/// <summary>
		/// SMc Y Coordinate
		/// </summary>
		[FieldOffset(8)]
		public double Y;

		/// <summary>
		/// Interpolation Rating
		/// </summary>
		[FieldOffset(16)]
		internal ushort InterpolationRating;

		/// <summary>
		/// Interpolation offset
		/// </summary>
		[FieldOffset(18)]
		internal ushort InterpolationOffset;

		/// <summary>
		/// Construct a new VectorPoint with the the supplied parameters.
		/// </summary>
		public VectorPoint(double sMx, double sMy)
		{
			X = sMx;
			Y = sMy;

			InterpolationRating = 0;
			InterpolationOffset = 0;
		}

		internal VectorPoint(double sMx, double sMy, ushort ipRating, ushort ipOffset)
		{
			X = sMx;
			Y = sMy;
			InterpolationRating = ipRating;
			InterpolationOffset = ipOffset;
		}

		/// <summary>
		/// Provides a friendly display of this Vector.
		/// </summary>
		public override string ToString()
		{
			return string.Format("X: {0}, Y: {1}, InterpolationRating: {2}", X, Y, InterpolationRating);
		}

		public VectorPointSingle ToSinglePrecision()
		{
			return new VectorPointSingle(X, Y, InterpolationRating, InterpolationOffset);
		}
	}

	/// <summary>
	/// Sequential layout: two floats and two ushorts give 12 bytes.
	/// </summary>
	public struct VectorPointSingle
	{
		/// <summary>
		/// Size of a point in bytes
		/// </summary>
		public static int Size = Marshal.SizeOf(typeof(VectorPointSingle));

		/// <summary>
		/// SMc X Coordinate
		/// </summary>
		public float X;

		/// <summary>
		/// SMc Y Coordinate
		/// </summary>
		public float Y;

		/// <summary>
		/// Interpolation Rating
		/// </summary>
		internal ushort InterpolationRating;

		/// <summary>
		/// Interpolation offset
		/// </summary>
		internal ushort InterpolationOffset;

		/// <summary>
		/// Construct a new VectorPoint with the the supplied parameters.
		/// </summary>
		public VectorPointSingle(double sMx, double sMy)
		{
			X = (float)sMx;
			Y = (float)sMy;

			InterpolationRating = 0;
			InterpolationOffset = 0;
		}

		internal VectorPointSingle(double sMx, double sMy, ushort ipRating, ushort ipOffset)
		{
			X = (float)sMx;
			Y = (float)sMy;
			InterpolationRating = ipRating;
			InterpolationOffset = ipOffset;
		}

		/// <summary>
		/// Provides a friendly display of this Vector.
		/// </summary>
		public override string ToString()
		{
			return string.Format("X: {0}, Y: {1}, InterpolationRating: {2}", X, Y, InterpolationRating);
		}

		public VectorPoint ToDoublePrecision()
		{
			return new VectorPoint(X, Y, InterpolationRating, InterpolationOffset);
		}
	}

	/// <summary>
	/// Each VCT file takes the following form:
	///		Header
	///		List of all VectorEntities
	///		List of all VectorPoints
	///		if EntityType is TEXT
	///			List of VectorText
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public struct VectorHeader
	{
		/// <summary>
		/// Size of the VectorHeader structure
		/// </summary>
		public static readonly int Size = Marshal.SizeOf(typeof(VectorHeader));
		
		/// <summary>
		/// First 4 bytes of a VCT file are always: "VCTR"
		/// </summary>
		[FieldOffset(0)]
		public byte Magic0;
		/// <summary>
		/// The four magic bytes together spell "VCTR" and are checked by IsMagicValid.
		/// </summary>
		[FieldOffset(1)]
		public byte Magic1;
		[FieldOffset(2)]
		public byte Magic2;
		[FieldOffset(3)]
		public byte Magic3;

		/// <summary>
		/// Version # of the VCT format used
		/// </summary>
		[FieldOffset(4)]
		public int Version;

		/// <summary>
		/// Type of entities contained in this VCT file.
		/// <seealso cref="VectorTypeFlags"/>
		/// </summary>
		[FieldOffset(8)]
		public VectorTypeFlags TypeFlags;

		/// <summary>
		/// Unused 4 bytes of data
		/// </summary>
		[FieldOffset(12)]
		private int _unused;

		/// <summary>
		/// Construct a new VectorHeader
		/// </summary>
		/// <param name="version"> The version of the VCT file format </param>
		/// <param name="typeFlags"> The flags representing the content of the file</param>
		public VectorHeader(int version, VectorTypeFlags typeFlags)
		{
			Magic0 = (byte)'V';
			Magic1 = (byte)'C';
			Magic2 = (byte)'T';
			Magic3 = (byte)'R';
			Version = version;
			TypeFlags = typeFlags;
			// Explicitly set because a struct constructor must assign every field.
			_unused = 0;
		}

		public bool IsMagicValid()
		{
			return Magic0 == 'V' &&
				Magic1 == 'C' &&
				Magic2 == 'T' &&
				Magic3 == 'R';
		}
	}
}
