/*
 * Exposes a caller-supplied MemoryStream as an IList of fixed-size structs laid end to end, with
 * item i at byte i times SizeOfT. Each member moves the one shared stream position through Seek
 * and then reads or writes through Read or WriteToStream, so calls on one instance depend on each
 * other's position. Insert and RemoveAt shift items one slot at a time, and Sort is an in-memory
 * three-way quicksort that partitions into three scratch streams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Garvelin.Common.Helpers;
using Garvelin.Components.Common;

namespace Garvelin.IO
{
    // See http://www.codeproject.com/Articles/855677/Using-GC-friendly-memory-to-store-managed-objects
    public class MemoryMappedList<T> : IList<T>, IDisposable where T : struct
    {
        /// <summary>
        /// The list takes ownership of this stream: its bytes become the initial items, and Dispose
        /// or the finalizer disposes it.
        /// </summary>
        public MemoryMappedList(MemoryStream memoryStream)
        {
            _stream = memoryStream;
        }

        #region IList<T> members

        public IEnumerator<T> GetEnumerator()
        {
            return new ListEnumerator<T>(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            // Offset 0 from End puts the position after the last item, so Add appends.
            Seek(0, SeekOrigin.End);
            WriteToStream(item);
        }

        public void Clear()
        {
            _stream.SetLength(0);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) != -1;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            var bytes = StreamHelper.ReadAllBytes(_stream);
            var items = ValueTypeHelper.BufferToStructArray<T>(bytes, 0);
            Array.Copy(items, 0, array, arrayIndex, items.Length);
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index == -1)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Partial trailing bytes are not counted; for example, 9 bytes with SizeOfT 4 give 2.
        /// </summary>
        public int Count { get { return (int)(_stream.Length / SizeOfT); } }
        public bool IsReadOnly { get { return !_stream.CanWrite; } }

        /// <summary>
        /// Seeks to the start once and then calls Read up to Count times with no further seeks,
        /// comparing each value with the struct's Equals and stopping at the first match.
        /// </summary>
        public int IndexOf(T item)
        {
            Seek(0, SeekOrigin.Begin);
            for (int i = 0; i < Count; ++i)
            {
                if (item.Equals(Read()))
                {
                    return i;
                }
            }
            return -1;
        }

        public void Insert(int index, T item)
        {
            // Copying from the top down keeps every value until it has been moved, and writing at
            // index Count grows the stream by one item. With Count 2 and index 0: this[2]=this[1],
            // then this[1]=this[0], and then the item is written at 0.
            for (int i = Count; i > index; --i)
            {
                this[i] = this[i - 1];
            }
            this[index] = item;
        }

        public void RemoveAt(int index)
        {
            for (int i = index + 1; i < Count; ++i)
            {
                this[i - 1] = this[i];
            }
            // After the shift, the last slot repeats its neighbour, so the stream is shortened by
            // SizeOfT to drop it.
            _stream.SetLength(_stream.Length - SizeOfT);
        }

        public T this[int index]
        {
            get
            {
                Seek(index, SeekOrigin.Begin);
                return Read();
            }
            set
            {
                Seek(index, SeekOrigin.Begin);
                WriteToStream(value);
            }
        }

        #endregion

        #region Private methods

        private static readonly int SizeOfT = ValueTypeHelper.GetSize<T>();
        private readonly MemoryStream _stream;

        private void WriteToStream(T item)
        {
            StreamHelper.WriteBytes(_stream, ValueTypeHelper.StructToBuffer(item));
        }

        private void Seek(int tIndex, SeekOrigin seekOrigin)
        {
            // Long arithmetic avoids int overflow when index times SizeOfT passes int.MaxValue.
            long chunkIndex = (long)tIndex * SizeOfT;
            _stream.Seek(chunkIndex, seekOrigin);
        }

        private T Read()
        {
            byte[] bytes = StreamHelper.ReadBytes(_stream, SizeOfT);
            return ValueTypeHelper.BufferToStruct<T>(bytes, 0);
        }

        #endregion

        #region IDisposable methods

        ~MemoryMappedList()
        {
            Dispose();
        }

        public void Dispose()
        {
            _stream.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Sorting class

        /// <summary>
        /// The three scratch streams are shared by all recursion levels and are freed together when
        /// the using block ends.
        /// </summary>
        public void Sort(Comparison<T> comparer)
        {
            using (var bufferLower = new MemoryStream())
            using (var bufferHigher = new MemoryStream())
            using (var bufferEqual = new MemoryStream())
            {
                // bufferLower takes items comparing below the pivot and is written first, so the
                // order is ascending.
                Sort(comparer, 0, (int)(_stream.Length / SizeOfT), _stream, bufferLower, bufferHigher, bufferEqual);
            }
        }

        private static void Sort(Comparison<T> comparer, int startIndex, int count, [NotNull] MemoryStream dataStream, [NotNull] MemoryStream bufferLower, [NotNull] MemoryStream bufferHigher, MemoryStream bufferEqual)
        {
            // A range of zero or one item needs no work, which also ends the recursion.
            if (count <= 1)
            {
                return;
            }

            // The buffers are cleared at every level, since the calling level has already written
            // its partition back into dataStream.
            bufferLower.SetLength(0);
            bufferHigher.SetLength(0);
            bufferEqual.SetLength(0);


            int j = startIndex;
            // The middle item is the pivot: for startIndex 3 and count 4, k is 5, so the first
            // loop reads items 3 and 4 and the second reads item 6.
            int k = startIndex + count / 2;
            int m = startIndex + count;

            // Get pivot value.
            dataStream.Seek((long)k * SizeOfT, SeekOrigin.Begin);
            T pivot = ValueTypeHelper.ReadStructFromStream<T>(dataStream);

            dataStream.Seek((long)j * SizeOfT, SeekOrigin.Begin);
            while (j < k)
            {
                var currentValue = ValueTypeHelper.ReadStructFromStream<T>(dataStream);

                int compareResult = comparer(currentValue, pivot);

                MemoryStream buffer = compareResult < 0 ? bufferLower : bufferHigher;

                if (compareResult == 0)
                {
                    buffer = bufferEqual;
                }

                StreamHelper.WriteBytes(buffer, ValueTypeHelper.StructToBuffer(currentValue));

                ++j;
            }


            // Skip Pivot element. Write pivot later.
            j = k + 1;
            dataStream.Seek((long)j * SizeOfT, SeekOrigin.Begin);
            while (j < m)
            {
                var currentValue = ValueTypeHelper.ReadStructFromStream<T>(dataStream);

                int compareResult = comparer(currentValue, pivot);

                MemoryStream buffer = compareResult < 0 ? bufferLower : bufferHigher;

                if (compareResult == 0)
                {
                    buffer = bufferEqual;
                }

                StreamHelper.WriteBytes(buffer, ValueTypeHelper.StructToBuffer(currentValue));

                ++j;
            }

            // Copy data
            dataStream.Seek((long)startIndex * SizeOfT, SeekOrigin.Begin);

            // Rewrites the range from startIndex in the order lower, pivot, equal, higher, so the
            // pivot and equal items sit at their final positions.
            StreamHelper.Copy(bufferLower, dataStream);
            StreamHelper.WriteBytes(dataStream, ValueTypeHelper.StructToBuffer(pivot));
            StreamHelper.Copy(bufferEqual, dataStream);
            StreamHelper.Copy(bufferHigher, dataStream);

            // The counts are saved before recursing because the first recursive call empties the
            // buffers; the higher range begins after the lower, pivot and equal items.
            int lowerCount = (int)(bufferLower.Length / SizeOfT);
            int equalCount = (int)(bufferEqual.Length / SizeOfT);
            int higherCount = (int)(bufferHigher.Length / SizeOfT);

            Sort(comparer, startIndex, lowerCount, dataStream, bufferLower, bufferHigher, bufferEqual);
            Sort(comparer, startIndex + lowerCount + 1 + equalCount, higherCount, dataStream, bufferLower, bufferHigher, bufferEqual);
        }

        #endregion
    }
}
