/*
 * Finds chunks by key. The constructor loads the key map from the final chunk, and each lookup
 * asks the key provider for a chunk index before getting that chunk from the ArchiveReader. The
 * provider passed in has to read keys in the same layout the builder's provider wrote them.
 */
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
    /// <summary>
    /// Reads what KeyedArchiveBuilder writes: the last chunk holds the key bytes, loaded into the
    /// key provider; the chunks before it are the content.
    /// </summary>
    public class KeyedArchiveReader<T> : IKeyedArchiveReader<T>
    {
        [NotNull]
        private readonly ArchiveReader _reader;
        [NotNull]
        private readonly IArchiveKeyProvider<T> _keyProvider;

        public KeyedArchiveReader([NotNull] ArchiveReader reader, [NotNull] IArchiveKeyProvider<T> keyProvider)
        {
            _reader = reader;
            _keyProvider = keyProvider;
            // An archive with no chunks makes this index -1, which throws.
            _keyProvider.LoadKeys(_reader.GetContentStream(_reader.ContentsCount - 1).GetBytes());
        }

        /// <summary>
        /// Lets an archive stored as one chunk of another archive be read in place, since
        /// ContentStream seeks within its chunk.
        /// </summary>
        public KeyedArchiveReader([NotNull] ContentStream stream, [NotNull] IArchiveKeyProvider<T> keyProvider)
            : this(new ArchiveReader(stream), keyProvider)
        {
        }

        [NotNull]
        public ContentStream GetStream(T key)
        {
            return _reader.GetContentStream(_keyProvider.GetIndexForKey(key));
        }

        public int ContentsCount
        {
            // Leaves out the final chunk, which holds the keys rather than content.
            get { return _reader.ContentsCount - 1; }
        }

        public T[] UnorderedKeys
        {
            get { return _keyProvider.UnorderedKeys; }
        }

        public bool ContainsKey(T key)
        {
            return _keyProvider.ContainsKey(key);
        }

        public IArchiveKeyProvider<T> GetKeyProvider()
        {
            return _keyProvider;
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
