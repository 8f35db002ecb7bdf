/*
 * Builds an indexed archive with the same layout as IndexedArchiveBuilder: a placeholder header,
 * items back to back, and then a content table at the end. Here the content headers are collected
 * in a MemoryStream instead of a temporary file. CreateArchive also writes the archive itself to a
 * MemoryStream. Dispose only runs FinaliseArchive, which writes the real header and table and then
 * closes both streams.
 */
using System;
using System.IO;
using System.Text;
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
    internal sealed class IndexedMemoryArchiveBuilder : IDisposable
    {
        [NotNull]
        private readonly Stream _outputStream;
        [NotNull]
        private readonly Stream _contentHeadersStream;

        public IndexedMemoryArchiveBuilder([NotNull] Stream outputStream)
        {
            _outputStream = outputStream;
            if (!_outputStream.CanWrite)
                throw new InvalidOperationException("Cannot write to a stream");

            // The content headers live only in memory and are copied into the output when the
            // archive is finalised.
            _contentHeadersStream = new MemoryStream();

            // Reserving the header space first means the first item's offset is
            // ArchiveHeader.Size.
            _outputStream.Write(new byte[ArchiveHeader.Size], 0, ArchiveHeader.Size);
        }

        public static IndexedMemoryArchiveBuilder CreateArchive()
        {
            // The output is closed by Dispose; MemoryStream.ToArray still returns its bytes after
            // closing.
            return new IndexedMemoryArchiveBuilder(new MemoryStream());
        }

        public int AddBytes([NotNull] byte[] bytes)
        {
            return AddBytes(bytes, 0, bytes.Length);
        }

        public int AddBytes([NotNull] byte[] bytes, int start, int length)
        {
            // The offset is the output length before the write, so the item starts right after the
            // previous one.
            var contentHeader = new ArchiveContentHeader((uint)_outputStream.Length, (uint)length);
            _outputStream.Write(bytes, start, length);
            return AddHeader(contentHeader);
        }

        public int AddStream([NotNull] Stream stream)
        {
            var contentHeader = new ArchiveContentHeader((uint)_outputStream.Length, (uint)stream.Length);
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
            // An item is recorded only if both streams sit at their end and the output length
            // equals offset plus length. Example: 24 bytes plus 10 added gives the entry (24, 10)
            // with a new length of 34.
            if (_contentHeadersStream.Position != _contentHeadersStream.Length)
                throw new InvalidOperationException("Content Headers stream out of sync");
            if (_outputStream.Position != _outputStream.Length ||
                _outputStream.Length != contentHeader.ContentOffset + contentHeader.ContentLength)
                throw new InvalidOperationException("Output stream out of sync");

            StreamHelper.WriteBytes(_contentHeadersStream, (ValueTypeHelper.StructToBuffer(contentHeader)));
            // The entry just written is the last one, so its index is the count minus one.
            return ContentsCount - 1;
        }

        public int ContentsCount
        {
            // The count is the header stream's length divided by the size of one entry.
            get { return (int)(_contentHeadersStream.Length / ArchiveContentHeader.Size); }
        }

        public void Dispose()
        {
            // The streams are closed inside FinaliseArchive, so they stay open if it throws before
            // that point.
            FinaliseArchive();
        }

        private void FinaliseArchive()
        {
            // Offsets are stored as uint, so output past uint.MaxValue bytes is rejected.
            if (_outputStream.Length > uint.MaxValue)
            {
                throw new InvalidOperationException("Archive is too large to be used.");
            }

            // The table starts at the current end of output, right after the last item.
            var header = ArchiveHeader.Create((uint)_outputStream.Length);
            var bytes = ValueTypeHelper.StructToBuffer(header);


            _outputStream.Seek(0, SeekOrigin.Begin);
            _outputStream.Write(bytes, 0, bytes.Length);
            // The collected content headers are copied into the output at the table offset.
            StreamHelper.Copy(_contentHeadersStream, 0, _contentHeadersStream.Length, _outputStream, header.ContentTableOffset);
            _outputStream.Close();
            _contentHeadersStream.Close();
        }

        /// <summary>
        /// Writing to or seeking this stream directly leaves it out of the state that AddHeader
        /// checks.
        /// </summary>
        public Stream OutputStream
        {
            get { return _outputStream; }
        }
    }
}
