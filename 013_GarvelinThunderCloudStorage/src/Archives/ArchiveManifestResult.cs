namespace Garvelin.ThunderCloud.Storage.Archives
{
    /// <summary>
    /// The outcome of generating or reading an archive manifest, with the manifest itself unless
    /// Status is ManifestError.
    /// </summary>
    public class ArchiveManifestResult : ManifestResult
    {
        public ArchiveManifest CreatedManifest { get; set; }

        public ArchiveManifestResult(ManifestStatus status, string error) : base(status, error)
        {
        }
    }
}
