/*
 * Wraps another stream and hands every Stream member straight to it: capability flags, length,
 * position, seek, flush, read and write all act on the wrapped stream, and CloseStream closes it.
 */
using System.IO;

namespace Garvelin.IO
{
    public sealed class BufferedStream : Stream
    {
        /// <summary>
        /// The wrapped stream; every member below reads or changes it directly, so its position is
        /// shared with any other code that holds the same stream.
        /// </summary>
        private readonly Stream _stream;

        public BufferedStream(Stream stream) : this(stream, 8192) 
        { }

        public BufferedStream(Stream stream, int bufferSize)
        {
            _stream = stream;
        }

        public void CloseStream()
        {
            _stream.Close();
        }

        #region Stream overloads

        public override bool CanRead
        {
            get { return _stream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return _stream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return _stream.CanWrite; }
        }

        public override long Length
        {
            get { return _stream.Length; }
        }

        public override long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }

        public override void SetLength(long value)
        {
            _stream.SetLength(value);
        }

        public override void Flush()
        {
            _stream.Flush();
        }

        /// <summary>
        /// Returns 0 without touching the wrapped stream when count is zero or negative or the
        /// stream cannot read; otherwise returns whatever the wrapped Read returns.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int numRead = 0;
            if (count > 0 && _stream.CanRead)
            {
                numRead = _stream.Read(buffer, offset, count);
            }
            return numRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        #endregion
    }
}
