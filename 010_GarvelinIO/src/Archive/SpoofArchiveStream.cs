using System.IO;
using Garvelin.Components.Common;

namespace Garvelin.IO.Archive
{
    /// <summary>
    /// Stands in for a string-keyed archive when a folder lies where the archive file should be:
    /// the folder's files are packed, in memory, into a string-keyed archive keyed by file name.
    /// </summary>
    public class SpoofArchiveStream : MemoryStream
    {
        public SpoofArchiveStream([NotNull] string path) : base(BuildArchive(path), false)
        {
        }

        public static bool HasSpoofArchive(string path)
        {
            return Directory.Exists(path);
        }

        [NotNull]
        private static byte[] BuildArchive([NotNull] string path)
        {
            var output = new MemoryStream();
            using (var builder = new KeyedArchiveBuilder<string>(output, new StringKeyProvider()))
            {
                foreach (var file in Directory.GetFiles(path))
                    builder.AddFile(Path.GetFileName(file), file);
            }
            return output.ToArray();
        }
    }
}
