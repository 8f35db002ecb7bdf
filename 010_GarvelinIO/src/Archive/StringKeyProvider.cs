/*
 * Stores string keys through StreamHelper in UTF-8, such as the file names SpoofArchiveStream
 * uses. ReadKey has to mirror WriteKey exactly.
 */
using System.IO;
using System.Text;

namespace Garvelin.IO.Archive
{
    /// <summary>
    /// Keys are strings, stored length-prefixed in UTF-8.
    /// </summary>
    public class StringKeyProvider : ArchiveKeyProvider<string>
    {
        protected override void WriteKey(Stream stream, string key)
        {
            StreamHelper.WriteString(stream, key, Encoding.UTF8);
        }

        protected override string ReadKey(Stream stream)
        {
            return StreamHelper.ReadString(stream, Encoding.UTF8);
        }
    }
}
