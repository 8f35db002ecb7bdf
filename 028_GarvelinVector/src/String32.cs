/*
 * Holds up to 32 bytes of UTF-8 text in a fixed 32-byte struct, and converts by reinterpreting a
 * byte array as the struct and back.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Garvelin.Vector
{
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public struct String32
	{
		public static unsafe Int32 Size = sizeof (String32);

		[FieldOffset(0)]
		private Int64 _convertedBytes0;

		[FieldOffset(8)]
		private Int64 _convertedBytes1;

		[FieldOffset(16)]
		private Int64 _convertedBytes2;

		[FieldOffset(24)]
		private Int64 _convertedBytes3;

		public static unsafe String32 GetString32(String text)
		{
			if (text == null)
			{
				text = String.Empty;
			}
			else if (text.Length > Size)
			{
				// Any string longer than 32 characters also needs more than 32 bytes, so cutting
				// it to 32 characters first shortens the loop below.
				text = text.Substring(0, Size);
			}

			// Drops one character at a time until the UTF-8 form fits. Twenty 2-byte characters
			// (40 bytes) lose four, leaving 32 bytes.
			while (Encoding.UTF8.GetByteCount(text) > Size)
			{
				text = text.Substring(0, text.Length - 1);
			}

			Byte[] bytes = new Byte[Size];
			Encoding.UTF8.GetBytes(text, 0, text.Length, bytes, 0);

			fixed (Byte* ptr = bytes)
			{
				return *((String32*)ptr);
			}
		}

		public override unsafe String ToString()
		{
			Byte[] bytes = new Byte[Size];

			fixed (Byte* ptr = bytes)
			{
				*((String32*)ptr) = this;
			}

			Int32 length = bytes.Length;
			// The trailing zeros are padding left by GetString32 and are trimmed before decoding.
			while (length > 0 && bytes[length - 1] == 0)
			{
				--length;
			}

			return Encoding.UTF8.GetString(bytes, 0, length);
		}
	}
}
