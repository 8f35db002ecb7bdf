/*
 * Contract for building a manifest from a zip file or stream, or for loading a stored XML
 * manifest, each reporting its outcome through ManifestStatus.
 */
using Garvelin.ThunderCloud.Storage;
using System;
using System.IO;

namespace Garvelin.ThunderCloud.Storage.Archives
{
    public interface IArchiveManifestGenerator
    {
        ArchiveManifestResult GenerateFeedManifestForFile(string file, DateTime fileLastWriteTime, DateTime manifestLastWriteTime);
        ArchiveManifestResult GenerateFeedManifestForStream(Stream stream, DateTime fileLastWriteTime);
        ArchiveManifestResult ParseExistingManifest(Stream stream);
    }
}
