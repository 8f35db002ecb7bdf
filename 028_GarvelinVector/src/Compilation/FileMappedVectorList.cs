/*
 * Backs an IList<T> with a file of length-prefixed records, so the items live on disk.
 * _fileMappings holds the byte offset of each item's record in list order. Adding, inserting or
 * replacing appends a new record and points an index at it. Removing only drops the offset, so
 * replaced and removed records stay as dead bytes until Dispose rewrites the file with the live
 * records alone. Every read seeks first, so the stream position left between calls does not
 * matter.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Garvelin.Common.Helpers;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.Vector.Domain;

// ReSharper disable once CheckNamespace

namespace Garvelin.Vector.Compilation
{
    internal class FileMappedVectorList<T> : IList<T>, System.IDisposable where T : IVectorDefinition
    {
        private readonly VectorEntityReader<T> _ioProvider;
        private bool _disposed;
        [NotNull]private FileStream _streamBehind;
        private string _path;
        /// <summary>
        /// File order can differ from list order after Insert or a replace.
        /// </summary>
        private readonly List<long> _fileMappings = new List<long>();

        public FileMappedVectorList(VectorEntityReader<T> ioProvider) : this(ioProvider, FileHelper.GetTempFileName()) { }

        public FileMappedVectorList(VectorEntityReader<T> ioProvider, string path)
        {
            _path = path;
            _streamBehind = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            _ioProvider = ioProvider;
            // Rebuilds the offsets of an existing file by skipping from record to record, trusting
            // each length prefix.
            while (_streamBehind.Position < _streamBehind.Length)
            {
                _fileMappings.Add(_streamBehind.Position);
                _ioProvider.SkipEntity(_streamBehind);
            }
        }

        #region IList<T> Members

        public void Add(T shape)
        {
            // The length taken before the write is where the new record begins.
            _fileMappings.Add(_streamBehind.Length);
            _streamBehind.Seek(0, SeekOrigin.End);
            _ioProvider.WriteEntity(_streamBehind, shape);
        }

        public void Clear()
        {
           _fileMappings.Clear();
            // Truncating also discards the dead records that Remove leaves behind.
            _streamBehind.SetLength(0);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Items are read from disk in list order, and the array needs Count free slots from
        /// arrayIndex on.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            for (var i = 0; i < _fileMappings.Count; i++)
                array[i+arrayIndex] = this[i];
        }

        /// <summary>
        /// Only the first match is unlinked; its bytes remain until the file is rewritten.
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

        ~FileMappedVectorList()
        {
            // The finalizer passes false, so it neither rewrites nor closes the file.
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
        /// Copies the live records into a temporary file in list order, then swaps it in for the
        /// original and reopens it. Example: add A and B, then replace A with C; the file holds A,
        /// B, C and the offsets point at C then B, so the new file holds only C then B.
        /// </summary>
        private void DefragFile()
        {
            var tempFile = FileHelper.GetTempFileName();
            using(var newFile = File.Open(tempFile, FileMode.Create))
            {
                for (var i = 0; i<_fileMappings.Count; i++)
                {
                    _streamBehind.Seek(_fileMappings[i], SeekOrigin.Begin);
                    var shape = _ioProvider.ReadEntity(_streamBehind);
                    _ioProvider.WriteEntity(newFile, shape);
                }
            }
            // Assume we have closed the file by now

            // Delete the old file, and replace it with the new one
            _streamBehind.Close();
            // Sleeps a second before each delete and repeats until the path is gone, so File.Move
            // finds the name free.
            while (File.Exists(_path))
            {
                Thread.Sleep(1000);
                File.Delete(_path);
            }
            File.Move(tempFile, _path);
            _streamBehind = File.Open(_path, FileMode.Open);
        }

        /// <summary>
        /// Reads and deserializes records in order until one equals the item, so each call can cost
        /// a full pass over the file; returns -1 if none match.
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
        /// The record goes at the end of the file while its offset goes at the requested position,
        /// so existing bytes never move.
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
                // A replace appends a fresh record rather than overwriting, since the new record's
                // length may differ from the old one.
                var mappedData = _streamBehind.Length;
                _streamBehind.Seek(0, SeekOrigin.End);
                _ioProvider.WriteEntity(_streamBehind, value);
                _fileMappings[index] = mappedData;
            }
        }
        
    }
}
