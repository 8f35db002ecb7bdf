/*
 * Keeps the file-backed list's layout in a MemoryStream: length-prefixed records written by the
 * reader, plus _fileMappings giving each list index its record's offset. Writes always append and
 * removals only unlink offsets. The stream therefore grows with every Add, Insert or replace until
 * Dispose compacts it and then closes it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Garvelin.Common.Helpers;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.Vector.Domain;

// ReSharper disable once CheckNamespace

namespace Garvelin.Vector.Compilation
{
    internal class MemoryMappedVectorList<T> : IList<T>, System.IDisposable where T : IVectorDefinition
    {
        private readonly VectorEntityReader<T> _ioProvider;
        private bool _disposed;
        [NotNull] private MemoryStream _streamBehind;
        private readonly List<long> _fileMappings = new List<long>();

        public MemoryMappedVectorList(VectorEntityReader<T> ioProvider) : this(ioProvider, new MemoryStream()) { }
        public MemoryMappedVectorList(VectorEntityReader<T> ioProvider, MemoryStream memoryStream)
        {
            _streamBehind = memoryStream;
            _ioProvider = ioProvider;
            // Records are indexed from the stream's current position to its end, so a filled
            // stream must be rewound first for all of its records to be listed.
            while (_streamBehind.Position < _streamBehind.Length)
            {
                _fileMappings.Add(_streamBehind.Position);
                _ioProvider.SkipEntity(_streamBehind);
            }
        }

        #region IList<T> Members

        public void Add(T shape)
        {
            // The length before the write is the start of the new record.
            _fileMappings.Add(_streamBehind.Length);
            _streamBehind.Seek(0, SeekOrigin.End);
            _ioProvider.WriteEntity(_streamBehind, shape);
        }

        public void Clear()
        {
            _fileMappings.Clear();
            // SetLength(0) also drops the dead bytes left by replaces and removals.
            _streamBehind.SetLength(0);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (var i = 0; i < _fileMappings.Count; i++)
                array[i + arrayIndex] = this[i];
        }

        /// <summary>
        /// Unlinks the first equal item only; its bytes stay in the stream.
        /// </summary>
        public bool Remove(T item)
        {
            var index = IndexOf(item);
            if (index >= 0) _fileMappings.RemoveAt(index);
            return index >= 0;
        }

        public int Count
        {
            get { return _fileMappings.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new ListEnumerator<T>(this);
        }

        ~MemoryMappedVectorList()
        {
            // Finalization skips the compaction and leaves the stream open.
            DisposeObject(false);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            DisposeObject(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        private void DisposeObject(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                DefragFile();
                _streamBehind.Close();
            }
            _disposed = true;
        }

        /// <summary>
        /// Copies the live records into a new stream in list order, then swaps it in. The new
        /// stream wraps the internal buffer returned by MemoryStream.GetBuffer instead of a copy.
        /// </summary>
        private void DefragFile()
        {
            using (var newFile = new MemoryStream())
            {
                for (var i = 0; i < _fileMappings.Count; i++)
                {
                    _streamBehind.Seek(_fileMappings[i], SeekOrigin.Begin);
                    var shape = _ioProvider.ReadEntity(_streamBehind);
                    _ioProvider.WriteEntity(newFile, shape);
                }
                _streamBehind.Close();
                _streamBehind = new MemoryStream(newFile.GetBuffer());
            }
        }

        /// <summary>
        /// Deserializes each record and compares it with Equals, returning -1 when none matches,
        /// including on an empty list.
        /// </summary>
        public int IndexOf(T item)
        {
            for (var i = 0; i < _fileMappings.Count; i++)
            {
                _streamBehind.Seek(_fileMappings[i], SeekOrigin.Begin);
                if (_ioProvider.ReadEntity(_streamBehind).Equals(item)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Appends the bytes but inserts the offset at index, so list order and stream order
        /// diverge.
        /// </summary>
        public void Insert(int index, T item)
        {
            var mappedData = _streamBehind.Length;
            _streamBehind.Seek(0, SeekOrigin.End);
            _ioProvider.WriteEntity(_streamBehind, item);
            _fileMappings.Insert(index, mappedData);
        }

        public void RemoveAt(int index)
        {
            _fileMappings.RemoveAt(index);
        }

        public T this[int index]
        {
            get
            {
                _streamBehind.Seek(_fileMappings[index], SeekOrigin.Begin);
                return _ioProvider.ReadEntity(_streamBehind);
            }
            set
            {
                // The previous record becomes unreachable but stays in the stream.
                var mappedData = _streamBehind.Length;
                _streamBehind.Seek(0, SeekOrigin.End);
                _ioProvider.WriteEntity(_streamBehind, value);
                _fileMappings[index] = mappedData;
            }
        }

    }
}
