using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
    /// <summary>
    /// An indexed archive whose chunks are found by key. Each chunk's index is given to the key
    /// provider as it is added; on Dispose the provider's key bytes go in as the last chunk.
    /// </summary>
    public class KeyedArchiveBuilder<T> : IKeyedArchiveBuilder<T>
    {
        [NotNull]
        private readonly IndexedArchiveBuilder _builder;
        [NotNull]
        private readonly IArchiveKeyProvider<T> _keyProvider;

        public KeyedArchiveBuilder([NotNull] Stream stream, [NotNull] IArchiveKeyProvider<T> keyProvider)
        {
            _builder = new IndexedArchiveBuilder(stream);
            _keyProvider = keyProvider;
        }

        public void AddFile(T key, string path)
        {
            _keyProvider.AddIndexForKey(key, _builder.AddFile(path));
        }

        public void AddBytes(T key, byte[] bytes)
        {
            _keyProvider.AddIndexForKey(key, _builder.AddBytes(bytes));
        }

        public void AddStream(T key, Stream stream)
        {
            _keyProvider.AddIndexForKey(key, _builder.AddStream(stream));
        }

        public void AddString(T key, string content)
        {
            _keyProvider.AddIndexForKey(key, _builder.AddString(content));
        }

        public void AddStructure<TV>(T key, TV structure) where TV : struct
        {
            _keyProvider.AddIndexForKey(key, _builder.AddStructure(structure));
        }

        public void AddStructureArray<TV>(T key, TV[] structures) where TV : struct
        {
            _keyProvider.AddIndexForKey(key, _builder.AddStructureArray(structures));
        }

        /// <summary>
        /// The number of keyed chunks added so far.
        /// </summary>
        public int ContentsCount
        {
            get { return _builder.ContentsCount; }
        }

        public void Dispose()
        {
            _builder.AddBytes(_keyProvider.GetKeyBytes());
            _builder.Dispose();
        }
    }
}
