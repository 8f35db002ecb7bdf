/*
 * Writes an indexed archive to a stream. The stream starts with ArchiveHeader.Size zero bytes as a
 * placeholder header. Each added item's bytes follow back to back. A content header (offset,
 * length) for each item is kept in a temporary file that is deleted on close. Dispose runs
 * FinaliseArchive, which writes the real header pointing at the current end of output and copies
 * the collected content headers there, and then both streams are closed. Each Add method returns
 * the item's zero-based index.
 */
using System;
using System.IO;
using System.Text;
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
    public sealed class IndexedArchiveBuilder : IDisposable
    {
        [NotNull]
        private readonly Stream _outputStream;
        [NotNull]
        private readonly Stream _contentHeadersStream;

        public IndexedArchiveBuilder([NotNull] Stream outputStream)
        {
            _outputStream = outputStream;
            if (!_outputStream.CanWrite)
                throw new InvalidOperationException("Cannot write to a stream");

            // DeleteOnClose removes this temporary table file as soon as the stream is closed.
            _contentHeadersStream = File.Create(FileHelper.GetTempFileName(), 4096, FileOptions.DeleteOnClose);

            // Reserving the header space first means the first item's offset is
            // ArchiveHeader.Size.
            _outputStream.Write(new byte[ArchiveHeader.Size], 0, ArchiveHeader.Size);
        }

        public static IndexedArchiveBuilder CreateArchive(string path)
        {
            return new IndexedArchiveBuilder(File.Create(path));
        }

        /// <summary>
        /// Add a file from disk to the output stream.
        /// </summary>
        public int AddFile(string path)
        {
            using (var fileStream = File.OpenRead(path))
            {
                return AddStream(fileStream);
            }
        }

        public int AddBytes([NotNull] byte[] bytes)
        {
            return AddBytes(bytes, 0, bytes.Length);
        }

        public int AddBytes([NotNull] byte[] bytes, int start, int length)
        {
            // The offset is the output length before the write, so the item starts right after the
            // previous one.
            var contentHeader = new ArchiveContentHeader((uint) _outputStream.Length, (uint) length);
            _outputStream.Write(bytes, start, length);
            return AddHeader(contentHeader);
        }

        public int AddStream([NotNull] Stream stream)
        {
            var contentHeader = new ArchiveContentHeader((uint) _outputStream.Length, (uint) stream.Length);
            StreamHelper.Copy(stream, 0, stream.Length, _outputStream);
            return AddHeader(contentHeader);
        }

        public int AddString([NotNull] string content)
        {
            return AddBytes(Encoding.UTF8.GetBytes(content));
        }

        public int AddStructure<T>(T structure) where T : struct
        {
            return AddBytes(ValueTypeHelper.StructToBuffer(structure));
        }

        public int AddStructureArray<T>([NotNull] T[] structures) where T : struct
        {
            return AddBytes(ValueTypeHelper.StructArrayToBuffer(structures));
        }

        internal int AddHeader(ArchiveContentHeader contentHeader)
        {
            // AddHeader records an item only if both streams sit at their end and the output grew
            // by exactly the item. Example: output of 24 bytes plus 10 added bytes gives header
            // (24, 10), and 24 + 10 equals the new length 34.
            if (_contentHeadersStream.Position != _contentHeadersStream.Length)
                throw new InvalidOperationException("Content Headers stream out of sync");
            if (_outputStream.Position != _outputStream.Length ||
                _outputStream.Length != contentHeader.ContentOffset + contentHeader.ContentLength)
                throw new InvalidOperationException("Output stream out of sync");

            StreamHelper.WriteBytes(_contentHeadersStream, (ValueTypeHelper.StructToBuffer(contentHeader)));
            // After the write, the new entry is the last one, so its index is the count minus one.
            return ContentsCount - 1;
        }

        public int ContentsCount
        {
            // The count comes from the temporary file's length divided by the size of one entry.
            get { return (int) (_contentHeadersStream.Length/ArchiveContentHeader.Size); }
        }

        public void Dispose()
        {
            // The streams are closed even when finalising throws.
            try
            {
                FinaliseArchive();
            }
            finally
            {
                _outputStream.Close();
                _contentHeadersStream.Close();
            }
        }

        private void FinaliseArchive()
        {
            // Offsets are stored as uint, so output past uint.MaxValue bytes cannot be indexed and
            // is rejected.
            if (_outputStream.Length > uint.MaxValue)
            {
                throw new InvalidOperationException("Archive is too large to be used.");
            }

            // The table offset is the current output length, which is the end of the last item.
            var header = ArchiveHeader.Create((uint) _outputStream.Length);
            var bytes = ValueTypeHelper.StructToBuffer(header);


            _outputStream.Seek(0, SeekOrigin.Begin);
            _outputStream.Write(bytes, 0, bytes.Length);
            // The whole content header stream is copied into the output at the table offset.
            StreamHelper.Copy(_contentHeadersStream, 0, _contentHeadersStream.Length, _outputStream, header.ContentTableOffset);
            _outputStream.Close();
            _contentHeadersStream.Close();
        }

        /// <summary>
        /// Writing to or seeking this stream directly moves it out of the state that AddHeader
        /// checks.
        /// </summary>
        public Stream OutputStream
        {
            get { return _outputStream; }
        }
    }
}
