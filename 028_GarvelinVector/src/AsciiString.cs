/*
 * Packs the first four or eight ASCII bytes of a string into one integer field, with byte i at
 * bits 8i to 8i+7. ToString rebuilds the string by copying the struct's raw memory into a byte
 * array. The 16-byte type has no constructor here, so its ToString reads whatever its two fields
 * hold.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Garvelin.Vector
{
	public struct AsciiString4
	{
		Int32 _bytes0;

		/// <summary>
		/// Keeps the first four ASCII bytes of the text, in order; shorter text is zero-padded.
		/// </summary>
		public AsciiString4(String text)
		{
			_bytes0 = 0;
			// Null becomes empty, which leaves all bits zero; the encoder turns characters outside
			// ASCII into '?'.
			Byte[] bytes = Encoding.ASCII.GetBytes(text ?? String.Empty);
			for (Int32 i = 0; i < bytes.Length && i < 4; i++)
			{
				// For "AB" this gives 0x4241, with 'A' (0x41) in the low byte and 'B' above it.
				_bytes0 |= bytes[i] << (8 * i);
			}
		}

		public override unsafe String ToString()
		{
			fixed (Int32* ptr = &_bytes0)
			{
				Byte[] span = new Byte[4];
				Marshal.Copy(new IntPtr(ptr), span, 0, sizeof (AsciiString4));

				Int32 length = span.Length;
				// Drops the zero padding, so "AB" comes back as two characters, not four. On a
				// little-endian machine the copied bytes are in the same order the constructor
				// packed them.
				while (length > 0 && span[length - 1] == 0)
				{
					--length;
				}

				return Encoding.ASCII.GetString(span, 0, length);
			}
		}
	}

	public struct AsciiString8
	{
		Int64 _bytes8;

		/// <summary>
		/// Keeps the first eight ASCII bytes of the text, in order; shorter text is zero-padded.
		/// </summary>
		public AsciiString8(String text)
		{
			_bytes8 = 0;
			Byte[] bytes = Encoding.ASCII.GetBytes(text ?? String.Empty);
			for (Int32 i = 0; i < bytes.Length && i < 8; i++)
			{
				_bytes8 |= (Int64)bytes[i] << (8 * i);
			}
		}

		public override unsafe String ToString()
		{
			fixed (AsciiString8* ptr = &this)
			{
				Byte[] span = new Byte[sizeof (AsciiString8)];
				Marshal.Copy(new IntPtr(ptr), span, 0, sizeof (AsciiString8));
				return Encoding.ASCII.GetString(span, 0, sizeof (AsciiString8));
			}
		}
	}

	public struct AsciiString16
	{
		Int64 _bytes8;
		Int64 _bytes16;

		public override unsafe String ToString()
		{
			fixed (AsciiString16* ptr = &this)
			{
				Byte[] span = new Byte[sizeof (AsciiString16)];
				Marshal.Copy(new IntPtr(ptr), span, 0, sizeof (AsciiString16));
				return Encoding.ASCII.GetString(span, 0, sizeof (AsciiString16));
			}
		}
	}
}
