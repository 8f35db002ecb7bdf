/*
 * Wraps SharpZipLib for reading zip archives from disk and decompressing gzip bytes. Each archive
 * method opens the file with File.OpenRead, walks the entries, and in finally sets IsStreamOwner
 * before Close so the FileStream is released too. GetUnzippedSize and GetFilesFromZip let
 * exceptions propagate. GetTimestamp and ExtractFile swallow them and report through null or
 * false. ExtractFile checks each target with IsWithinDirectory before creating anything.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;

namespace Garvelin.ThunderCloud.General
{
    public class ZipHelper
    {
        /// <summary>
        /// Empty or missing paths throw ApplicationException before the archive is opened. Only
        /// file entries count, using their uncompressed Size. For example, files of 100 and 250
        /// bytes plus one folder give 350.
        /// </summary>
        public static long GetUnzippedSize(string zipFilename, string password = null)
        {           
            long totalSize = 0;

            if (string.IsNullOrEmpty(zipFilename))
                throw new ApplicationException("Zipfile parameter cannot be blank");

            if (!File.Exists(zipFilename))
                throw new ApplicationException(string.Format("Zipfile '{0}' does not exist", zipFilename));

            ZipFile zf = null;
            try
            {                
                zf = new ZipFile(File.OpenRead(zipFilename));

                // A null or empty password leaves the archive's password unset.
                if (!string.IsNullOrEmpty(password))
                {
                    zf.Password = password;
                }

                foreach (ZipEntry zipEntry in zf)
                {
                    if (zipEntry.IsFile)
                        totalSize += zipEntry.Size;
                }
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true;
                    zf.Close();
                }
            }

            return totalSize;
        }

        /// <summary>
        /// The name must match the stored entry name exactly, case included, and the first matching
        /// file entry wins. The result is null when nothing matches or opening or reading the
        /// archive throws.
        /// </summary>
        public static DateTime? GetTimestamp(string zipfile, string fileToExtract)
        {
            DateTime? timestamp = null;
            ZipFile zf = null;
            try
            {
                zf = new ZipFile(File.OpenRead(zipfile));
                foreach (ZipEntry zipEntry in zf)
                {
                    if (zipEntry.IsFile && zipEntry.Name == fileToExtract)
                    {
                        timestamp = zipEntry.DateTime;
                        break;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }

            return timestamp;
        }

        /// <summary>
        /// Names come back as stored in the archive, in entry order, with directory entries
        /// dropped. An archive with only folders gives an empty list.
        /// </summary>
        public static List<string> GetFilesFromZip(string zipFilename)
        {
            List<string> files = new List<string>();
            
            ZipFile zf = null;

            try
            {
                zf = new ZipFile(File.OpenRead(zipFilename));

                int count = 0;
                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        // Ignore directories
                        continue;
                    }

                    count++;

                    files.Add(zipEntry.Name);
                }

            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }

            return files;
        }

        /// <summary>
        /// Returns true only after the named entry has been fully copied to disk. Every safe
        /// directory entry is also created under destination, even one unrelated to the requested
        /// file. The loop does not stop at the first match, so a later entry with the same name is
        /// written over the earlier one.
        /// </summary>
        public static bool ExtractFile(string zipfile, string fileToExtract, string destination)
        {
            bool success = false;
            ZipFile zf = null;
            try
            {
                zf = new ZipFile(File.OpenRead(zipfile));

                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        // Create directories
                        string tempDir = Path.Combine(destination, zipEntry.Name);
                        // An entry such as "../x/" would resolve outside destination, so it is
                        // skipped rather than created.
                        if (!IsWithinDirectory(destination, tempDir))
                        {
                            continue;
                        }
                        Console.WriteLine("ExtractZipFile - creating directory {0}", tempDir);
                        if (!Directory.Exists(tempDir))
                        {
                            Directory.CreateDirectory(tempDir);
                        }
                    }
                    else if (zipEntry.Name == fileToExtract)
                    {
                        String entryFileName = zipEntry.Name;

                        // Extract the file to the output directory
                        String fullZipToPath = Path.Combine(destination, entryFileName);
                        // The same containment check applies to file targets, so an entry name
                        // like "../../f.txt" is never written.
                        if (!IsWithinDirectory(destination, fullZipToPath))
                        {
                            continue;
                        }

                        byte[] buffer = new byte[4096];     // 4K is optimum

                        Stream zipStream = zf.GetInputStream(zipEntry);
                        string directoryName = Path.GetDirectoryName(fullZipToPath);
                        // Entries stored inside folders need their parent directories created
                        // before File.Create.
                        if (!string.IsNullOrEmpty(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }

                        // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
                        // of the file, but does not waste memory.
                        // The "using" will close the stream even if an exception occurs.
                        using (FileStream streamWriter = File.Create(fullZipToPath))
                        {
                            StreamUtils.Copy(zipStream, streamWriter, buffer);
                            success = true;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }
            return success;
        }

        /// <summary>
        /// Both paths are made absolute before the prefix test, and the comparison ignores case.
        /// The added trailing separator stops "/tmp/a" from accepting "/tmp/ab/f". An empty
        /// directory means the current working directory.
        /// </summary>
        private static bool IsWithinDirectory(string directory, string path)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The whole gzip payload is decompressed into memory and then decoded with StreamReader's
        /// default encoding handling.
        /// </summary>
        public static string UnGzipContent(byte[] bytes)
        {
            using (var memoryStream = new MemoryStream(bytes))
            using (var inStream = new GZipInputStream(memoryStream))
            using (var resultStream = new MemoryStream())
            {
                var buffer = new byte[4 * 1024];
                ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(inStream, resultStream, buffer);
                // The copy leaves the position at the end; without this rewind ReadToEnd would
                // return an empty string.
                resultStream.Position = 0;
                var content = new StreamReader(resultStream).ReadToEnd();
                return content;                
            }
        }
    }
}
