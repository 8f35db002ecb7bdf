using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Zip archives as the ThunderCloud web service sends them: one entry holding UTF-8 text.
    /// </summary>
    public static class ZipUtility
    {
        /// <summary>
        /// The text of the archive's first file entry, or null when it has none.
        /// </summary>
        public static string UnzipContent(byte[] zipData)
        {
            using (var zipStream = new ZipInputStream(new MemoryStream(zipData)))
            {
                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    if (!entry.IsFile)
                    {
                        continue;
                    }

                    using (var reader = new StreamReader(zipStream, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }

            return null;
        }
    }
}
