/*
 * Reads zip archives through SharpZipLib to list file entries, look up one entry's timestamp,
 * build an ArchiveManifest and extract one named entry; it also decompresses gzip bytes to text.
 * Each archive method wraps a stream in a ZipFile. In finally it sets IsStreamOwner before Close,
 * so the underlying stream is closed with the archive. The path overloads open the file and hand
 * that stream to the stream overload. GetTimestamp and ExtractFile swallow errors and return null
 * or false, while GetFilesFromZipStream and CreateArchiveManifest let them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.ThunderCloud.Storage.Archives;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace Garvelin.ThunderCloud.Storage;

public class ZipHelper : IZipHelper
{
    public static DateTime? GetTimestamp(string zipfile, string fileToExtract)
    {
        return GetTimestamp(File.OpenRead(zipfile), fileToExtract);
    }

    public static DateTime? GetTimestamp(Stream zipStream, string fileToExtract)
    {
        DateTime? result = null;
        ZipFile? zip = null;

        try
        {
            zip = new ZipFile(zipStream);
            foreach (ZipEntry entry in zip)
            {
                // Names are matched exactly and case-sensitively against the stored entry name,
                // directory entries are skipped, and the first match wins.
                if (entry.IsFile && entry.Name == fileToExtract)
                {
                    result = entry.DateTime;
                    break;
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            if (zip != null)
            {
                // Close then also disposes the caller's stream, which for the path overload is the
                // handle opened by File.OpenRead.
                zip.IsStreamOwner = true;
                zip.Close();
            }
        }

        return result;
    }

    public static List<string> GetFilesFromZip(string zipFilename)
    {
        return GetFilesFromZipStream(File.OpenRead(zipFilename));
    }

    public static List<string> GetFilesFromZipStream(Stream stream)
    {
        List<string> result = new List<string>();
        ZipFile? zip = null;
        try
        {
            zip = new ZipFile(stream);
            foreach (ZipEntry entry in zip)
            {
                // Only file entries are listed; directory entries are left out.
                if (entry.IsFile)
                {
                    result.Add(entry.Name);
                }
            }
        }
        finally
        {
            if (zip != null)
            {
                zip.IsStreamOwner = true;
                zip.Close();
            }
        }

        return result;
    }

    public ArchiveManifest CreateArchiveManifest(string zipFile)
    {
        FileStream file = File.OpenRead(zipFile);
        return CreateArchiveManifest(file);
    }

    public ArchiveManifest CreateArchiveManifest(Stream stream)
    {
        List<ArchiveManifestEntry> entries = new List<ArchiveManifestEntry>();
        ZipFile? zip = null;
        try
        {
            zip = new ZipFile(stream);
            foreach (ZipEntry entry in zip)
            {
                if (entry.IsFile)
                {
                    // Size is the entry's uncompressed size as recorded in the archive.
                    entries.Add(new ArchiveManifestEntry
                    {
                        FileName = entry.Name,
                        Timestamp = entry.DateTime,
                        Size = entry.Size
                    });
                }
            }
        }
        finally
        {
            if (zip != null)
            {
                zip.IsStreamOwner = true;
                zip.Close();
            }
        }
        return new ArchiveManifest(entries);
    }


    public static bool ExtractFile(string zipfile, string fileToExtract, string destination)
    {
        bool result = false;

        ZipFile? zip = null;
        try
        {
            zip = new ZipFile(File.OpenRead(zipfile));

            // The loop walks every entry. It creates a folder under destination for each directory
            // entry, not just the target's, and writes a file only for the entry whose name equals
            // fileToExtract.
            foreach (ZipEntry entry in zip)
            {
                if (!entry.IsFile)
                {
                    string directory = Path.Combine(destination, entry.Name);
                    // Entries whose combined path resolves outside destination, such as a name of
                    // "../x", are skipped.
                    if (!IsWithinDestination(destination, directory))
                    {
                        continue;
                    }

                    Console.WriteLine("ExtractZipFile - creating directory {0}", directory);

                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }
                else if (entry.Name == fileToExtract)
                {
                    string entryFileName = entry.Name;

                    byte[] buffer = new byte[4096];
                    Stream zipStream = zip.GetInputStream(entry);

                    // Manipulate the output filename here as desired.
                    string fullZipToPath = Path.Combine(destination, entryFileName);
                    if (!IsWithinDestination(destination, fullZipToPath))
                    {
                        continue;
                    }

                    // Parent folders are created here because the archive may list the file
                    // without separate directory entries.
                    string? directoryName = Path.GetDirectoryName(fullZipToPath);
                    if (!string.IsNullOrEmpty(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        // Copies in 4096-byte chunks through the buffer; result turns true only
                        // after the copy finishes without throwing.
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                        result = true;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            if (zip != null)
            {
                zip.IsStreamOwner = true;
                zip.Close();
            }
        }

        return result;
    }

    private static bool IsWithinDestination(string destination, string path)
    {
        // An empty destination means the current directory. A trailing separator is added so that
        // "/data/out" does not accept "/data/output/x".
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(destination) ? "." : destination);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            basePath += Path.DirectorySeparatorChar;
        }

        // GetFullPath collapses ".." segments before the prefix test, so with destination "out"
        // the path "out/../etc" resolves beside it and fails.
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    public static string UnGzipContent(byte[] bytes)
    {
        using Stream inputStream = new MemoryStream(bytes);
        using GZipInputStream gZipInputStream = new GZipInputStream(inputStream);

        using MemoryStream outputStream = new MemoryStream();

        byte[] buffer = new byte[4096];
        StreamUtils.Copy(gZipInputStream, outputStream, buffer);

        // Copy leaves the position at the end, so it is rewound before reading; the text is
        // decoded by StreamReader's default UTF-8 handling.
        outputStream.Position = 0;
        return new StreamReader(outputStream).ReadToEnd();
    }
}
