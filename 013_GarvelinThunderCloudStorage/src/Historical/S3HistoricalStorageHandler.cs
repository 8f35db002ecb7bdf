/*
 * Saves historical copies of user files inside one S3 bucket. Each create method turns the source
 * path into a key under UserFilesPath and asks FilePathBuilder for a relative historical key,
 * which it places under the matching historical prefix. It then copies the object server-side.
 * CreateKey vets every key before use, and CopyFile refuses a missing source or an existing
 * destination, so an existing history copy is not overwritten.
 */
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.Storage.StorageResolver.Config;
using Garvelin.ThunderCloud.Storage.Exceptions;
using Garvelin.ThunderCloud.Storage.Utilities;
using NLog;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
namespace Garvelin.ThunderCloud.Storage.Historical
{
    public class S3HistoricalStorageHandler : IHistoricalStorageHandler
    {
        private readonly S3StorageConfig _s3StorageConfig;
        private readonly ITransferUtility _transferUtility;
        private readonly IFileExtensionValidator _fileExtensionValidator;
        private readonly ILogger _logger;

        public S3HistoricalStorageHandler(S3StorageConfig s3StorageConfig, 
                                          IFileExtensionValidator fileExtensionValidator,
                                          ILogger logger)
        {
            _s3StorageConfig = s3StorageConfig;
            // The S3 client used for the metadata checks and copies is taken from this utility.
            _transferUtility = s3StorageConfig.TransferUtility;
            _fileExtensionValidator = fileExtensionValidator;
            _logger = logger;
        }

        public bool ShouldRecord(string fileName)
        {
            // Recording is decided by file name alone, through the injected validator.
            return _fileExtensionValidator.ValidateFile(fileName);
        }

        public async Task CreateHistoricalSharedUserFile(string filePath, SharedUserFile sharedUserFile, DateTimeOffset timestamp, Guid operationUid)
        {
            var resolvedKey = CreateKey(_s3StorageConfig.UserFilesPath, filePath);
            var relativeKey = new FilePathBuilder().BuildHistoricalSharedFileKey(sharedUserFile, timestamp, operationUid);
            // Shared-file history goes under HistoricalOperationFilesPath and is keyed by the
            // operation id, while user-file history below uses HistoricalUserFilesPath.
            var resolvedHistoricalKey = CreateKey(_s3StorageConfig.HistoricalOperationFilesPath, relativeKey);

            _logger.Info($"Creating historical copy of {resolvedKey} in {resolvedHistoricalKey}");

            await CopyFile(resolvedKey, resolvedHistoricalKey);
        }

        public async Task CreateHistoricalUserFile(string filePath, UserFile userFile, DateTimeOffset timestamp, Guid userUid)
        {
            var resolvedKey = CreateKey(_s3StorageConfig.UserFilesPath, filePath);
            var relativeKey = new FilePathBuilder().BuildHistoricalUserFileKey(userFile, timestamp, userUid);
            var resolvedHistoricalKey = CreateKey(_s3StorageConfig.HistoricalUserFilesPath, relativeKey);

            _logger.Info($"Creating historical copy of {resolvedKey} in {resolvedHistoricalKey}");

            await CopyFile(resolvedKey, resolvedHistoricalKey);
        }

        /// <summary>
        /// Throws ValidationException for names it cannot parse, for names that are only an
        /// extension or end in a separator, and for keys that fail the S3 character check. It
        /// throws InvalidOperationException when PathValidator reports parent-directory traversal.
        /// Example: parentDir "users" and filePath "/a/b.txt" give "users/a/b.txt".
        /// </summary>
        private string CreateKey(string parentDir, string filePath)
        {
            string fileName;
            string extension;
            try
            {
                fileName = Path.GetFileName(filePath);
                extension = Path.GetExtension(filePath);
            }
            catch (ArgumentException e)
            {
                throw new ValidationException($"Failed to parse file name: '{filePath}'", e);
            }
            // Equality also catches an empty path and one ending in a separator, such as "dir/",
            // where both values are empty.
            if (fileName == extension)
            { // We're not just doing a null check on GetFileExtension because file names such
                // as '.htaccess' would not resolve to having an extension
                throw new ValidationException($"File name is invalid: '{filePath}'");
            }

            if (PathValidator.HasParentDirectoryTraversal(filePath))
            {
                throw new InvalidOperationException($"File path contains parent directory traversal: '{filePath}'");
            }

            // user feed files to s3 cannot have leading slashes
            string relativeKey;
            try
            {
                // Leading slashes are trimmed first, since for a rooted filePath Path.Combine
                // would return filePath alone and drop parentDir.
                relativeKey = Path.Combine(parentDir, filePath.TrimStart('/', '\\'));
            }
            catch (ArgumentException e)
            {
                throw new ValidationException($"Failed to construct relative path for {filePath}", e);
            }

            // Backslashes from the Windows Path.Combine separator or from the input become forward
            // slashes, and leading slashes are removed again in case parentDir had one.
            string resolvedKey = relativeKey.Replace('\\', '/').TrimStart('/');

            // S3 key characters disallowed, preventing writes
            if (!RegexHelper.S3KeyValidatorRegex.IsMatch(resolvedKey))
            {
                throw new ValidationException($"Key contains invalid characters: '{resolvedKey}'");
            }
            return resolvedKey;
        }

        /// <summary>
        /// Both existence checks run before the copy, so a missing source or a taken destination
        /// throws ValidationException and nothing is written. Source and destination share the
        /// configured bucket.
        /// </summary>
        private async Task CopyFile(string srcKey, string destKey)
        {
            if (!await FileExistsNormalised(srcKey))
            {
                throw new ValidationException($"File does not exist in S3: '{srcKey}'");
            }

            var newNameExists = await FileExistsNormalised(destKey);
            if (newNameExists)
            {
                throw new ValidationException($"A file with the new name already exists in S3: '{destKey}'");
            }
            await _transferUtility.S3Client.CopyObjectAsync(new CopyObjectRequest()
            {
                SourceBucket = _s3StorageConfig.BucketName,
                DestinationBucket = _s3StorageConfig.BucketName,
                SourceKey = srcKey,
                DestinationKey = destKey
            });
        }

        /// <summary>
        /// Completes a file existence check.
        /// </summary>
        private async Task<bool> FileExistsNormalised(string resolvedKey)
        {
            try
            {
                await _transferUtility.S3Client.GetObjectMetadataAsync(new GetObjectMetadataRequest
                {
                    BucketName = _s3StorageConfig.BucketName,
                    Key = resolvedKey
                });
            }
            catch (AmazonS3Exception e)
            {
                // A 404 from the metadata call means the object is absent; any other S3 error is
                // logged and rethrown rather than read as absent.
                if (e.StatusCode == HttpStatusCode.NotFound)
                {
                    return false;
                }
                _logger.Error("Error checking if file exists: {0}", e.Message);
                throw;
            }

            return true;
        }
    }
}
