/*
 * Stores files in one S3 bucket in two areas, user files and feed files, each under its own
 * configured key prefix. Public methods join the caller's relative key onto that prefix and pass
 * it through NormaliseKey, which rejects keys that escape their folder and turns backslashes into
 * forward slashes. Many also check the key with ValidateKey before a private ...Normalised method
 * does the S3 work on the finished key. Feed files that the archive extension validator accepts
 * get an XML manifest stored beside them as name.xml. It is reused or regenerated when the archive
 * is written or read through ReadFeedFile, and it is deleted along with the archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using Amazon.S3;
using Garvelin.ThunderCloud.Storage.Archives;
using Garvelin.ThunderCloud.Storage.Exceptions;
using Garvelin.ThunderCloud.Storage.StorageResolver.Config;
using Garvelin.ThunderCloud.Storage.Utilities;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.S3.Util;
using NLog;

namespace Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers
{
    public class S3StorageHandler : IStorageHandler
    {
        private readonly S3StorageConfig _s3StorageConfig;
        private readonly IArchiveManifestGenerator _archiveManifestGenerator;
        private readonly IFileExtensionValidator _fileExtensionValidator;
        /// <summary>
        /// This validator does not reject keys; it decides whether a feed file counts as an archive
        /// that gets a manifest.
        /// </summary>
        private readonly IFileExtensionValidator _archiveFileExtensionValidator;
        private readonly ILogger _logger;

        /// <summary>
        /// Taken from the config; uploads go through it, and all other S3 requests go through its
        /// S3Client.
        /// </summary>
        private readonly ITransferUtility _transferUtility;
        /// <summary>
        /// Accepts a non-empty key that has none of these characters: backslash, braces, caret,
        /// percent, backtick, square brackets, double quote, angle brackets, tilde, hash, pipe, CR
        /// or LF. It also rejects keys that start with one or more dots followed by a slash. Keys
        /// reach it after NormaliseKey, so any backslashes have already become forward slashes.
        /// </summary>
        protected static readonly Regex KeyValidatorRegex = new Regex(@"^(?!\.+\/)[^\\{}^%`\[\]""<>~#\|\r\n]+$",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// Stores its dependencies, then requires a config with a transfer utility, an S3 client, a
        /// non-null bucket name and a non-blank feed files path, throwing ArgumentNullException
        /// otherwise.
        /// </summary>
        public S3StorageHandler(S3StorageConfig s3StorageConfig, IArchiveManifestGenerator archiveManifestGenerator, IFileExtensionValidator fileExtensionValidator, IFileExtensionValidator archiveFileExtensionValidator, ILogger logger)
        {
            _s3StorageConfig = s3StorageConfig;
            // The null-conditional is needed because this field is assigned before the config null
            // check below.
            _transferUtility = s3StorageConfig?.TransferUtility;
            _archiveManifestGenerator = archiveManifestGenerator;
            _fileExtensionValidator = fileExtensionValidator;
            _archiveFileExtensionValidator = archiveFileExtensionValidator;
            _logger = logger;
            
            if (s3StorageConfig == null)
            {
                throw new ArgumentNullException(nameof(s3StorageConfig), "s3StorageConfig must not be null");
            }
            if (s3StorageConfig.TransferUtility == null)
            {
                throw new ArgumentNullException(nameof(s3StorageConfig.TransferUtility), "TransferUtility must not be null");
            }
            if (s3StorageConfig.TransferUtility.S3Client == null)
            {
                throw new ArgumentNullException(nameof(s3StorageConfig.TransferUtility.S3Client), "TransferUtility.S3Client must not be null");
            }
            // Only null is rejected; an empty bucket name passes this check.
            if (s3StorageConfig.BucketName == null)
            {
                throw new ArgumentNullException(nameof(s3StorageConfig.BucketName),"s3StorageConfig.BucketName must not be null");
            }
            if (string.IsNullOrWhiteSpace(s3StorageConfig.FeedFilesPath))
            {
                throw new ArgumentNullException(nameof(s3StorageConfig.FeedFilesPath), "s3StorageConfig.FeedFilesPath must not be null or empty");
            }
        }
        
        /// <summary>
        /// Writes under the user files prefix after full validation, extension included.
        /// WriteFileNormalised is called with closeStream left true, so the stream it uploads from
        /// is disposed afterwards; when the caller's stream is already seekable, that is the
        /// caller's own stream.
        /// </summary>
        public virtual Task<WriteFileResult> WriteFile(string key, Stream contentStream)
        {
            key = Path.Combine(_s3StorageConfig.UserFilesPath, key);
            key = NormaliseKey(key);
            ValidateKey(key);
            return WriteFileNormalised(key, contentStream);
        }

        /// <summary>
        /// Writes under the feed files prefix without the extension check. With allowOverwrite
        /// false, a key that is already taken is replaced by a numbered variant such as
        /// report(2).zip. After the upload, the same stream is reused to build a manifest when the
        /// file is an archive.
        /// </summary>
        public async Task<WriteFileResult> WriteFeedFile(string key, Stream contentStream, bool allowOverwrite)
        {
            key = Path.Combine(_s3StorageConfig.FeedFilesPath, key);
            key = NormaliseKey(key);

            if (!allowOverwrite)
            {
                key = EnsureUniqueFeedFileKey(key);
            }

            ValidateKey(key, validateExtension: false);
            // The stream must stay seekable and open after the upload because
            // ProcessFeedFileResult rewinds and rereads it; the using block disposes it only once
            // both steps are done.
            using (var seekableStream = AmazonS3Util.MakeStreamSeekable(contentStream))
            {
                var result = await WriteFileNormalised(key, seekableStream, closeStream: false);
                // result.LastWriteTime is the moment the upload finished, so a manifest written
                // before this upload normally fails the freshness check and is regenerated.
                await ProcessFeedFileResult(result, key, seekableStream, result.LastWriteTime);
                return result;
            }
        }

        /// <summary>
        /// Returns the key unchanged if no stored object has exactly that key. Otherwise it returns
        /// folder/name(n)ext, where n is the smallest positive number not already used by a
        /// matching name(n)ext key.
        /// </summary>
        private string EnsureUniqueFeedFileKey(string key)
        {
            var fileName = Path.GetFileNameWithoutExtension(key);
            var extension = Path.GetExtension(key);
            var originalFolder = Path.GetDirectoryName(key);
            var originalPrefix = NormaliseKey(Path.Combine(originalFolder, fileName));
            // Lists every key that starts with folder/name and ends with the extension, so names
            // like report-old.zip are included and count toward the candidate range below.
            var existingFiles = FindFilesNormalised(originalPrefix, extension);
            if (!existingFiles.Any(fi => string.Equals(fi.Key, key)))
            {
                return key;
            }

            // For fileName report and extension .zip, this matches keys ending in report(7).zip
            // and captures 7.
            var r = new Regex($@"{Regex.Escape(fileName)}\((\d+)\){Regex.Escape(extension)}$");
            var numbers = new List<int>();
            foreach (var file in existingFiles)
            {
                var regexMatch = r.Match(file.Key);
                // Keys that do not match, or whose digits do not fit an int, are skipped either by
                // this check or by TryParse.
                if (regexMatch.Groups.Count > 1)
                {
                    if (int.TryParse(regexMatch.Groups[1].Value, out var myNumber))
                    {
                        numbers.Add(myNumber);
                    }
                }
            }

            // The listing contains the original key, which never has the (n) form, so at most
            // Length - 1 numbers are collected and at least one of 1..Length is free; Min
            // therefore always has a value. Example: report.zip, report(1).zip and report(3).zip
            // give the range 1..3 and used numbers {1,3}, so the result is report(2).zip.
            var notUsedNumbers = Enumerable.Range(1, existingFiles.Length).Except(numbers);
            var independentNumber = notUsedNumbers.Min();

            var filePath = $"{originalPrefix}({independentNumber}){extension}";
            return filePath;
        }
        
        /// <summary>
        /// Maps an archive key to its manifest key by swapping the extension for .xml; for example,
        /// feeds/a/data.zip becomes feeds/a/data.xml. Path.GetDirectoryName and Path.Combine may
        /// use the platform separator, so callers pass the result through NormaliseKey.
        /// </summary>
        private static string ComputeFeedManifestKey(string key)
        {
            var folder = Path.GetDirectoryName(key);
            var fileName = Path.GetFileNameWithoutExtension(key);
            return ComputeFeedManifestKey(folder, fileName);
        }

        private static string ComputeFeedManifestKey(string folder, string fileName)
        {
            return Path.Combine(folder, fileName + ".xml");
        }

        /// <summary>
        /// Uploads the stream to the already normalised key, then rewinds it to compute the size
        /// and MD5 hash. The returned DirPath is the folder part of the bucket URL rather than the
        /// key folder, and LastWriteTime is the local UTC time after the upload, not S3's modified
        /// time.
        /// </summary>
        private async Task<WriteFileResult> WriteFileNormalised(string key, Stream contentStream, bool closeStream = true)
        {
            Stream seekableStream = MakeStreamSeekable(contentStream); // Ensure that the stream is seekable, which is required by the S3 client

            // A null UploadLimit means no limit. The length is checked before anything is sent, so
            // a file that is too long never reaches the bucket.
            if (_s3StorageConfig.UploadLimit != null && seekableStream.Length > _s3StorageConfig.UploadLimit)
            {
                throw new ValidationException($"File content is too long. Must be at most {_s3StorageConfig.UploadLimit:N0} bytes");
            }

            // AutoCloseStream false keeps the stream open so it can be hashed after the upload.
            var uploadRequest = new TransferUtilityUploadRequest
            {
                BucketName = _s3StorageConfig.BucketName,
                Key = key,
                InputStream = seekableStream,
                AutoCloseStream = false
            };

            await _transferUtility.UploadAsync(uploadRequest);

            var url = BuildUrlFromKey(key);
            var (dirPath, fileName) = SplitUrlToSegments(url);

            // The upload read the stream to its end, so it is rewound before hashing.
            seekableStream.Seek(0, SeekOrigin.Begin);
            long size = seekableStream.Length;
            string hash = HashHelper.GetMD5Hash(seekableStream);
            // Feed writes pass false so the stream survives for manifest generation.
            if (closeStream)
            {
                seekableStream.Dispose();
            }

            Console.WriteLine("S3Storage handler hashed {0} bytes of {1} to {2}", size, key, hash);
            return new WriteFileResult(dirPath, fileName, size, hash, DateTime.UtcNow);
        }

        /// <summary>
        /// Wraps only streams that cannot seek; a seekable stream is returned as it is, keeping its
        /// current position.
        /// </summary>
        private Stream MakeStreamSeekable(Stream stream)
        {
            return !stream.CanSeek ? AmazonS3Util.MakeStreamSeekable(stream) : stream;
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream and goes through the user-file WriteFile path, so
        /// prefixing and validation are the same.
        /// </summary>
        public async Task<WriteFileResult> WriteFile(string key, byte[] content)
        {
            using (Stream contentStream = new MemoryStream(content))
            {
                return await WriteFile(key, contentStream);
            }
        }

        /// <summary>
        /// Checks the user files area. The key is fully validated first, so a disallowed extension
        /// throws instead of returning false.
        /// </summary>
        public Task<bool> UserFileExists(string key)
        {
            key = Path.Combine(_s3StorageConfig.UserFilesPath, key);
            key = NormaliseKey(key);
            ValidateKey(key);
            return FileExistsNormalised(key);
        }

        /// <summary>
        /// Unlike UserFileExists, the feed key is only normalised, not checked by ValidateKey.
        /// </summary>
        public Task<bool> FeedFileExists(string key)
        {
            key = Path.Combine(_s3StorageConfig.FeedFilesPath, key);
            key = NormaliseKey(key);
            return FileExistsNormalised(key);
        }

        /// <summary>
        /// Uses a metadata request, so no content is downloaded; a successful response means the
        /// object exists.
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
            catch (AmazonS3Exception ex)
            {
                // Only a 404 means the object is absent; any other S3 error is logged and rethrown
                // to the caller.
                if (ex.StatusCode == HttpStatusCode.NotFound)
                {
                    return false;
                }

                _logger.Error("Error checking if file exists: {0}", ex.Message);
                throw;
            }

            return true;
        }

        /// <summary>
        /// Returns the open S3 response stream for a validated user file; the caller reads it and
        /// disposes it.
        /// </summary>
        public Task<Stream> ReadUserFileStream(string key)
        {
            key = Path.Combine(_s3StorageConfig.UserFilesPath, key);
            key = NormaliseKey(key);
            ValidateKey(key);

            return ReadFileStreamNormalised(key);
        }

        /// <summary>
        /// Keeps only the content stream from the object response.
        /// </summary>
        private async Task<Stream> ReadFileStreamNormalised(string key)
        {
            var res = await ReadFileNormalised(key);
            return res.ResponseStream;
        }

        /// <summary>
        /// Returns the whole GetObjectResponse so callers can also read LastModified; the caller
        /// owns disposing it.
        /// </summary>
        private async Task<GetObjectResponse> ReadFileNormalised(string key)
        {
            var request = new GetObjectRequest
            {
                BucketName = _s3StorageConfig.BucketName,
                Key = key
            };

            var res = await _transferUtility.S3Client.GetObjectAsync(request);

            // A 404 status becomes FileNotFoundException and a 403 becomes ValidationException,
            // and both are logged with the key.
            if (res.HttpStatusCode == HttpStatusCode.NotFound)
            {
                _logger.Error("Error getting file stream: {0}, response code: {1}", key, res.HttpStatusCode);
                throw new FileNotFoundException($@"File does not exist in S3: '{key}'.");
            }

            if (res.HttpStatusCode == HttpStatusCode.Forbidden)
            {
                _logger.Error("Error getting file stream: {0}, response code: {1}", key, res.HttpStatusCode);
                throw new ValidationException($@"Error reading file from S3: '{key}'.");
            }
            return res;
        }

        /// <summary>
        /// Both keys are resolved in the user files area and fully validated before anything is
        /// read.
        /// </summary>
        public Task MoveOrRenameFile(string currentKey, string newKey, bool allowOverwriting = false)
        {
            currentKey = Path.Combine(_s3StorageConfig.UserFilesPath, currentKey);
            currentKey = NormaliseKey(currentKey);
            ValidateKey(currentKey);
            newKey = Path.Combine(_s3StorageConfig.UserFilesPath, newKey);
            newKey = NormaliseKey(newKey);
            ValidateKey(newKey);
            return MoveOrRenameFileNormalised(currentKey, newKey, allowOverwriting);
        }

        /// <summary>
        /// Moves a file by copying it and then deleting the source within the bucket. Because the
        /// copy comes first, a failed copy leaves the source in place. The source must exist,
        /// otherwise FileNotFoundException is thrown.
        /// </summary>
        private async Task MoveOrRenameFileNormalised(string currentKey, string newKey, bool allowOverwriting = false)
        {
            var destExists = await FileExistsNormalised(currentKey);
            if (!destExists)
            {
                _logger.Error("File does not exist in S3: '{0}'.", currentKey);
                throw new FileNotFoundException($@"File does not exist in S3: '{currentKey}'.");
            }

            // With allowOverwriting true, the short-circuit skips the destination lookup entirely;
            // otherwise an existing destination throws FileAlreadyExistsException.
            var fileAlreadyExists = !allowOverwriting && await FileExistsNormalised(newKey);
            if (fileAlreadyExists)
            {
                _logger.Error("Destination file already exists in S3: '{0}'.", newKey);
                throw new FileAlreadyExistsException($"Destination file already exists in S3: '{newKey}'");
            }

            await _transferUtility.S3Client.CopyObjectAsync(new CopyObjectRequest
            {
                SourceBucket = _s3StorageConfig.BucketName,
                DestinationBucket = _s3StorageConfig.BucketName,
                SourceKey = currentKey,
                DestinationKey = newKey,
            });

            // The source is removed only after the copy request has completed.
            await _transferUtility.S3Client.DeleteObjectAsync(new DeleteObjectRequest
            {
                BucketName = _s3StorageConfig.BucketName,
                Key = currentKey
            });
        }
        
        /// <summary>
        /// Deletes a user file after full validation, extension included; a missing file throws
        /// ValidationException.
        /// </summary>
        public Task DeleteFile(string key)
        {
            key = Path.Combine(_s3StorageConfig.UserFilesPath, key);
            key = NormaliseKey(key);
            ValidateKey(key);
            return DeleteFileNormalised(key);
        }
        /// <summary>
        /// Deletes a feed file without the extension check. The main file must exist; otherwise
        /// DeleteFileNormalised throws ValidationException and the manifest step never runs.
        /// </summary>
        public async Task DeleteFeedFile(string key)
        {
            key = Path.Combine(_s3StorageConfig.FeedFilesPath, key);
            key = NormaliseKey(key);
            ValidateKey(key, validateExtension: false);
            await DeleteFileNormalised(key);
            // The archive check runs after the main delete. If the manifest does not exist,
            // there is nothing more to delete.
            var isArchive = _archiveFileExtensionValidator.ValidateFile(key);
            if (isArchive)
            {
                // Computed from the full key, so feeds/a/data.zip gives feeds/a/data.xml, the same
                // key GenerateArchiveManifest writes to.
                var manifestKey = ComputeFeedManifestKey(key);
                manifestKey = NormaliseKey(manifestKey);
                if (await FileExistsNormalised(manifestKey))
                {
                    await DeleteFileNormalised(manifestKey); // Remove the manifest
                }
            }
        }

        /// <summary>
        /// Checks for the object first, so deleting a missing key is reported as
        /// ValidationException.
        /// </summary>
        private async Task DeleteFileNormalised(string key)
        {
            var destExists = await FileExistsNormalised(key);
            if (!destExists)
            {
                _logger.Error("File does not exist in S3: '{0}'.", key);
                throw new ValidationException($@"File does not exist in S3: '{key}'.");
            }

            await _transferUtility.S3Client.DeleteObjectAsync(new DeleteObjectRequest
            {
                BucketName = _s3StorageConfig.BucketName,
                Key = key
            });
        }

        /// <summary>
        /// Searches the user files area with results newest first. FindFilesNormalised blocks on S3
        /// calls, and Task.Run runs it on the thread pool instead of the calling thread.
        /// </summary>
        public async Task<FileInformation[]> FindFiles(string pathPrefix, string pathSuffix)
        {
            pathPrefix = Path.Combine(_s3StorageConfig.UserFilesPath, pathPrefix);
            pathPrefix = NormaliseKey(pathPrefix);
            // The suffix is normalised too, so any backslashes in it become forward slashes like
            // the stored keys.
            pathSuffix = NormaliseKey(pathSuffix);

            return await Task.Run(() => FindFilesNormalised(pathPrefix, pathSuffix));
        }

        /// <summary>
        /// Searches the feed area synchronously on the calling thread and returns a completed task.
        /// The results are re-sorted by key in ascending order, replacing the newest-first order.
        /// </summary>
        public Task<FileInformation[]> FindFeedFiles(string pathPrefix, string pathSuffix)
        {
            pathPrefix = Path.Combine(_s3StorageConfig.FeedFilesPath, pathPrefix);
            pathPrefix = NormaliseKey(pathPrefix);
            pathSuffix = NormaliseKey(pathSuffix);

            return Task.FromResult(FindFilesNormalised(pathPrefix, pathSuffix).OrderBy(fi => fi.Key).ToArray());
        }

        /// <summary>
        /// Reads a feed file without ValidateKey and computes its size and MD5 from the content.
        /// For archives it attaches a manifest result, using S3's LastModified as the archive time.
        /// </summary>
        public async Task<WriteFileResult> ReadFeedFile(string key)
        {
            var fullPath = Path.Combine(_s3StorageConfig.FeedFilesPath, key);
            fullPath = NormaliseKey(fullPath);

            var objectResponse = await ReadFileNormalised(fullPath);
            using (var seekableStream = AmazonS3Util.MakeStreamSeekable(objectResponse.ResponseStream)) // This will come from S3 unseekable, so ensure that it's seekable before proceeding
            {
                var manifest = ComputeManifest(seekableStream);
                
                // Unlike in WriteFileNormalised, DirPath here is the key's folder from
                // Path.GetDirectoryName rather than a URL, and LastWriteTime is S3's LastModified.
                var result = new WriteFileResult(Path.GetDirectoryName(fullPath), Path.GetFileName(fullPath), manifest.SizeBytes, manifest.Md5Hash, objectResponse.LastModified);
                // ComputeManifest has read the stream to its end; GenerateArchiveManifest rewinds
                // it itself before generating a new manifest.
                await ProcessFeedFileResult(result, fullPath, seekableStream, objectResponse.LastModified);
                return result;
            }
        }

        /// <summary>
        /// Only files whose FileName passes the archive extension validator get a ManifestResult;
        /// for other files it stays null.
        /// </summary>
        private async Task ProcessFeedFileResult(WriteFileResult result, string key, Stream seekableStream, DateTime lastModified)
        {
            if (_archiveFileExtensionValidator.ValidateFile(result.FileName))
            {
                result.ManifestResult = await GenerateArchiveManifest(key, seekableStream, lastModified);
            }
        }

        /// <summary>
        /// Returns a manifest for the archive whose full key is passed as fileName. An existing
        /// manifest is reused when the archive's time is strictly earlier than the manifest's
        /// LastModified and parsing it does not report ManifestError. Otherwise the archive is read
        /// again, a new manifest is generated and, if one was created, it is uploaded beside the
        /// archive.
        /// </summary>
        private async Task<ArchiveManifestResult> GenerateArchiveManifest(string fileName, Stream seekableStream, DateTime fileLastWriteTime)
        {
            // The manifest is placed beside the archive, in the same folder as its full key.
            var manifestKey = ComputeFeedManifestKey(fileName);
            manifestKey = NormaliseKey(manifestKey);
            if (await FileExistsNormalised(manifestKey))
            {
                using (var manifestResponse = await ReadFileNormalised(manifestKey))
                {
                    // Both times are compared in UTC; equal times count as stale and lead to
                    // regeneration.
                    if (fileLastWriteTime.ToUniversalTime() < manifestResponse.LastModified.ToUniversalTime())
                    {
                        // The manifest file currently exists and the file hasn't changed since it was created
                        // so assume that the file hasn't changed and parse the current manifest
                        var manifestResult = _archiveManifestGenerator.ParseExistingManifest(manifestResponse.ResponseStream);
                        // A manifest that fails to parse falls through to regeneration instead of
                        // being returned.
                        if (manifestResult.Status != ManifestStatus.ManifestError)
                        {
                            return manifestResult;
                        }
                    }
                }
            }

            // The stream may already have been read to its end by the upload hash or by
            // ComputeManifest, so it is rewound first.
            seekableStream.Seek(0, SeekOrigin.Begin);
            var result = _archiveManifestGenerator.GenerateFeedManifestForStream(seekableStream, fileLastWriteTime);
            // Only a created manifest with content is stored; any other status is still returned
            // to the caller without an upload.
            if (result.Status == ManifestStatus.ManifestCreated && result.CreatedManifest != null)
            {
                using (var ms = new MemoryStream())
                {
                    CreateArchiveManifestStream(result.CreatedManifest, ms);
                    // The manifest bytes are written with the MemoryStream position at the end.
                    // WriteFileNormalised does not rewind before uploading, so rewind here.
                    ms.Seek(0, SeekOrigin.Begin);
                    // Goes through the normal write path, so UploadLimit also applies to the
                    // manifest and the MemoryStream is disposed there.
                    await WriteFileNormalised(manifestKey, ms);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the manifest as a tab-indented XML document with a files root and one file
        /// element per entry. Each file element holds the entry's file name as text, a Size
        /// attribute, and a Timestamp attribute in round-trip O format only when the entry has one.
        /// </summary>
        private static void CreateArchiveManifestStream(ArchiveManifest manifest, MemoryStream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            // XmlWriterSettings.CloseOutput defaults to false, so disposing the writer leaves the
            // MemoryStream open for the upload.
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("files");
                foreach (var feedFileInfo in manifest.Entries)
                {
                    writer.WriteStartElement("file");
                    if (feedFileInfo.Timestamp != null)
                    {
                        writer.WriteAttributeString("Timestamp", feedFileInfo.Timestamp.Value.ToString("O"));
                    }
                    writer.WriteAttributeString("Size", feedFileInfo.Size.ToString());
                    writer.WriteString(feedFileInfo.FileName);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.Flush();
            }
        }

        /// <summary>
        /// Returns the raw content stream of a feed file; the key is normalised but not validated.
        /// </summary>
        public async Task<Stream> ReadFeedFileStream(string key)
        {
            var fullPath = Path.Combine(_s3StorageConfig.FeedFilesPath, key);
            fullPath = NormaliseKey(fullPath);
            return await ReadFileStreamNormalised(fullPath);
        }

        public async Task<Stream> ReadFeedFileArchiveManifestStream(string key)
        {
            // The manifest key is computed from the relative key, so it keeps the archive's
            // subfolder, where GenerateArchiveManifest writes it.
            var manifestKey = ComputeFeedManifestKey(key);
            var fullPath = Path.Combine(_s3StorageConfig.FeedFilesPath, manifestKey);
            fullPath = NormaliseKey(fullPath);
            
            return await ReadFileStreamNormalised(fullPath);
        }

        /// <summary>
        /// Lists the matching objects and maps each one to a FileInformation holding its full key,
        /// its last path segment as Name, its size and its modified time in UTC.
        /// </summary>
        private FileInformation[] FindFilesNormalised(string pathPrefix, string pathSuffix)
        {
            // Sorting consumes the lazy listing completely, so all pages are fetched here and
            // ordered newest first.
            var s3Objects = IterativeFindFilesNormalised(pathPrefix, pathSuffix).OrderByDescending(o => o.LastModified);
            return s3Objects
                .Select(s3Object =>
                {
                    var fileInfo = new FileInformation();
                    fileInfo.Key = s3Object.Key;
                    // Splits on either kind of slash, so feeds/a/b.zip gives the Name b.zip.
                    fileInfo.Name = s3Object.Key.Replace('/', '\\').Split('\\').Last();
                    fileInfo.Length = s3Object.Size;
                    fileInfo.LastModifiedUtc = s3Object.LastModified.ToUniversalTime();
                    return fileInfo;
                })
                .ToArray();
        }

        /// <summary>
        /// Lazily pages through ListObjectsV2 under the prefix and yields the objects whose key
        /// ends with pathSuffix. The suffix is filtered here rather than by S3, so every object
        /// under the prefix is listed; an empty suffix keeps them all.
        /// </summary>
        private IEnumerable<S3Object> IterativeFindFilesNormalised(string pathPrefix, string pathSuffix)
        {
            var request = new ListObjectsV2Request
            {
                Prefix = pathPrefix,
                BucketName = _s3StorageConfig.BucketName,
            };

            ListObjectsV2Response response;
            do
            {
                // .Result blocks the current thread until each page arrives; FindFiles calls this
                // through Task.Run, while FindFeedFiles calls it on its own caller's thread.
                response = _transferUtility.S3Client.ListObjectsV2Async(request).Result;
                foreach (var s3Object in response.S3Objects)
                {
                    if (!s3Object.Key.EndsWith(pathSuffix))
                    {
                        continue;
                    }

                    yield return s3Object;
                }

                // The continuation token makes the next request resume where this page stopped;
                // the loop ends once a page is not truncated.
                request.ContinuationToken = response.NextContinuationToken;
            } while (response.IsTruncated);
        }

        /// <summary>
        /// Copies within the user files area after fully validating both keys.
        /// </summary>
        public Task CopyFile(string srcKey, string destKey)
        {
            srcKey = Path.Combine(_s3StorageConfig.UserFilesPath, srcKey);
            srcKey = NormaliseKey(srcKey);
            ValidateKey(srcKey);
            destKey = Path.Combine(_s3StorageConfig.UserFilesPath, destKey);
            destKey = NormaliseKey(destKey);
            ValidateKey(destKey);
            return CopyFileNormalised(srcKey, destKey);
        }

        /// <summary>
        /// Copies without overwriting: a missing source or an existing destination throws
        /// ValidationException before any copy is made.
        /// </summary>
        private async Task CopyFileNormalised(string srcKey, string destKey)
        {
            var srcFileExists = await FileExistsNormalised(srcKey);

            if (!srcFileExists)
            {
                _logger.Error("File does not exist in S3: '{0}'.", srcKey);
                throw new ValidationException($@"File does not exist in S3: '{srcKey}'.");
            }

            var destFileExists = await FileExistsNormalised(destKey);

            if (destFileExists)
            {
                _logger.Error("A file with the new name already exists in S3: '{0}'.", destKey);
                throw new ValidationException($"A file with the new name already exists in S3: \"{destKey}\"");
            }

            await _transferUtility.S3Client.CopyObjectAsync(new CopyObjectRequest() // Copy the original file to the new location
            {
                SourceBucket = _s3StorageConfig.BucketName,
                DestinationBucket = _s3StorageConfig.BucketName,
                SourceKey = srcKey,
                DestinationKey = destKey,
            });
        }

        /// <summary>
        /// Passes the raw relative keys on; prefixing, normalising and validation all happen inside
        /// CopyFile.
        /// </summary>
        public Task<bool> TryCopyFile(string srcKey, string destKey)
        {
            return TryCopyFileNormalised(srcKey, destKey);
        }

        private async Task<bool> TryCopyFileNormalised(string srcKey, string destKey)
        {
            try
            {
                await CopyFile(srcKey, destKey);
                return true;
            }
            catch
            {
                // Every exception turns into false, including a missing source, an existing
                // destination, an invalid key or an S3 error.
                return false;
            }
        }

        /// <summary>
        /// Returns the size and MD5 of a validated user file, computed by downloading its whole
        /// content.
        /// </summary>
        public async Task<FileManifest> ComputeFileManifest(string fileKey)
        {
            fileKey = Path.Combine(_s3StorageConfig.UserFilesPath, fileKey);
            fileKey = NormaliseKey(fileKey);
            ValidateKey(fileKey);
            return await ComputeFileManifestNormalised(fileKey);
        }

        /// <summary>
        /// Reads a feed file's metadata with one request and no validation of the key. A 404 status
        /// gives FileNotFoundException and a 403 gives ValidationException.
        /// </summary>
        public async Task<Storage.Utilities.FileMetadata> GetFeedFileMetadata(string feedName)
        {
            var fullPath = Path.Combine(_s3StorageConfig.FeedFilesPath, feedName);
            fullPath = NormaliseKey(fullPath);

            var response = await _transferUtility.S3Client.GetObjectMetadataAsync(new GetObjectMetadataRequest
            {
                BucketName = _s3StorageConfig.BucketName,
                Key = fullPath

            });

            if (response.HttpStatusCode == HttpStatusCode.NotFound)
            {
                _logger.Error("File does not exist in S3: '{0}'.", fullPath);
                throw new FileNotFoundException($@"File does not exist in S3: '{fullPath}'.");
            }

            if (response.HttpStatusCode == HttpStatusCode.Forbidden)
            {
                _logger.Error("Error reading file from S3: '{0}'.", fullPath);
                throw new ValidationException($@"Error reading file from S3: '{fullPath}'.");
            }

            // This is the Storage.Utilities FileMetadata type, and its values come straight from
            // the S3 response.
            return new Utilities.FileMetadata
            {
                LastModified = response.LastModified,
                Length = response.ContentLength,
                ETag = response.ETag
            };
        }

        /// <summary>
        /// Checks that the feed file exists, then returns a time-limited GET link for it.
        /// </summary>
        public async Task<Uri> GetFeedPresignedDownloadUrl(string key)
        {
            var fullPath = Path.Combine(_s3StorageConfig.FeedFilesPath, key);
            fullPath = NormaliseKey(fullPath);
            ValidateKey(fullPath, validateExtension: false);
            if (!await FileExistsNormalised(fullPath))
            {
                _logger.Error("File does not exist in S3: '{0}'.", fullPath);
                throw new FileNotFoundException($@"File does not exist in S3: '{fullPath}'.");
            }
            return await GetPresignedDownloadUrlNormalised(fullPath);
        }

        /// <summary>
        /// Always true for this handler, so callers may use GetFeedPresignedDownloadUrl.
        /// </summary>
        public bool SupportsPresignedUrls()
        {
            return true;
        }

        /// <summary>
        /// Signs a GET request that expires S3AppDownloadableContentPresignedUrlExpiryMinutes after
        /// now; for example, 60 gives one hour. An empty or non-absolute result is logged and
        /// thrown as ValidationException.
        /// </summary>
        private async Task<Uri> GetPresignedDownloadUrlNormalised(string fullPath)
        {
            var request = new GetPreSignedUrlRequest
            {
                BucketName = _s3StorageConfig.BucketName,
                Key = fullPath,
                Expires = DateTime.UtcNow.AddMinutes(_s3StorageConfig.S3AppDownloadableContentPresignedUrlExpiryMinutes),
                Verb = HttpVerb.GET
            };

            var presignedUrl = await _transferUtility.S3Client.GetPreSignedURLAsync(request);

            if (string.IsNullOrEmpty(presignedUrl))
            {
                _logger.Error("Failed to generate presigned URL for file: '{0}'.", fullPath);
                throw new ValidationException($"Failed to generate presigned URL for file: '{fullPath}'.");
            }
            if (!Uri.TryCreate(presignedUrl, UriKind.Absolute, out var presignedDownloadUrl))
            {
                _logger.Error("Invalid presigned URL generated for file: '{0}'.", fullPath);
                throw new ValidationException($"Invalid presigned URL generated for file: '{fullPath}'.");
            }
            return presignedDownloadUrl;
        }

        /// <summary>
        /// Requires the file to exist, then reads it fully into a seekable stream for
        /// ComputeManifest.
        /// </summary>
        private async Task<FileManifest> ComputeFileManifestNormalised(string fileKey)
        {
            var fileExists = await FileExistsNormalised(fileKey);

            if (!fileExists)
            {
                _logger.Error("File does not exist in S3: '{0}'.", fileKey);
                throw new ValidationException($@"File does not exist in S3: '{fileKey}'.");
            }

            var seekableStream = AmazonS3Util.MakeStreamSeekable(await ReadFileStreamNormalised(fileKey));

            return ComputeManifest(seekableStream);
        }

        /// <summary>
        /// Size is the stream's Length, and the hash comes from HashHelper.GetMD5Hash reading the
        /// stream.
        /// </summary>
        private FileManifest ComputeManifest(Stream stream)
        {
            long size = stream.Length;
            string md5String = HashHelper.GetMD5Hash(stream);
            return new FileManifest { SizeBytes = size, Md5Hash = md5String };
        }
        
        /// <summary>
        /// Resolves the key with PathValidator's traversal check; a null result means the path
        /// would leave its root and becomes ArgumentException. Backslashes are then turned into the
        /// forward slashes used in keys here. The method is virtual so subclasses can change the
        /// rule.
        /// </summary>
        protected virtual string NormaliseKey(string key)
        {
            var result = PathValidator.ResolvePathStringWithTraversalCheck(key);
            if(result == null)
            {
                _logger.Error("Invalid file path: Path would escape out of directory: '{0}'", key);
                throw new ArgumentException($"File path would escape out of directory: \"{key}\"", nameof(key));
            }
            return result.Replace('\\', '/'); // Replace backslashes with forward slashes
        }

        /// <summary>
        /// Throws ValidationException when KeyValidatorRegex rejects the key. Then, if
        /// validateExtension is true, it throws InvalidFileExtensionException when the extension
        /// validator rejects the key. Feed methods that validate pass false, so they allow any
        /// extension.
        /// </summary>
        protected virtual void ValidateKey(string key, bool validateExtension = true)
        {
            if (!KeyValidatorRegex.IsMatch(key))
            {
                _logger.Error("Invalid file name '{0}'. Name contains invalid characters.", key);
                throw new ValidationException($"File name contains invalid characters.");
            }
            if (validateExtension && !_fileExtensionValidator.ValidateFile(key))
            {
                _logger.Error("File extension is not allowed: '{0}'.", key);
                throw new InvalidFileExtensionException($"File extension is not allowed: \"{key}\".");
            }
        }

        /// <summary>
        /// Builds the virtual-hosted-style object URL, trimming leading slashes so the key does not
        /// create a double slash. In this handler it supplies WriteFileNormalised's DirPath and
        /// FileName.
        /// </summary>
        protected virtual string BuildUrlFromKey(string key)
        {
            return $"https://{_s3StorageConfig.BucketName}.s3.amazonaws.com/{key.TrimStart('/')}";
        }

        /// <summary>
        /// Splits at the last slash: the final segment is the file name, and the rest, joined
        /// again, is the directory. A string without slashes gives an empty directory.
        /// </summary>
        private (string, string) SplitUrlToSegments(string url)
        {
            var segments = url.Split('/');
            var fileName = segments[segments.Length - 1];
            var dirPath = string.Join("/", segments.Take(segments.Length - 1));
            return (dirPath, fileName);
        }
    }

    /// <summary>
    /// Result of a write or a feed read, giving the file's location, size, MD5, time and, for feed
    /// archives, the manifest result. DirPath is a bucket URL folder when built by
    /// WriteFileNormalised and a key folder when built by ReadFeedFile.
    /// </summary>
    public class WriteFileResult
    {
        public WriteFileResult(string dirPath, string fileName, long size, string md5, DateTime lastWriteTime)
        {
            DirPath = dirPath;
            FileName = fileName;
            Size = size;
            Md5 = md5;
            LastWriteTime = lastWriteTime;
        }
        public string DirPath { get; set; }
        public string FileName { get; set; }
        public long Size { get; set; }
        public string Md5 { get; set; }
        public DateTime LastWriteTime { get; set; }
        /// <summary>
        /// Set only by ProcessFeedFileResult for archive feed files, and null otherwise.
        /// </summary>
        public ArchiveManifestResult ManifestResult { get; set; }
    }
}
