/*
 * Compresses and extracts zip archives and gzip data through SharpZipLib. The Deflate overloads
 * build an archive from a list of files, from a folder tree, or from one stream into an in-memory
 * archive. The Inflate overloads extract an archive file into a folder or return an in-memory
 * archive's contents as bytes, and UnGzipContent turns gzip bytes into text. The zip overloads
 * treat an empty or null password as no encryption, and compression level is fixed at 9.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace Garvelin.IO
{
    public static class GarvelinZipper
    {
        private const int BUFFER_SIZE = 4096;
        private const int COMPRESSION_LEVEL = 9;

        /// <summary>
        /// Copies in 32 KB chunks until Read returns 0, which marks the end of input; a partial
        /// chunk writes only the bytes actually read.
        /// </summary>
        private static void Copy(Stream input, Stream output)
        {
            var data = new byte[32 * 1024];
            while (true)
            {
                int size = input.Read(data, 0, data.Length);
                if (size <= 0)
                {
                    break;
                }
                output.Write(data, 0, size);
            }
        }

        public static void Deflate(IEnumerable<string> inputFilenames, string outputFilename)
        {
            Deflate(inputFilenames, outputFilename, string.Empty);
        }

        public static void Deflate(IEnumerable<string> inputFilenames, string outputFilename, string password)
        {
            using (var output = new FileStream(outputFilename, FileMode.Create))
            {
                // With IsStreamOwner false, zipOutputStream.Close finishes the archive without
                // closing the FileStream, which the using block disposes.
                var zipOutputStream = new ZipOutputStream(output) { IsStreamOwner = false };
                if (!string.IsNullOrEmpty(password))
                {
                    zipOutputStream.Password = password;
                }
                zipOutputStream.SetLevel(COMPRESSION_LEVEL);
                foreach (string inputFilename in inputFilenames)
                {
                    using (var input = new FileStream(inputFilename, FileMode.Open, FileAccess.Read))
                    {
                        // Each entry is named by its file name only, with no folders, so the
                        // archive is flat.
                        zipOutputStream.PutNextEntry(new ZipEntry(Path.GetFileName(inputFilename)));
                        input.Position = 0;
                        Copy(input, zipOutputStream);
                        zipOutputStream.CloseEntry();
                    }
                }
                zipOutputStream.Close();
            }
        }

        public static void Inflate(string zippedFilename, string outputFoldername)
        {
            Inflate(zippedFilename, outputFoldername, string.Empty);
        }

        public static void Inflate(string zippedFilename, string outputFoldername, string password)
        {
            using (var input = new FileStream(zippedFilename, FileMode.Open, FileAccess.Read))
            {
                var zipFile = new ZipFile(input);
                if (!string.IsNullOrEmpty(password))
                {
                    zipFile.Password = password;
                }
                foreach (ZipEntry outputEntry in zipFile)
                {
                    string targetFilename = Path.Combine(outputFoldername, outputEntry.Name);
                    // Entry names use forward slashes, so they are turned into backslashes before
                    // the path check and before the file is created.
                    targetFilename = targetFilename.Replace("/", "\\");
                    // Rejects an entry that would resolve outside the target folder, such as
                    // '../x.txt', before anything is written for it.
                    if (!IsInsideFolder(outputFoldername, targetFilename))
                    {
                        throw new InvalidDataException("Zip entry '" + outputEntry.Name + "' lies outside the output folder.");
                    }
                    if (outputEntry.IsDirectory)
                    {
                        Directory.CreateDirectory(targetFilename);
                    }
                    else
                    {
                        string targetFolder = Path.GetDirectoryName(targetFilename);
                        if (!string.IsNullOrEmpty(targetFolder))
                        {
                            Directory.CreateDirectory(targetFolder);
                        }
                        using (var output = new FileStream(targetFilename, FileMode.Create))
                        {
                            Copy(zipFile.GetInputStream(outputEntry), output);
                        }
                    }
                }
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // A trailing separator is added so that a sibling such as 'out2' does not count as
            // inside 'out'. For folder 'out' and path 'out\..\x', the full path is the parent of
            // out, which lacks the 'out\' prefix, so the result is false.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public static MemoryStream Deflate(Stream input, string entryName)
        {
            return Deflate(input, entryName, string.Empty);
        }

        /// <summary>
        /// Returns a MemoryStream holding a one-entry zip, positioned at 0; the caller owns this
        /// stream and disposes it. The input is rewound before copying, so it must allow setting
        /// Position.
        /// </summary>
        public static MemoryStream Deflate(Stream input, string entryName, string password)
        {
            var output = new MemoryStream();
            
            // See: http://stackoverflow.com/a/89511
            try
            {
                // IsStreamOwner false keeps output open after Close so that it can be returned.
                var zipOutputStream = new ZipOutputStream(output) { IsStreamOwner = false };
                if (!string.IsNullOrEmpty(password))
                {
                    zipOutputStream.Password = password;
                }
                zipOutputStream.SetLevel(COMPRESSION_LEVEL);
                zipOutputStream.PutNextEntry(new ZipEntry(entryName));
                input.Position = 0;
                Copy(input, zipOutputStream);
                zipOutputStream.CloseEntry();
                zipOutputStream.Close();
                output.Position = 0;
            }
            catch (Exception)
            {
                // On any failure the partial output is disposed before the exception is rethrown,
                // so the caller never receives a half-written stream.
                output.Dispose();
                throw;
            }
            return output;
        }

        public static byte[] Inflate(byte[] input, out string entryName)
        {
            return Inflate(input, out entryName, string.Empty);
        }

        /// <summary>
        /// entryName comes from the first entry only, while the content of every entry is
        /// concatenated into the returned array in archive order.
        /// </summary>
        public static byte[] Inflate(byte[] input, out string entryName, string password)
        {
            using (var inStream = new MemoryStream(input))
            using (var output = new MemoryStream())
            {
                var zipInputStream = new ZipInputStream(inStream) { IsStreamOwner = false };
                if (!string.IsNullOrEmpty(password))
                {
                    zipInputStream.Password = password;
                }

                ZipEntry entry = zipInputStream.GetNextEntry();
                entryName = entry.Name;

                while (entry != null)
                {
                    Copy(zipInputStream, output);
                    entry = zipInputStream.GetNextEntry();
                }

                output.Position = 0;
                var inflatedBytes = new byte[output.Length];
                output.Read(inflatedBytes, 0, inflatedBytes.Length);
                return inflatedBytes;
            }
        }

        /// <summary>
        /// Takes the output file first and the folder second, the reverse of the file-list
        /// overload.
        /// </summary>
        public static void Deflate(string outputFilename, string inputFoldername)
        {
            var outputStream = new ZipOutputStream(File.Create(outputFilename));
            outputStream.SetLevel(COMPRESSION_LEVEL);

            // The offset skips the folder path plus one separator so entry names are relative: for
            // 'C:\data' (7 characters) the offset is 8, and 'C:\data\sub\a.txt' becomes
            // 'sub\a.txt', which CleanName turns into 'sub/a.txt'.
            int offset = inputFoldername.Length + (inputFoldername.EndsWith("\\") ? 0 : 1);
            DeflateFolder(inputFoldername, outputStream, offset);

            // Setting IsStreamOwner to true just before Close makes Close also close the
            // FileStream from File.Create.
            outputStream.IsStreamOwner = true;
            outputStream.Close();
        }

        /// <summary>
        /// Handles each folder's subfolders before its files, so a folder with no files adds no
        /// entry. Each entry is stamped with the current time rather than the file's own time and
        /// carries the file's byte length.
        /// </summary>
        private static void DeflateFolder(string folderPath, ZipOutputStream outputStream, int folderOffset)
        {
            foreach (string folder in Directory.GetDirectories(folderPath))
            {
                DeflateFolder(folder, outputStream, folderOffset);
            }

            foreach (string file in Directory.GetFiles(folderPath))
            {
                var fileInfo = new FileInfo(file);
                outputStream.PutNextEntry(new ZipEntry(ZipEntry.CleanName(file.Substring(folderOffset)))
                {
                    DateTime = DateTime.Now,
                    Size = fileInfo.Length
                });

                using(FileStream fs = File.OpenRead(file)) 
                {
                    Copy(fs, outputStream);
                }
                outputStream.CloseEntry();
            }
        }

        /// <summary>
        /// Decompresses gzip bytes in memory and decodes them with a StreamReader's default
        /// encoding, which is UTF-8 unless a byte order mark says otherwise.
        /// </summary>
        public static string UnGzipContent(byte[] bytes)
        {
            using (Stream input = new MemoryStream(bytes))
            using (var gzipInStream = new GZipInputStream(input))
            using (var output = new MemoryStream())
            {
                var buffer = new byte[BUFFER_SIZE];
                StreamUtils.Copy(gzipInStream, output, buffer);
                output.Position = 0;
                var reader = new StreamReader(output);
                return reader.ReadToEnd();
            }
        }
    }
}
