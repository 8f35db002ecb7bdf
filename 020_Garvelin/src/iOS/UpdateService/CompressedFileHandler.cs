/*
 * Unpacks zip archives with SharpZipLib, either onto disk under a base directory or into memory as
 * name-to-bytes maps. Disk extraction resolves each entry through GetEntryPath and skips any entry
 * that would land outside the base directory. Entries are copied in 2048-byte chunks.
 * ProcessTransferredCharts applies the extract-and-delete path to zip files found in the
 * application directory.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PRITEDEX.Freedom.Settings;
using ICSharpCode.SharpZipLib.Zip;

namespace Garvelin.iOS.UpdateService
{
  public static class CompressedFileHandler
  {
    /// <summary>
    /// Scans only the top level of the application directory; the name test uses the full
    /// lower-cased path, so any zip whose path contains "notam" is left alone.
    /// </summary>
    public static void ProcessTransferredCharts()
    {
      string[] files = Directory.GetFiles(SystemSettings.Current.ApplicationDirectory);

      foreach(var currentFileName in files)
      {
        if(!currentFileName.ToLower().Contains("notam") && currentFileName.ToLower().EndsWith(".zip"))
        {
          ExtractFilesDeleteArchive(currentFileName);
        }
      }
    }

    public static void ExtractFilesDeleteArchive(string path)
    {

      // The archive is extracted into the application directory and deleted only after its stream
      // is closed and every entry is written; an exception leaves it in place.
      FileStream fs = new FileStream(path, FileMode.Open);
      using (ZipInputStream s = new ZipInputStream(fs))
      {
        ZipEntry theEntry;
        while ((theEntry = s.GetNextEntry()) != null)
        {
          Console.WriteLine("Extracting " + theEntry.Name);

          string entryPath = GetEntryPath(SystemSettings.Current.ApplicationDirectory, theEntry.Name);
          if (entryPath == null)
          {
            continue;
          }

          // Folders are created from the raw entry name relative to the base, while the file
          // itself is written to the checked entryPath.
          string directoryName = Path.GetDirectoryName(theEntry.Name);
          string fileName = Path.GetFileName(theEntry.Name);

          if (directoryName.Length > 0)
          {
            Directory.CreateDirectory(Path.Combine(SystemSettings.Current.ApplicationDirectory, directoryName));
          }

          // Directory entries have an empty file name and only create folders.
          if (fileName != String.Empty)
          {
            using (FileStream streamWriter = File.Create(entryPath))
            {
              int size = 0;
              byte[] data = new byte[2048];
              while (true)
              {
                // Read returns 0 at the end of the current entry, not of the archive, so each loop
                // copies one file.
                size = s.Read(data, 0, data.Length);
                if (size > 0)
                {
                  streamWriter.Write(data, 0, size);
                }
                else
                {
                  break;
                }
              }
            }
          }
        }
      }

      File.Delete(path);
    }

    public static void ExtractZipToPath(string zipPath, string targetPath)
    {
      Console.WriteLine("zipPath: {0}, targetPath: {1}", zipPath, targetPath);
      // Paths without a .zip extension, in any letter case, are ignored without error.
      if (zipPath.ToLower().EndsWith(".zip"))
      {
        using (var fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
        {
          using (var s = new ZipInputStream(fs))
          {
            ZipEntry theEntry;
            while ((theEntry = s.GetNextEntry()) != null)
            {
              Console.WriteLine("Extracting " + theEntry.Name);

              string entryPath = GetEntryPath(targetPath, theEntry.Name);
              if (entryPath == null)
              {
                continue;
              }

              string directoryName = Path.GetDirectoryName(theEntry.Name);
              string fileName = Path.GetFileName(theEntry.Name);

              if (directoryName.Length > 0)
              {
                Directory.CreateDirectory(Path.Combine(targetPath, directoryName));
              }

              if (fileName != String.Empty)
              {
                // Same chunked copy as ExtractFilesDeleteArchive, but into targetPath, and the
                // archive is kept.
                using (FileStream streamWriter = File.Create(entryPath))
                {
                  int size = 0;
                  byte[] data = new byte[2048];
                  while (true)
                  {
                    size = s.Read(data, 0, data.Length);
                    if (size > 0)
                    {
                      streamWriter.Write(data, 0, size);
                    }
                    else
                    {
                      break;
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the absolute target for an entry, or null when it resolves outside baseDirectory:
    /// with base /data, "maps/a.bin" gives /data/maps/a.bin, while "../a.bin" gives /a.bin and is
    /// rejected. An empty base means the current directory.
    /// </summary>
    private static string GetEntryPath(string baseDirectory, string entryName)
    {
      string root = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
      if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        // The trailing separator makes the prefix test match whole folders, so /data2/x does not
        // pass as inside /data.
        root += Path.DirectorySeparatorChar;
      }
      string fullPath = Path.GetFullPath(Path.Combine(root, entryName));
      return fullPath.StartsWith(root, StringComparison.Ordinal) ? fullPath : null;
    }

    /// <summary>
    /// Opens the file read-only and closes it once the map is built.
    /// </summary>
    public static IDictionary<string, byte[]> ExtractZipToMemory(string zipPath)
    {
      Console.WriteLine("zipPath: {0}", Garvelin.IO.FileHelper.ShortPath(zipPath));
      using (var fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
      {
        return ExtractZipToMemory(fs);
      }
    }

    public static IDictionary<string, byte[]> ExtractZipToMemory(Stream zipStream)
    {
      var map = new Dictionary<string, byte[]>();

      using (var s = new ZipInputStream(zipStream))
      {
        ZipEntry theEntry;
        while ((theEntry = s.GetNextEntry()) != null)
        {
          // Only extracts files, directory entries are skipped
          var fileName = Path.GetFileName(theEntry.Name);
          if (fileName != String.Empty)
          {
            using (MemoryStream tempStream = new MemoryStream())
            {
              int size;
              byte[] data = new byte[2048];
              while (true)
              {
                size = s.Read(data, 0, data.Length);
                if (size > 0)
                {
                  tempStream.Write(data, 0, size);
                }
                else
                {
                  break;
                }
              }
              // The key is the entry name as stored, folders included; a repeated name makes Add
              // throw. Nothing is written to disk, so no path check is done.
              map.Add(theEntry.Name, tempStream.ToArray());
            }
          }
        }
      }

      return map;
    }
  }
}
