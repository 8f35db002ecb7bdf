/*
 * Builds a byte buffer of length-prefixed records: Add appends each array's length as four
 * BitConverter bytes in machine byte order, then its contents, and ToArray returns a copy of
 * everything so far, which ByteDecoder can split again.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace Garvelin.IO
{
    public class ByteEncoder
    {
        [NotNull]
        private readonly List<byte> _bytes;

        public ByteEncoder(int capacity)
        {
            _bytes = new List<byte>(capacity);
        }

        public void Add([NotNull] byte[] bytes)
        {
            var lengthPrefix = BitConverter.GetBytes(bytes.Length);
            for (var i = 0; i < 4; ++i)
            {
                _bytes.Add(lengthPrefix[i]);
            }
            for (var i = 0; i < bytes.Length; ++i)
            {
                _bytes.Add(bytes[i]);
            }
        }

        [NotNull]
        public byte[] ToArray
        {
            get { return _bytes.ToArray(); }
        }
    }
}
