/*
 * Builds an XML manifest beside a zip archive, named after the archive with an ".xml" extension,
 * that lists every file entry with its stored timestamp. GenerateManifest checks the manifest's
 * age against the archive and calls WriteFileList only when regeneration is needed. WriteFileList
 * gets entry names from ZipHelper.GetFilesFromZip and calls WriteTimestamp for each one.
 * Exceptions are turned into a ManifestError result instead of being thrown. GetFileMd5 extracts
 * one entry into a random temporary folder and hashes it there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Garvelin.ThunderCloud.General
{
    /// <summary>
    /// The explicit 0 makes ManifestUpToDate 1 and ManifestError 2.
    /// </summary>
    public enum ManifestStatus
    {
        ManifestCreated = 0,
        ManifestUpToDate,
        ManifestError        
    }

    /// <summary>
    /// Pairs an outcome with a message; the message stays empty unless Status is ManifestError.
    /// </summary>
    public class ManifestResult
    {
        public ManifestStatus Status { get; private set; }
        public string Error { get; private set; }

        public ManifestResult(ManifestStatus status, string error = "")
        {
            Status = status;
            Error = error;
        }
    }

    public class ManifestGenerator
    {
        static List<string> _extensions = new List<string>
        {
            ".pdf", ".jpg", ".png", ".xml"
        };

        /// <summary>
        /// Every branch assigns a result before returning, so callers never get null, even when an
        /// exception is caught.
        /// </summary>
        public static ManifestResult GenerateManifest(string file)
        {            
            ManifestResult manifestResult = null;
            // A bare name such as "a.zip" has no directory part, so it ends in the "No path
            // specified" error.
            string directory = Path.GetDirectoryName(file);
            string name = Path.GetFileNameWithoutExtension(file);            

            bool doManifest = true;
            if (string.IsNullOrEmpty(directory))
            {
                manifestResult = new ManifestResult(ManifestStatus.ManifestError, "No path specified");
            }
            else
            {
                // Does a manifest already exist?
                string manifestName = Path.Combine(directory, name + ".xml");
                try
                {
                    if (File.Exists(manifestName))
                    {
                        FileInfo file_info = new FileInfo(file);
                        FileInfo manifest_info = new FileInfo(manifestName);
                        // The comparison is strict, so a manifest with the same write time as the
                        // archive is regenerated. For example, an archive written at 10:00 and a
                        // manifest written at 10:05 give ManifestUpToDate.
                        if (file_info.LastWriteTime < manifest_info.LastWriteTime)
                        {
                            doManifest = false; ;
                            manifestResult = new ManifestResult(ManifestStatus.ManifestUpToDate, "");
                        }
                    }

                    if (doManifest)
                    {
                        WriteFileList(file, manifestName);

                        manifestResult = new ManifestResult(ManifestStatus.ManifestCreated, "");
                    }
                }
                catch (Exception e)
                {
                    manifestResult = new ManifestResult(ManifestStatus.ManifestError, e.Message);
                }
            }

            return manifestResult;
        }
        
        private static void WriteFileList(string zipFile, string manifestName)
        {
            if (File.Exists(manifestName))
            {
                File.Delete(manifestName);
            }

            // Get the contents of the zip file
            List<string> files = ZipHelper.GetFilesFromZip(zipFile);

            // Write the xml content
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            using (XmlWriter xtw = XmlWriter.Create(manifestName, settings))
            {
                xtw.WriteStartElement("files");

                foreach (string file in files)
                {
                    xtw.WriteStartElement("file");

                    // This must come before WriteString because XmlWriter accepts attributes only
                    // before the element's content.
                    WriteTimestamp(xtw, zipFile, file);

                    xtw.WriteString(file);
                    xtw.WriteEndElement();
                }

                xtw.WriteEndElement();

                xtw.Flush();
            }
        }

        /// <summary>
        /// Each call reopens the archive and scans it for the entry. The attribute is left out when
        /// ZipHelper.GetTimestamp returns null because the entry is missing or unreadable. The "O"
        /// round-trip format keeps the full date, time and fraction.
        /// </summary>
        public static void WriteTimestamp(XmlWriter xtw, string zipFile, string file)
        {
            var timestamp = ZipHelper.GetTimestamp(zipFile, file);
            if (timestamp.HasValue)
            {
                xtw.WriteAttributeString("Timestamp", timestamp.Value.ToString("O"));
            }
        }

        private static string GetFileMd5(string zipFile, string file)
        {
            // Extract the temp file
            string md5 = null;

            // A random folder name keeps concurrent calls, or entries with the same name, from
            // sharing a target path.
            var tempDirPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(tempDirPath);
            if (ZipHelper.ExtractFile(zipFile, file, tempDirPath))
            {
                md5 = Crypto.GetMD5Hash(Path.Combine(tempDirPath, file));
            }

            // The recursive delete runs whether or not extraction succeeded; a failed extraction
            // leaves md5 null.
            Directory.Delete(tempDirPath, true);

            return md5;
        }
    }
}
