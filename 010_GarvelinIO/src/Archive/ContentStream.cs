using System;
using System.IO;
using System.Text;
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
    /// <summary>
    /// A stream over one chunk of an archive: bytes start..start+length of the archive stream.
    /// Several of these share the archive stream, so each call seeks it under a lock on that
    /// stream before reading or writing. Writes stay inside the chunk.
    /// </summary>
    public class ContentStream : Stream
    {
        [NotNull]
        private readonly Stream _stream;
        private readonly uint _start;
        private readonly uint _length;
        private long _position;

        public ContentStream([NotNull] Stream stream, uint start, uint length)
        {
            _stream = stream;
            _start = start;
            _length = length;
        }

        [NotNull]
        public byte[] GetBytes()
        {
            lock (_stream)
            {
                return StreamHelper.ReadBytes(_stream, _start, (int) _length);
            }
        }

        /// <summary>
        /// The chunk as UTF-8 text, as IndexedArchiveBuilder.AddString writes it.
        /// </summary>
        [NotNull]
        public string GetString()
        {
            return Encoding.UTF8.GetString(GetBytes());
        }

        public T GetStructure<T>() where T : struct
        {
            return GetBytes().BufferToStruct<T>();
        }

        /// <summary>
        /// Reads count records from record index startIndex (not a byte offset).
        /// </summary>
        [NotNull]
        public T[] GetStructureArray<T>(uint startIndex, int count) where T : struct
        {
            var structSize = ValueTypeHelper.GetSize<T>();
            byte[] bytes;
            lock (_stream)
            {
                bytes = StreamHelper.ReadBytes(_stream, _start + startIndex * (uint) structSize, count * structSize);
            }
            return ValueTypeHelper.BufferToStructArray<T>(bytes, 0, count, structSize);
        }

        /// <summary>
        /// Closes the archive stream under this chunk, and so every chunk of the archive.
        /// </summary>
        public void CloseStream()
        {
            var bufferedStream = _stream as BufferedStream;
            if (bufferedStream != null)
                bufferedStream.CloseStream();
            _stream.Close();
        }

        public override bool CanRead
        {
            get { return _stream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return _stream.CanWrite; }
        }

        public override void Flush()
        {
            _stream.Flush();
        }

        public override long Length
        {
            get { return _length; }
        }

        public override long Position
        {
            get { return _position; }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            count = (int) Math.Max(0, Math.Min(count, _length - _position));
            if (count == 0)
                return 0;
            int read;
            lock (_stream)
            {
                _stream.Seek(_start + _position, SeekOrigin.Begin);
                read = _stream.Read(buffer, offset, count);
            }
            _position += read;
            return read;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            var position = origin == SeekOrigin.Begin ? offset
                : origin == SeekOrigin.Current ? _position + offset
                : _length + offset;
            if (position < 0)
                throw new IOException("Cannot seek before the start of the content.");
            return _position = position;
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("The length of archive content is fixed.");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_position + count > _length)
                throw new IOException("Cannot write past the end of the content.");
            lock (_stream)
            {
                _stream.Seek(_start + _position, SeekOrigin.Begin);
                _stream.Write(buffer, offset, count);
            }
            _position += count;
        }
    }
}
