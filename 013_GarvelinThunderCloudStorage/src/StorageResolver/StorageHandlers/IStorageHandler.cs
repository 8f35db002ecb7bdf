using System;
using System.IO;
using System.Threading.Tasks;
using Garvelin.ThunderCloud.Storage.StorageResolver.Config;
using Garvelin.ThunderCloud.Storage.Utilities;

namespace Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers
{
    public interface IStorageHandler
    {
        // Regular user space files that can be accessed by clients
        Task<WriteFileResult> WriteFile(string key, byte[] content);
        Task<WriteFileResult> WriteFile(string key, Stream contentStream);
        Task<WriteFileResult> WriteFeedFile(string key, Stream contentStream, bool allowOverwrite);
        Task<bool> UserFileExists(string key);
        Task<bool> FeedFileExists(string key);
        Task<Stream> ReadUserFileStream(string key);

        // Moves or renames a file. Destination folder will be created if it doesnt already exist.
        // allowOverwriting: Will cause an exception to be thrown if false, when a file exists in the destination already
        Task MoveOrRenameFile(string currentKey, string newKey, bool allowOverwriting = false);

        // Copies a file. Destination folder will be created if it doesnt already exist, including all child
        // directories. 
        Task CopyFile(string srcKey, string destKey);

        /// <summary>
        /// Attempts to copy a file, ignoring any exceptions that might be thrown otherwise. This is a side channel
        /// for use by callers who need to allow a failure and continue. Use CopyFile() otherwise to make use of error
        /// handling.
        /// </summary>
        /// <param name="srcKey"></param>
        /// <param name="destKey"></param>
        Task<bool> TryCopyFile(string srcKey, string destKey);

        // Deletes a file or a directory (and all contents recursively). If the supplied key is prefixed with
        // a wildcard (*) then any folder or file in the final component of the path that begins with the
        // provided key is deleted, so "*2019-02-27" will delete the file "hello2019-02-27.json"
        Task DeleteFile(string key);

        /// <summary>
        /// Feed-file counterpart of DeleteFile.
        /// </summary>
        Task DeleteFeedFile(string key);

        // Finds files with a given path prefix (prefixedKey) and suffix pathSuffix.
        Task<FileInformation[]> FindFiles(string pathPrefix, string pathSuffix);
        /// <summary>
        /// Feed-file counterpart of FindFiles.
        /// </summary>
        Task<FileInformation[]> FindFeedFiles(string pathPrefix, string pathSuffix);

        // Reads the file at the feed key if the stream reports a manifest and regular file with the same name
        Task<WriteFileResult> ReadFeedFile(string key);

        /// <summary>
        /// Opens a feed file as a stream.
        /// </summary>
        Task<Stream> ReadFeedFileStream(string key);
        
        // Reads the manifest of a feed file
        Task<Stream> ReadFeedFileArchiveManifestStream(string key);

        // Computes a file timestamp, with any suffix, in seconds since the epoch 
        Task<FileManifest> ComputeFileManifest(string fileKey);
        /// <summary>
        /// Looks a feed up by its name, not by its key.
        /// </summary>
        Task<FileMetadata> GetFeedFileMetadata(string feedName);

        /// <summary>
        /// Generate a pre-signed, time-limited URL for direct download of a feed file.
        /// This allows clients to download directly from S3/MinIO, bypassing the server.
        /// </summary>
        /// <param name="key">The S3 object key (file path) to generate a URL for</param>
        /// <returns>A pre-signed URL for direct download, or null if generation fails or not supported</returns>
        Task<Uri> GetFeedPresignedDownloadUrl(string key);

        /// <summary>
        /// Returns true if this handler type supports pre-signed URLs for direct download.
        /// Currently only S3 (MinIO) handlers support this feature.
        /// Most server-side consumers (Response APIs, FormController) don't support redirects,
        /// so this is primarily used by client applications (ThunderCloudSync, FeedModels).
        /// </summary>
        /// <returns>True if pre-signed URLs are supported, false otherwise</returns>
        bool SupportsPresignedUrls();
    }
}
