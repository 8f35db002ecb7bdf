/*
 * Wraps a byte array with an offset and a length, so slices can be passed around without copying.
 * The indexer, comparison, copying, stream writing, clearing and custom operations all add the
 * view's start to reach the shared array, so a write through any view is seen in the array and in
 * every other view over it. Indexes are checked only against the wrapped array, not against
 * Length. ListEnumerator walks an IList by position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Garvelin.Components.Common;

namespace Garvelin.Common.Helpers
{
    public class ArrayView
    {
        public delegate T CopyDelegate<T>(byte[] bytes, int offset, int count);

        [NotNull] private readonly byte[] _wrappedArray;

        private readonly int _viewStart;
        public readonly int Length;

        public ArrayView([NotNull] byte[] array, int viewStart, int length)
        {
            _wrappedArray = array;
            _viewStart = viewStart;
            Length = length;
        }

        public ArrayView([NotNull] ArrayView view, int start, int length)
        {
            // A nested view keeps the same backing array, and its start is relative to the parent:
            // a parent starting at 10 and a start of 5 give an absolute start of 15.
            _wrappedArray = view._wrappedArray; //not a copy of reference
            _viewStart = start + view._viewStart;
            Length = length;
        }

        public ArrayView(byte[] array) : this(array, 0, array.Length)
        {
        }

        public ArrayView([NotNull] ArrayView array, int start)
            : this(array, start, array.Length - start)
        {
        }

        public byte this[int index]
        {
            get
            {
                // Index counts from the view's start: in a view starting at 10, index 3 is element
                // 13 of the wrapped array.
                index += _viewStart;
                return _wrappedArray[index];
            }
            set
            {
                index += _viewStart;
                _wrappedArray[index] = value;
            }
        }

        public string GetString([NotNull] Encoding encoding)
        {
            return encoding.GetString(_wrappedArray, _viewStart, Length);
        }

        public bool Equals(byte[] bytes)
        {
            return Equals(new ArrayView(bytes));
        }

        public bool Equals(ArrayView bytes)
        {
            if (bytes == null || Length != bytes.Length)
                return false;
            // Equal only when the lengths match and every byte matches; two empty views are equal.
            int i = 0;
            while (i < Length && bytes[i] == this[i]) i++;
            return i == Length;
        }

        public byte[] GetArray()
        {
            // A view covering the whole array returns that same array rather than a copy, so
            // changes to the result also change the view.
            if (_viewStart == 0 && Length == _wrappedArray.Length)
                return _wrappedArray;
            byte[] copy = new byte[Length];
            Array.Copy(_wrappedArray, _viewStart, copy, 0, Length);
            return copy;
        }

        /// <summary>
        /// Copies from the view's start; count is not limited to Length.
        /// </summary>
        public void CopyToArray(byte[] destination, int destinationIndex, int count)
        {
            Array.Copy(_wrappedArray, _viewStart, destination, destinationIndex, count);
        }

        public static implicit operator ArrayView([NotNull] byte[] x)
        {
            return new ArrayView(x, 0, x.Length);
        }

        public static explicit operator byte[]([NotNull] ArrayView x)
        {
            return x.GetArray();
        }

        public ArrayView SubSet(int start, int length)
        {
            return new ArrayView(this, start, length);
        }

        public ArrayView SubSet(int start)
        {
            return new ArrayView(this, start, Length - start);
        }

        public void WriteToStream(Stream stream, int start, int length)
        {
            new ArrayView(this, start, length).WriteToStream(stream);
        }

        private void WriteToStream(Stream stream)
        {
            stream.Write(_wrappedArray, _viewStart, Length);
        }

        public void Clear()
        {
            Array.Clear(_wrappedArray, _viewStart, Length);
        }

        /// <summary>
        /// The delegate gets the whole wrapped array together with this view's offset and length,
        /// not a copy.
        /// </summary>
        public T PerformByteOperation<T>([NotNull] CopyDelegate<T> operation)
        {
            return operation(_wrappedArray, _viewStart, Length);
        }
    }

    public class ListEnumerator<T> : IEnumerator<T>
    {
        [NotNull] private readonly System.Collections.Generic.IList<T> _list;

        public ListEnumerator([NotNull] System.Collections.Generic.IList<T> list)
        {
            _list = list;
        }

        #region IEnumerator<T> Members

        public T Current
        {
            get { return _list[_currentIndex]; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            // The position starts at -1, so for a list of 3 MoveNext returns true at positions 0,
            // 1 and 2, and false from 3 on.
            return ++_currentIndex < _list.Count;
        }

        public void Reset()
        {
            _currentIndex = -1;
        }

        #endregion

        #region Private Members

        private int _currentIndex = -1;

        #endregion
    }
}
