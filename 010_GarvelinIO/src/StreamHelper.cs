/*
 * Provides helpers for binary stream I/O: positioned reads with bounds checks, loops that fill a
 * buffer, copies in 4 MB chunks, 32-bit ints in the machine's native byte order, strings with a
 * length prefix, and structs handled through ValueTypeHelper. The methods that take a start offset
 * seek first, so they need a seekable stream. The length-only ReadBytes, ReadInt, ReadString and
 * ReadByte read from the current position instead.
 */
using System.Runtime.InteropServices;
using Garvelin.Common.Helpers;
using Garvelin.Components.Common;
using System.Text;
using System.IO;

namespace Garvelin.IO {
    public static class StreamHelper {

        [NotNull]
            public static byte[] ReadToEnd([NotNull] Stream stream)
        {
            // The read runs from the current Position up to Length, and ReadBytes seeks back to
            // that same Position first.
            return ReadBytes(stream, (uint)stream.Position, (int)(stream.Length - stream.Position));
        }

        [NotNull]
            public static byte[] ReadBytes([NotNull] Stream stream, uint start, int length)
        {
            // The end is computed as a long, so start plus length cannot overflow before it is
            // compared with the stream length.
            if (start < 0 || length < 0 || (long)start + length > stream.Length)
                throw new System.IndexOutOfRangeException(string.Format("Start: {0}; Length: {1}; StreamLength: {2}", start, length, stream.Length));
            byte[] bytes = new byte[length];
            stream.Seek(start, SeekOrigin.Begin);
            // The read is a single Read call, so a stream that returns data in pieces causes an
            // IOException here.
            if (stream.Read(bytes, 0, length) != length)
                throw new System.IO.IOException("Unexpected end of stream");
            return bytes;
        }

        public static void ReadBytes([NotNull] Stream stream, uint start, int length, [NotNull] byte[] buffer)
        {
            // No bounds check is done here, so buffer must hold at least length bytes.
            stream.Seek(start, SeekOrigin.Begin);
            if (stream.Read(buffer, 0, length) != length)
                throw new System.IO.IOException("Unexpected end of stream");
        }

       
        [NotNull]
        public static byte[] ReadAllBytes([NotNull] Stream stream)
        {
            return ReadBytes(stream, 0, (int)stream.Length);
        }

        [NotNull]
        public static byte[] ReadAllBytesNoLengthCall([NotNull] Stream stream)
        {
            // Reads in 512-byte pieces from the current position until Read returns 0, for streams
            // whose Length cannot be used.
            System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
            byte[] buffer = new byte[512];
            int length;
            do
            {
                length = stream.Read(buffer, 0, buffer.Length);
                if (length > 0)
                    for (int i = 0; i < length; i++)
                        bytes.Add(buffer[i]);
            }
            while (length > 0);
            return bytes.ToArray();
        }

        [NotNull]
        public static byte[] ReadToEnd([NotNull] Stream stream, uint start)
        {
            stream.Seek(start, SeekOrigin.Begin);
            return ReadToEnd(stream);
        }

        [NotNull]
        public static byte[] ReadBytes([NotNull] this Stream stream, int length)
        {
            // There is no seek, so reading starts at the stream's current position.
            byte[] bytes = new byte[length];
            // Read is repeated until length bytes have arrived; if the stream ends first, the
            // rest of the array stays zero (readers of whole tiles rely on that).
            int offset = 0;
            while (offset < length)
            {
                int read = stream.Read(bytes, offset, length - offset);
                if (read <= 0)
                    break;
                offset += read;
            }
            return bytes;
        }

        public static void Copy([NotNull] Stream source, uint sourceStart, long length, [NotNull] Stream destination, uint destinationStart)
        {
            // The destination is positioned first, then the work is handed to the copy that seeks
            // the source.
            destination.Seek(destinationStart, SeekOrigin.Begin);
            Copy(source, sourceStart, length, destination);
        }

        public static void WriteBytes([NotNull] this Stream stream, [NotNull] byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void Copy([NotNull] Stream source, uint sourceStart, long length, [NotNull] Stream destination)
        {
            source.Seek(sourceStart, SeekOrigin.Begin);
            // Below 4 MB the length is copied in one piece. At or above 4 MB, it is copied in
            // 4 MB chunks up to length.
            if (length < 4 * 1024 * 1024)
            {
                // A source that ends early is padded with zeros here, because of how the
                // length-only ReadBytes works.
                byte[] buffer = ReadBytes(source, (int)length);
                destination.Write(buffer, 0, buffer.Length);
            }
            else
            {
                var buffer = new byte[4 * 1024 * 1024];
                long remaining = length;
                int read = source.Read(buffer, 0, (int)System.Math.Min(buffer.Length, remaining));
                // A source that ends early stops the loop without padding. Example: for a 10 MB
                // length the chunks are 4, 4 and 2 MB.
                while (read > 0)
                {
                    destination.Write(buffer, 0, read);
                    remaining -= read;
                    read = remaining > 0 ? source.Read(buffer, 0, (int)System.Math.Min(buffer.Length, remaining)) : 0;
                }
            }
        }

        public static void WriteBytes(this Stream stream, [NotNull] ArrayView bytes)
        {
            WriteBytes(stream, bytes, 0, bytes.Length);
        }

        public static void WriteBytes(Stream stream, [NotNull] ArrayView bytes, int start, int length)
        {
            bytes.WriteToStream(stream, start, length);
        }

        public static void Copy([NotNull] Stream source, [NotNull] Stream destination)
        {
            // The whole source, from offset 0, is written at the destination's current position.
            Copy(source, 0, source.Length, destination);
        }

        public static void WriteString(Stream outputStream, string str, Encoding encoding)
        {
            var bytes = encoding.GetBytes(str);
            // The prefix is the byte count, not the character count. For example, héllo in UTF-8
            // gives a prefix of 6.
            WriteInt(outputStream, bytes.Length);
            WriteBytes(outputStream, bytes);
        }

        public static string ReadString(Stream inputStream, Encoding encoding)
        {
            int length = ReadInt(inputStream);
            // Reads exactly the prefix and payload that WriteString produces, using the same
            // encoding.
            var bytes = ReadBytes(inputStream, length);
            return encoding.GetString(bytes, 0, bytes.Length);
        }

        public static void WriteInt(this Stream outputStream, int toWrite)
        {
            byte[] bytes = new byte[4];
            unsafe
            {
                fixed (byte* pBytes = &bytes[0])
                    Marshal.WriteInt32(new System.IntPtr(pBytes), toWrite);
            }
            WriteBytes(outputStream, bytes);
        }

        public static int ReadInt(this Stream inputStream)
        {
            byte[] bytes = ReadBytes(inputStream, 4);
            unsafe
            {
                fixed (byte* pBytes = &bytes[0])
                    return Marshal.ReadInt32(new System.IntPtr(pBytes));
            }
        }

        public static void WriteByte(Stream outputStream, byte toWrite)
        {
            WriteBytes(outputStream, new byte[] { toWrite });
        }

        public static byte ReadByte(Stream inputStream)
        {
            // At the end of the stream this returns 0, because the length-only ReadBytes pads the
            // missing bytes with zeros.
            return ReadBytes(inputStream, 1)[0];
        }

        public static void WriteStruct<T>(Stream outputStream, T toWrite) where T : struct
        {
            WriteBytes(outputStream, ValueTypeHelper.StructToBuffer(toWrite));
        }

        public static T ReadStruct<T>(Stream inputStream) where T : struct
        {
            return ValueTypeHelper.ReadStructFromStream<T>(inputStream);
        }
    }
}
