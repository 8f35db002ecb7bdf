/*
 * Presents a file as an IList of fixed-size structs stored back to back, with element i at byte
 * offset i times SizeOfT. Every member goes through the Seek, Read and WriteToFile helpers on one
 * shared FileStream, so each operation first moves the stream position and then reads or writes.
 * Count comes from the file length, Insert and RemoveAt shift items one at a time, and Sort runs a
 * three-way quicksort that partitions through three temporary files.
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
	public class FileMappedList<T> : IList<T>, IDisposable where T : struct 
    {
		public FileMappedList() : this(FileHelper.GetTempFileName())
		{ }

        public FileMappedList([NotNull] string path)
        {
			_filePath = path;
            // OpenOrCreate keeps any existing contents, so an existing file's bytes become the
            // list's initial items.
            _stream = File.Open(_filePath, FileMode.OpenOrCreate);
        }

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
            // Offset 0 relative to End places the position after the last item, so the item is
            // appended.
            Seek(0, SeekOrigin.End);
            WriteToFile(item);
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
            if(index == -1)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Integer division drops trailing bytes that do not make a whole item; for example, 10
        /// bytes with SizeOfT 4 give a Count of 2.
        /// </summary>
        public int Count { get { return (int)(_stream.Length / SizeOfT); } }
        public bool IsReadOnly { get { return !_stream.CanWrite; } }

        public int IndexOf(T item)
        {
            // Seeks to the start once and then calls Read up to Count times with no further seeks
            // between reads, comparing each value with the struct's Equals and stopping at the
            // first match.
            Seek(0, SeekOrigin.Begin);
            for(int i = 0; i < Count; ++i)
            {
                if(item.Equals(Read()))
                {
                    return i;
                }
            }
            return -1;
        }

        public void Insert(int index, T item)
        {
            // Walks down from the end so no item is overwritten before it has been copied; with
            // Count 3 and index 1, this[3]=this[2] grows the file by one item, then
            // this[2]=this[1], and then the item is written at 1.
            for (int i = Count; i > index; --i)
            {
                this[i] = this[i - 1];
            }
            this[index] = item;
        }

        public void RemoveAt(int index)
        {
            // Copies each later item one slot down and then truncates the file by one item, which
            // drops the now duplicated last slot.
            for (int i = index + 1; i < Count; ++i )
            {
                this[i - 1] = this[i];
            }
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
                WriteToFile(value);
            }
        }

        #region Private methods

        private static readonly int SizeOfT = ValueTypeHelper.GetSize<T>();
        private readonly FileStream _stream;
		[NotNull] private string _filePath;

        private void WriteToFile(T item)
        {
            StreamHelper.WriteBytes(_stream, ValueTypeHelper.StructToBuffer<T>(item));
        }

        private void Seek(int tIndex, SeekOrigin seekOrigin)
        {
            // Multiplying as long keeps byte offsets correct for files larger than the int range.
            long chunkIndex = (long)tIndex * SizeOfT;
            _stream.Seek(chunkIndex, seekOrigin);
        }

        private T Read()
        {
            byte[] bytes = StreamHelper.ReadBytes(_stream, SizeOfT);
            return ValueTypeHelper.BufferToStruct<T>(bytes, 0);
        }

        #endregion

        #region Dispose functionality implementation

        ~FileMappedList()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (_stream != null)
            {
                _stream.Close();
            }
            // SuppressFinalize keeps the finalizer from running Dispose again after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Sorting class

        public void Sort(Comparison<T> comparer)
        {
            // The partition files use DeleteOnClose, so they are removed when the using block
            // ends; the same three files are reused at every recursion level.
            using (var bufferLower = File.Create(FileHelper.GetTempFileName(), 4096, FileOptions.DeleteOnClose))
            using (var bufferHigher = File.Create(FileHelper.GetTempFileName(), 4096, FileOptions.DeleteOnClose))
            using (var bufferEqual = File.Create(FileHelper.GetTempFileName(), 4096, FileOptions.DeleteOnClose))
            {
                // bufferLower receives items comparing below the pivot and comes first, so the
                // result is ascending by comparer.
                Sort(comparer, 0, (int)(_stream.Length / SizeOfT), _stream, bufferLower, bufferHigher, bufferEqual);
            }
        }

        private static void Sort(Comparison<T> comparer, int startIndex, int count, [NotNull] FileStream dataStream, [NotNull] FileStream bufferLower, [NotNull] FileStream bufferHigher, FileStream bufferEqual)
        {
            // A range of zero or one item is already sorted, and this check also ends the
            // recursion on empty partitions.
            if (count <= 1)
            {
                return;
            }

            bufferLower.SetLength(0);
            bufferHigher.SetLength(0);
            bufferEqual.SetLength(0);


            int j = startIndex;
            // The middle item is the pivot: with startIndex 0 and count 5, k is 2, so the first
            // loop reads items 0 and 1 and the second loop reads 3 and 4.
            int k = startIndex + count/2;
            int m = startIndex + count;

            // Get pivot value.
            dataStream.Seek((long)k*SizeOfT, SeekOrigin.Begin);
            T pivot = ValueTypeHelper.ReadStructFromStream<T>(dataStream);

            dataStream.Seek((long)j*SizeOfT, SeekOrigin.Begin);
            while (j < k)
            {
                var currentValue = ValueTypeHelper.ReadStructFromStream<T>(dataStream);

                int compareResult = comparer(currentValue, pivot);

                FileStream buffer = compareResult < 0 ? bufferLower : bufferHigher;

                if(compareResult == 0)
                {
                    buffer = bufferEqual;
                }

                StreamHelper.WriteBytes(buffer, ValueTypeHelper.StructToBuffer(currentValue));

                ++j;
            }


            // Skip Pivot element. Write pivot later.
            j = k + 1;
            dataStream.Seek((long)j*SizeOfT, SeekOrigin.Begin);
            while (j < m)
            {
                var currentValue = ValueTypeHelper.ReadStructFromStream<T>(dataStream);

                int compareResult = comparer(currentValue, pivot);

                FileStream buffer = compareResult < 0 ? bufferLower : bufferHigher;

                if (compareResult == 0)
                {
                    buffer = bufferEqual;
                }

                StreamHelper.WriteBytes(buffer, ValueTypeHelper.StructToBuffer(currentValue));

                ++j;
            }

            // Copy data
            dataStream.Seek((long)startIndex*SizeOfT, SeekOrigin.Begin);

            // Writes the range back from startIndex as lower items, then the pivot, then equal
            // items, then higher items, so the pivot and its equals sit in their final places.
            StreamHelper.Copy(bufferLower, dataStream);
            StreamHelper.WriteBytes(dataStream, ValueTypeHelper.StructToBuffer(pivot));
            StreamHelper.Copy(bufferEqual, dataStream);
            StreamHelper.Copy(bufferHigher, dataStream);

            // The counts are saved before recursing because the first recursive call clears the
            // shared buffers; the higher range starts after the lower, pivot and equal items, so
            // lower 2 and equal 1 put it at startIndex+4.
            int lowerCount = (int)(bufferLower.Length/SizeOfT);
            int equalCount = (int)(bufferEqual.Length/SizeOfT);
            int higherCount = (int)(bufferHigher.Length/SizeOfT);

            Sort(comparer, startIndex, lowerCount, dataStream, bufferLower, bufferHigher, bufferEqual);
            Sort(comparer, startIndex + lowerCount + 1 + equalCount, higherCount, dataStream, bufferLower, bufferHigher, bufferEqual);
        }

        #endregion
    }
}
