/*
 * Keeps an XML manifest beside a zip archive that lists each file entry in it, and rebuilds it
 * only when the archive is newer. GenerateManifest works out the manifest path and compares write
 * times. When a rebuild is needed it calls WriteFileList, which reads the entry names through
 * ZipHelper, and WriteTimestamp adds each entry's date. Failures come back in the returned
 * ManifestResult rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Garvelin.ThunderCloud.Storage;

public class ManifestGenerator
{
    public static ManifestResult GenerateManifest(string file)
    {
        string? directoryName = Path.GetDirectoryName(file);

        // A bare name such as "pack.zip" has no directory part, so it is reported as an error
        // before any file access.
        if (string.IsNullOrEmpty(directoryName))
        {
            return new ManifestResult(ManifestStatus.ManifestError, "No path specified");
        }
        
        ManifestResult? result = null;

        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file);
        // The manifest shares the archive's base name, so "C:\data\pack.zip" gives
        // "C:\data\pack.xml".
        string manifestName = Path.Combine(directoryName, fileNameWithoutExtension + ".xml");
        bool needToUpdate = true;

        try
        {
            if (File.Exists(manifestName))
            {
                FileInfo zipFileInfo = new FileInfo(file);
                FileInfo manifestInfo = new FileInfo(manifestName);

                // Only a manifest written strictly after the archive counts as current; equal
                // times lead to a rebuild.
                if (zipFileInfo.LastWriteTime < manifestInfo.LastWriteTime)
                {
                    needToUpdate = false;
                    result = new ManifestResult(ManifestStatus.ManifestUpToDate);
                }
            }

            if (needToUpdate)
            {
                WriteFileList(file, manifestName);
                result = new ManifestResult(ManifestStatus.ManifestCreated);
            }
        }
        catch (Exception ex)
        {
            // Any exception from reading the archive or writing the manifest becomes an error
            // result carrying its message.
            result = new ManifestResult(ManifestStatus.ManifestError, ex.Message);
        }

        return result;
    }

    private static void WriteFileList(string zipFile, string manifestName)
    {
        if (File.Exists(manifestName))
        {
            File.Delete(manifestName);
        }

        List<string> fileList = ZipHelper.GetFilesFromZip(zipFile);

        XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "\t", };
        using XmlWriter xtw = XmlWriter.Create(manifestName, settings);

        xtw.WriteStartElement("files");
        foreach (string filename in fileList)
        {
            xtw.WriteStartElement("file");
            // Attributes must be written before the element's text, so the timestamp goes first.
            WriteTimestamp(xtw, zipFile, filename);
            xtw.WriteString(filename);
            xtw.WriteEndElement();
        }

        xtw.WriteEndElement();
        xtw.Flush();
    }

    private static void WriteTimestamp(XmlWriter xtw, string zipFile, string file)
    {
        DateTime? timestamp = ZipHelper.GetTimestamp(zipFile, file);
        if (timestamp.HasValue)
        {
            xtw.WriteAttributeString("Timestamp", timestamp.Value.ToString("O"));
        }
    }
}
