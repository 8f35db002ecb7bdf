using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
    /// <summary>
    /// An ArchiveReader read by chunk index, from a file or from a copy of it held in memory.
    /// </summary>
    public class IndexedArchiveReader : ArchiveReader
    {
        public IndexedArchiveReader([NotNull] Stream stream) : base(stream)
        {
        }

        [NotNull]
        public new static IndexedArchiveReader OpenRead(string path, bool buffer)
        {
            return new IndexedArchiveReader(OpenStream(path, buffer));
        }

        /// <summary>
        /// Reads the whole file at once, so the file is not held open.
        /// </summary>
        [NotNull]
        public static IndexedArchiveReader OpenReadInMemory(string path)
        {
            return new IndexedArchiveReader(new MemoryStream(File.ReadAllBytes(path), false));
        }
    }
}
