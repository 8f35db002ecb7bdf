/*
 * Packs up to 8 bytes of UTF-8 text into one long-sized struct and unpacks it again, with zero
 * bytes serving as both padding and terminator.
 */
using System.Runtime.InteropServices;
using System.Text;

// ReSharper disable once CheckNamespace
namespace Garvelin.Vector.Domain
{
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct String8
    {
        public static unsafe int Size = sizeof(String8);

        [FieldOffset(0)] private long _convertedBytes0;

        public static unsafe String8 GetString8(string text)
        {
            if (text == null) text = string.Empty;
            // The character cut, then the byte loop, keep the UTF-8 form within 8 bytes, and any
            // unused array bytes stay zero.
            if (text.Length > Size) text = text.Substring(0, Size);
            while (Encoding.UTF8.GetByteCount(text) > Size) text = text.Substring(0, text.Length - 1);
            var bytes = new byte[Size];
            Encoding.UTF8.GetBytes(text, 0, text.Length, bytes, 0);
            fixed (byte* b = bytes)
                return *(String8*) b;
        }

        public override unsafe string ToString()
        {
            var bytes = new byte[Size];
            fixed (byte* b = bytes)
                *(String8*) b = this;

            // Decoding stops at the first zero byte, so text containing a NUL character comes back
            // cut there; 8 non-zero bytes decode in full.
            var utf8BytesLength = Utf8BytesLength(bytes);
            return Encoding.UTF8.GetString(bytes, 0, utf8BytesLength);
        }

        private static int Utf8BytesLength(byte[] chars)
        {
            for (var i = 0; i < chars.Length; i++)
                if (chars[i] == 0)
                    return i;
            return chars.Length;
        }
    }
}
