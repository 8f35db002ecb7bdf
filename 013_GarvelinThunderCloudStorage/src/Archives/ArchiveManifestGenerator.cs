/*
 * Builds ArchiveManifestResult values in two ways: it asks the injected IZipHelper to list a zip
 * file or stream, or it reads an XML manifest that is already stored. Every path catches
 * exceptions and turns them into a ManifestError result carrying the message, so callers check the
 * status rather than catch. For files, the status also tells whether the stored manifest is newer
 * than the archive, but the manifest is rebuilt either way.
 */
using Garvelin.ThunderCloud.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Garvelin.ThunderCloud.Storage.Archives
{
    public class ArchiveManifestGenerator : IArchiveManifestGenerator
    {
        private readonly IZipHelper _zipHelper;

        public ArchiveManifestGenerator(IZipHelper zipHelper)
        {
            _zipHelper = zipHelper;
        }

        public ArchiveManifestResult GenerateFeedManifestForFile(string file, DateTime fileLastWriteTime, DateTime manifestLastWriteTime)
        {
            if (!File.Exists(file))
            {
                return new ArchiveManifestResult(ManifestStatus.ManifestError, "File does not exist");
            }
            // A bare name such as "data.zip" has an empty directory part, so it is rejected here
            // even if it exists in the working directory.
            if (string.IsNullOrEmpty(Path.GetDirectoryName(file)))
            {
                return new ArchiveManifestResult(ManifestStatus.ManifestError, "No path specified");
            }

            try
            {
                var manifestStatus = ManifestStatus.ManifestCreated;
               
                // Only a strictly older archive counts as up to date; equal times keep
                // ManifestCreated. Either way the manifest is still built from the zip below.
                if (fileLastWriteTime < manifestLastWriteTime)
                {
                    manifestStatus = ManifestStatus.ManifestUpToDate;
                }

                return new ArchiveManifestResult(manifestStatus, "")
                {
                    CreatedManifest = _zipHelper.CreateArchiveManifest(file)
                };
            }
            catch (Exception e)
            {
                var error = e.Message;
                // The inner message is appended after "--> " so a wrapped failure shows its cause,
                // e.g. "A--> B".
                if (e.InnerException != null)
                {
                    error += "--> " + e.InnerException.Message;
                }
                return new ArchiveManifestResult(ManifestStatus.ManifestError, error);
            }
        }

        public ArchiveManifestResult GenerateFeedManifestForStream(Stream stream, DateTime fileLastWriteTime)
        {
            try
            {
                return new ArchiveManifestResult(ManifestStatus.ManifestCreated, "")
                {
                    CreatedManifest = _zipHelper.CreateArchiveManifest(stream)
                };
            }
            catch (Exception e)
            {
                return new ArchiveManifestResult(ManifestStatus.ManifestError, e.Message);
            }
        }

        public ArchiveManifestResult ParseExistingManifest(Stream stream)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                xmlDoc.Load(stream);

                // Each child of the root is one entry: its text is the file name, and its
                // Timestamp and Size attributes are parsed. A missing attribute throws, and the
                // whole parse becomes ManifestError.
                var xmlNodes = xmlDoc.DocumentElement.ChildNodes;

                var manifestEntries = new List<ArchiveManifestEntry>();
                
                foreach (XmlNode node in xmlNodes)
                {
                    manifestEntries.Add(new ArchiveManifestEntry
                    {
                        FileName = node.InnerText,
                        Timestamp = DateTime.Parse(node.Attributes.GetNamedItem("Timestamp").Value),
                        Size = Int64.Parse(node.Attributes.GetNamedItem("Size").Value)
                    });
                }

                return new ArchiveManifestResult(ManifestStatus.ManifestUpToDate, "")
                {
                    CreatedManifest = new ArchiveManifest(manifestEntries)
                };
            }
            catch (Exception e)
            {
                return new ArchiveManifestResult(ManifestStatus.ManifestError, e.Message);
            }
        }
    }
}
