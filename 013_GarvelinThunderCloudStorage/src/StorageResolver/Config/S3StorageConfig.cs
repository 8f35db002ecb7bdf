/*
 * Settings for S3 storage: the transfer utility, bucket, an optional upload size limit, key
 * prefixes for each file area, and the lifetime of presigned links.
 */
using Amazon.S3.Transfer;

namespace Garvelin.ThunderCloud.Storage.StorageResolver.Config
{
    public class S3StorageConfig
    {
        public ITransferUtility TransferUtility = null;

        public string BucketName { get; set; }

        /// <summary>
        /// Null means no limit; otherwise the handler rejects uploads longer than this many bytes.
        /// </summary>
        public long? UploadLimit { get; set; }
        
        public string UserFilesPath { get; set; }

        public string FeedFilesPath { get; set; }

        public string HistoricalOperationFilesPath { get; set; }
        
        public string HistoricalUserFilesPath  { get; set; }

        public int S3AppDownloadableContentPresignedUrlExpiryMinutes { get; set; } // S3 url expiry time in minutes
    }
}
