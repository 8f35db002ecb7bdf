/*
 * Splits a buffer of length-prefixed records, as laid out by ByteEncoder, back into separate byte
 * arrays; each record is a four-byte Int32 length followed by that many bytes.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace Garvelin.IO
{
    public class ByteDecoder
    {
        [NotNull]
        private readonly byte[] _bytes;

        public ByteDecoder([NotNull] byte[] bytes)
        {
            _bytes = bytes;
        }

        public IList<byte[]> GetContentData()
        {
            var data = new List<byte[]>();

            var bytes = new List<byte>(32 * 1024);

            // The buffer must hold at least four bytes, or BitConverter.ToInt32 throws.
            int arrayLength = BitConverter.ToInt32(_bytes, 0);

            int i = 4;
            int j = 0;
            // Runs to i == Length so the last record still gets added; little-endian trace of
            // [2,0,0,0,A,B,1,0,0,0,C]: A and B are collected, at i=6 [A,B] is added and the next
            // length is read, i jumps to 10, C is collected, and at i=11 [C] is added.
            for (; i <= _bytes.Length; ++i)
            {
                if (j == arrayLength)
                {
                    data.Add(bytes.ToArray());

                    if (i < _bytes.Length)
                    {
                        j = 0;
                        bytes.Clear();
                        arrayLength = BitConverter.ToInt32(_bytes, i);
                        i += 3;
                    }
                    continue;
                }

                if (i < _bytes.Length)
                {
                    bytes.Add(_bytes[i]);
                    ++j;
                }
            }
            return data;
        }
    }
}
