/*
 * Lets an HttpClient upload report its progress. The framework calls SerializeToStreamAsync to
 * write the body and TryComputeLength to set Content-Length.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garvelin.Common
{
    /// <summary>
    /// A request body of bytes, sent in 8 KiB blocks with progress (userState, sent, total)
    /// reported after each block.
    /// </summary>
    public class ProgressableByteContent : HttpContent
    {
        private const int BLOCK_SIZE = 8192;
        private readonly byte[] _data;
        private readonly object _userState;
        private readonly Action<object, int, int> _progress;

        public ProgressableByteContent(byte[] data, object userState, Action<object, int, int> progress)
        {
            // Null data becomes an empty body of length 0, and no progress call is made.
            _data = data ?? new byte[0];
            _userState = userState;
            _progress = progress;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            for (int written = 0; written < _data.Length;)
            {
                // The last block takes whatever is left: for 20000 bytes the writes are 8192, 8192
                // and 3616, reporting 8192, 16384 and 20000.
                int count = Math.Min(BLOCK_SIZE, _data.Length - written);
                await stream.WriteAsync(_data, written, count).ConfigureAwait(false);
                written += count;
                // Progress is reported after each completed write, so in the final call sent
                // equals total.
                _progress?.Invoke(_userState, written, _data.Length);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            length = _data.Length;
            return true;
        }
    }
}
