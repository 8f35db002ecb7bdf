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

        /// <summary>
        /// A zip archive holding the text, UTF-8 encoded, as one entry of the given name.
        /// </summary>
        public static byte[] ZipContent(string content, string entryName)
        {
            return ZipEntryData(Encoding.UTF8.GetBytes(content ?? string.Empty), entryName, System.DateTime.Now);
        }

        /// <summary>
        /// A zip archive holding the data read from the file at path as one entry of the given name,
        /// dated with the file's last write time.
        /// </summary>
        public static byte[] ZipFileData(string path, byte[] data, string entryName)
        {
            return ZipEntryData(data, entryName, File.GetLastWriteTime(path));
        }

        private static byte[] ZipEntryData(byte[] data, string entryName, System.DateTime dateTime)
        {
            var output = new MemoryStream();
            using (var zipStream = new ZipOutputStream(output))
            {
                zipStream.PutNextEntry(new ZipEntry(ZipEntry.CleanName(entryName)) { DateTime = dateTime, Size = data.Length });
                zipStream.Write(data, 0, data.Length);
                zipStream.CloseEntry();
            }

            return output.ToArray();
        }
    }
}
