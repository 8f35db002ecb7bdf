using System.IO;

namespace Garvelin.IO.Archive
{
    /// <summary>
    /// Keys are structs (for example int tile numbers), stored in their marshaled layout.
    /// </summary>
    public class StructKeyProvider<T> : ArchiveKeyProvider<T> where T : struct
    {
        protected override void WriteKey(Stream stream, T key)
        {
            StreamHelper.WriteStruct(stream, key);
        }

        protected override T ReadKey(Stream stream)
        {
            return StreamHelper.ReadStruct<T>(stream);
        }
    }
}
