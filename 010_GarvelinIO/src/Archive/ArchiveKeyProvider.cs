using System.Collections.Generic;
using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
    /// <summary>
    /// A key provider that holds each key with its chunk index. The key bytes are the key count,
    /// then each key (as the subclass writes it) followed by its index, in the order added.
    /// </summary>
    public abstract class ArchiveKeyProvider<T> : IArchiveKeyProvider<T>
    {
        [NotNull]
        private readonly Dictionary<T, int> _indexes = new Dictionary<T, int>();
        [NotNull]
        private readonly List<T> _keys = new List<T>();

        protected abstract void WriteKey([NotNull] Stream stream, T key);

        protected abstract T ReadKey([NotNull] Stream stream);

        public void AddIndexForKey(T key, int value)
        {
            _indexes.Add(key, value);
            _keys.Add(key);
        }

        public byte[] GetKeyBytes()
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteInt(_keys.Count);
                foreach (var key in _keys)
                {
                    WriteKey(stream, key);
                    stream.WriteInt(_indexes[key]);
                }
                return stream.ToArray();
            }
        }

        public void LoadKeys(byte[] keyBytes)
        {
            _indexes.Clear();
            _keys.Clear();
            using (var stream = new MemoryStream(keyBytes, false))
            {
                for (int i = 0, count = stream.ReadInt(); i < count; i++)
                {
                    var key = ReadKey(stream);
                    AddIndexForKey(key, stream.ReadInt());
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key that is not in the archive.
        /// </summary>
        public int GetIndexForKey(T key)
        {
            return _indexes[key];
        }

        public int KeyCount
        {
            get { return _keys.Count; }
        }

        public bool ContainsKey(T key)
        {
            return _indexes.ContainsKey(key);
        }

        public T[] UnorderedKeys
        {
            get { return _keys.ToArray(); }
        }
    }
}
