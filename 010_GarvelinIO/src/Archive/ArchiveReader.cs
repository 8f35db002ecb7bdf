/*
 * Opens an archive stream, reads the header at offset 0, and loads the whole chunk table once in
 * the constructor. Each chunk is then reached by index through a ContentStream over the same
 * stream, so closing the reader closes what those streams read from. IndexedArchiveReader derives
 * from this class and KeyedArchiveReader wraps it.
 */
using System;
using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
    /// <summary>
    /// Reads what IndexedArchiveBuilder writes: the header, then the table of chunk entries at
    /// ContentTableOffset, which runs to the end of the stream. Chunks are read through
    /// ContentStreams that share the one underlying stream.
    /// </summary>
    public class ArchiveReader : IDisposable
    {
        [NotNull]
        private readonly Stream _stream;
        private readonly ArchiveHeader _header;
        [NotNull]
        private readonly ArchiveContentHeader[] _contentHeaders;

        public ArchiveReader([NotNull] Stream stream)
        {
            _stream = stream;
            _header = StreamHelper.ReadBytes(_stream, 0, ArchiveHeader.Size).BufferToStruct<ArchiveHeader>();
            // An offset that falls inside the header itself or past the end is rejected. An offset
            // equal to the length is allowed and gives an empty table with no chunks.
            if (_header.ContentTableOffset < ArchiveHeader.Size || _header.ContentTableOffset > _stream.Length)
                throw new InvalidDataException("Not an archive: the content table lies outside the stream.");

            // The table is everything after the offset. A 100-byte stream with offset 84 and
            // 8-byte entries holds two entries.
            var tableLength = (int) (_stream.Length - _header.ContentTableOffset);
            _contentHeaders = ValueTypeHelper.BufferToStructArray<ArchiveContentHeader>(
                StreamHelper.ReadBytes(_stream, _header.ContentTableOffset, tableLength), 0);
        }

        /// <summary>
        /// With buffer set, reads go through Garvelin.IO.BufferedStream, whose CloseStream closes
        /// the file.
        /// </summary>
        [NotNull]
        public static ArchiveReader OpenRead(string path, bool buffer)
        {
            return new ArchiveReader(OpenStream(path, buffer));
        }

        protected static Stream OpenStream(string path, bool buffer)
        {
            // FileShare.Read lets other readers open the file meanwhile, but not writers.
            Stream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            return buffer ? new BufferedStream(stream) : stream;
        }

        public ArchiveHeader Header
        {
            get { return _header; }
        }

        [NotNull]
        public ArchiveContentHeader[] GetContentHeaders()
        {
            // A copy, so callers cannot change the entries this reader uses.
            return (ArchiveContentHeader[]) _contentHeaders.Clone();
        }

        public int ContentsCount
        {
            get { return _contentHeaders.Length; }
        }

        [NotNull]
        public ContentStream GetContentStream(int index)
        {
            // An index outside 0..ContentsCount-1 throws from the array access.
            var contentHeader = _contentHeaders[index];
            return new ContentStream(_stream, contentHeader.ContentOffset, contentHeader.ContentLength);
        }

        public void CloseStream()
        {
            var bufferedStream = _stream as BufferedStream;
            if (bufferedStream != null)
                bufferedStream.CloseStream();
            _stream.Close();
        }

        public void Dispose()
        {
            CloseStream();
        }
    }
}
