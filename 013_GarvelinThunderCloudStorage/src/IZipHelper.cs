/*
 * Declares how a zip, given by path or stream, is read into an ArchiveManifest, and the three
 * manifest outcomes.
 */
using Garvelin.ThunderCloud.Storage;
using Garvelin.ThunderCloud.Storage.Archives;
using System.IO;

namespace Garvelin.ThunderCloud.Storage
{
    public interface IZipHelper
    {
        ArchiveManifest CreateArchiveManifest(string zipFile);
        ArchiveManifest CreateArchiveManifest(Stream stream);
    }

    public enum ManifestStatus
    {
        ManifestCreated,
        ManifestUpToDate,
        ManifestError
    }
}
