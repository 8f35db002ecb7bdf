/*
 * Packs text or a file into a one-entry ZIP archive in memory, and unpacks such an archive into a
 * string or into a file inside a given folder. Compression always uses level 9. Both unzip methods
 * read only the first entry of the archive. UnzipContentToFile writes to a temporary file and then
 * moves it over the destination, and it reports errors through its result and status rather than
 * by throwing.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace Garvelin.ThunderCloud.Client
{
    public static class TextZipper
    {
        public static byte[] ZipContent(string text, string entryName)
        {
            // UTF8Encoding(false) leaves out the byte order mark, so the entry holds only the
            // text's bytes.
            var textBytes = new UTF8Encoding(false).GetBytes(text);
            using (Stream memStream = new MemoryStream())
            {
                using (var zStream = new ZipOutputStream(memStream))
                {
                    zStream.SetLevel(9);
                    var zEntry = new ZipEntry(entryName);
                    zEntry.DateTime = DateTime.Now;
                    zStream.PutNextEntry(zEntry);
                    zStream.Write(textBytes, 0, textBytes.Length);
                    // Finish writes the archive's closing records, so the stream must be read
                    // after it; reading before Finish would give an incomplete archive.
                    zStream.Finish();
                    var buffer = new byte[memStream.Length];
                    // Writing left the position at the end, so it is moved back to the start
                    // before the whole archive is copied out.
                    memStream.Seek(0, SeekOrigin.Begin);
                    memStream.Read(buffer, 0, buffer.Length);
                    zStream.Close();
                    return buffer;
                }
            }
        }

        public static byte[] ZipFile(string filename, string entryName)
        {
            var fileBytes = File.ReadAllBytes(filename);
            var fileInfo = new FileInfo(filename);
            using (Stream memStream = new MemoryStream())
            {
                using (var zStream = new ZipOutputStream(memStream))
                {
                    zStream.SetLevel(9);
                    var zEntry = new ZipEntry(entryName);
                    // The entry keeps the source file's last write time in UTC, while ZipContent
                    // stamps the current local time.
                    zEntry.DateTime = fileInfo.LastWriteTimeUtc;
                    zStream.PutNextEntry(zEntry);
                    zStream.Write(fileBytes, 0, fileBytes.Length);
                    zStream.Finish();
                    var buffer = new byte[memStream.Length];
                    memStream.Seek(0, SeekOrigin.Begin);
                    memStream.Read(buffer, 0, buffer.Length);
                    zStream.Close();
                    return buffer;
                }
            }
        }

        public static string UnzipContent(byte[] bytes)
        {
            using (Stream memStream = new MemoryStream(bytes))
            {
                using (var zStream = new ZipInputStream(memStream))
                {
                    var zEntry = zStream.GetNextEntry();
                    // The buffer is sized from the entry's recorded size, and the data is read
                    // with a single Read call.
                    var buffer = new byte[zEntry.Size];
                    var read = zStream.Read(buffer, 0, buffer.Length);
                    if (read != zEntry.Size)
                        throw new Exception("Invalid read: " + read);
                    return new UTF8Encoding().GetString(buffer);
                }
            }
        }

        /// <summary>
        /// Returns true with status "ok" on success. On any exception it returns false with the
        /// exception message in status, and filenameExtracted keeps whatever value it had reached.
        /// </summary>
        public static bool UnzipContentToFile(byte[] bytes, string path, out string filenameExtracted, out string status)
        {
            status = "ok";
            var success = true;
            filenameExtracted = "";
            try
            {
                using (Stream memStream = new MemoryStream(bytes))
                {
                    using (var zStream = new ZipInputStream(memStream))
                    {
                        var zEntry = zStream.GetNextEntry();

                        byte[] data = new byte[10240];

                        string destFile = Path.Combine(path, zEntry.Name);
                        filenameExtracted = zEntry.Name;

                        // This check runs before any file is created, so an entry name such as
                        // "../x.txt" makes the method fail without writing anything.
                        if (!IsInsideFolder(path, destFile))
                            throw new IOException("Entry name is outside the destination folder: " + zEntry.Name);

                        // Data goes to a sibling ".tmp" file first, and only a completely written
                        // file is moved onto the final name.
                        string tmpFile = destFile + ".tmp";

                        using (BinaryWriter bw = new BinaryWriter(File.Create(tmpFile)))
                        {
                            int read;
                            while ((read = zStream.Read(data, 0, data.Length)) > 0)
                            {
                                bw.Write(data, 0, read);
                            }
                        }

                        File.SetLastWriteTimeUtc(tmpFile, zEntry.DateTime);
                        // The existing file is deleted before File.Move, because that Move
                        // overload does not replace a file that already exists.
                        if (File.Exists(destFile))
                            File.Delete(destFile);

                        File.Move(tmpFile, destFile);
                    }
                }
            }
            catch (Exception ex)
            {
                status = ex.Message;
                success = false;
            }

            return success;
        }

        private static bool IsInsideFolder(string folder, string file)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops a sibling folder that shares the prefix from matching:
            // for the base "/data/a", the file "/data/ab/x" does not start with "/data/a/".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            var fileFull = Path.GetFullPath(file);
            // The comparison ignores case, so paths that differ from the folder only in letter
            // case still count as inside it.
            return fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
