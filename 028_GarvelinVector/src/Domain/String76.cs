/*
 * Packs text into a fixed 76-byte UTF-8 value that can be copied as raw bytes. GetString76 cuts
 * the text to fit and pads it with spaces, and ToString strips that padding.
 */
using System.Runtime.InteropServices;
using System.Text;

// ReSharper disable once CheckNamespace
namespace Garvelin.Vector.Domain
{
    [StructLayout(LayoutKind.Explicit, Size = 76)]
    public struct String76
    {
        /// <summary>
        /// The layout attribute fixes this at 76, and it bounds both the character cut and the byte
        /// cut.
        /// </summary>
        public static unsafe int Size = sizeof(String76);

        [FieldOffset(0)] private long _convertedBytes00;
        [FieldOffset(8)] private long _convertedBytes01;
        [FieldOffset(16)] private long _convertedBytes02;
        [FieldOffset(24)] private long _convertedBytes03;
        [FieldOffset(24)] private long _convertedBytes04;
        [FieldOffset(24)] private long _convertedBytes05;
        [FieldOffset(24)] private long _convertedBytes06;
        [FieldOffset(24)] private long _convertedBytes07;
        [FieldOffset(24)] private long _convertedBytes08;
        [FieldOffset(24)] private long _convertedBytes09;
        [FieldOffset(24)] private long _convertedBytes10;
        [FieldOffset(24)] private long _convertedBytes11;
        [FieldOffset(24)] private long _convertedBytes12;
        [FieldOffset(24)] private long _convertedBytes13;
        [FieldOffset(24)] private long _convertedBytes14;
        [FieldOffset(24)] private long _convertedBytes15;
        [FieldOffset(24)] private long _convertedBytes16;
        public static unsafe String76 GetString76(string text)
        {
            if (text == null) text = string.Empty;
            // The character cut is a first bound; the loop then drops one character at a time
            // until the UTF-8 form fits. Example: 76 characters, two of them 2-byte and the last
            // two ASCII, encode to 78 bytes, so two characters are dropped.
            if (text.Length > Size) text = text.Substring(0, Size);
            while (Encoding.UTF8.GetByteCount(text) > Size) text = text.Substring(0, text.Length - 1);
            var bytes = new byte[Size];
            // Spaces fill the unused bytes so they read back as padding.
            for (int i = 0; i < Size; i++) bytes[i] = 32;
            Encoding.UTF8.GetBytes(text, 0, text.Length, bytes, 0);
            // Reinterprets the byte array as the struct, taking all 76 bytes.
            fixed (byte* b = bytes)
                return *(String76*) b;
        }

        /// <summary>
        /// Trailing spaces that were part of the text are lost as well, since they cannot be told
        /// apart from padding.
        /// </summary>
        public override unsafe string ToString()
        {
            var bytes = new byte[Size];
            fixed (byte* b = bytes)
                *(String76*) b = this;
            int end;
            // Trailing zero bytes and space padding are dropped before decoding.
            for (end = bytes.Length; end > 0 && (bytes[end - 1] == 0 || bytes[end - 1] == 32); end--) ;
            return Encoding.UTF8.GetString(bytes, 0, end);
        }
    }
}
