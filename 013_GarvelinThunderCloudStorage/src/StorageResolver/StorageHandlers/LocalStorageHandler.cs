/*
 * Stores user files and feed files on the local disk, under two root directories taken from the
 * config. Every public call turns a caller's key into a path under one of those roots and rejects
 * traversal first, then reads, writes, copies, moves, deletes or lists the file. Feed writes and
 * reads pass through ProcessFeedFileResult. When a feed file has an archive extension, it asks the
 * manifest generator whether an XML manifest beside the archive should be rebuilt, and writes it
 * if so. Integrity data comes from MD5 over the file bytes. Paths and file times on disk are the
 * only state shared between calls.
 */
using Garvelin.ThunderCloud.Storage.Archives;
using Garvelin.ThunderCloud.Storage.Exceptions;
using Garvelin.ThunderCloud.Storage.StorageResolver.Config;
using Garvelin.ThunderCloud.Storage.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
// ReSharper disable MethodHasAsyncOverload

namespace Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers
{
    /// <summary>
    /// Implements IStorageHandler over the local file system, so it has no presigned URLs. Every
    /// operation is synchronous file I/O wrapped in completed tasks.
    /// </summary>
    public class LocalStorageHandler : IStorageHandler
    {
        /// <summary>
        /// Supplies UserFilesRootDir and FeedFilesRootDir, the two roots that every resolved key is
        /// joined to.
        /// </summary>
        private readonly LocalStorageConfig _config;
        private readonly IArchiveManifestGenerator _archiveManifestGenerator;
        /// <summary>
        /// Checks user-file names before they are written. Feed writes skip this check.
        /// </summary>
        private readonly IFileExtensionValidator _fileExtensionValidator;
        /// <summary>
        /// Decides whether a feed file counts as an archive. Only archives get an XML manifest
        /// written, refreshed or deleted next to them.
        /// </summary>
        private readonly IFileExtensionValidator _archiveFileExtensionValidator;

        public LocalStorageHandler(LocalStorageConfig config, IArchiveManifestGenerator archiveManifestGenerator, IFileExtensionValidator fileExtensionValidator, IFileExtensionValidator archiveFileExtensionValidator)
        {
            _config = config;
            _archiveManifestGenerator = archiveManifestGenerator;
            _fileExtensionValidator = fileExtensionValidator;
            _archiveFileExtensionValidator = archiveFileExtensionValidator;
        }

        protected virtual string ResolveUserFilePathFromName(string path)
        {
            // A null result means the key failed the traversal check. Callers map that to false,
            // an empty result or an exception, each in its own way.
            string? resolvedPath = PathValidator.ResolvePathStringWithTraversalCheck(path);
            if (resolvedPath == null)
            {
                return null;
            }
            // The validated relative path is joined to the user root. For example, key "a/b.txt"
            // under root "/data/users" resolves to "/data/users/a/b.txt".
            return Path.Combine(_config.UserFilesRootDir, resolvedPath);
        }

        /// <summary>
        /// Same as ResolveUserFilePathFromName, but rooted at FeedFilesRootDir, so feed keys and
        /// user keys never share a directory tree.
        /// </summary>
        protected virtual string? ResolveFeedPathFromFileName(string path)
        {
            string? resolvedPath = PathValidator.ResolvePathStringWithTraversalCheck(path);
            if (resolvedPath == null)
            {
                return null;
            }
            return Path.Combine(_config.FeedFilesRootDir, resolvedPath);
        }

        public virtual async Task<WriteFileResult> WriteFile(string key, byte[] content)
        {
            // Wraps the byte array so both overloads share one write path; the memory stream is
            // disposed after the awaited write completes.
            using (MemoryStream memoryStream = new MemoryStream(content))
            {
                return await WriteFile(key, memoryStream);
            }
        }

        public virtual async Task<WriteFileResult> WriteFile(string key, Stream contentStream)
        {
            string? filePath = ResolveUserFilePathFromName(key);
            if (filePath == null)
            {
                throw new ArgumentException($"Invalid file key provided: \"{key}\"", nameof(key));
            }
            // User writes keep extension validation on, so a disallowed extension raises
            // ValidationException.
            return await WriteFileInternal(filePath, contentStream);
        }

        public virtual async Task<WriteFileResult> WriteFeedFile(string key, Stream contentStream, bool allowOverwrite)
        {
            string? filePath = ResolveFeedPathFromFileName(key);
            if (filePath == null)
            {
                throw new ArgumentException($"Invalid file key provided: \"{key}\"", nameof(key));
            }
            if (!allowOverwrite)
            {
                // With overwriting off, an existing name is not replaced; the write goes to the
                // next free numbered name instead.
                filePath = EnsureUniqueFileName(filePath);
            }
            WriteFileResult result;
            try
            {
                // Extension validation is turned off for feeds, so any feed file name can be
                // stored.
                result = await WriteFileInternal(filePath, contentStream, false);
            }
            catch (IOException ioException) when (ioException.Message.Contains("used by another process"))
            {
                throw new FileLoadException("The feed could not be saved because the file is currently open (probably being downloaded).");
            }
            // Runs after a successful write, so a freshly stored archive gets its manifest before
            // the result is returned.
            ProcessFeedFileResult(result);
            return result;
        }

        /// <summary>
        /// The counter keeps the original base name rather than stacking suffixes. If "feed.zip"
        /// and "feed(1).zip" exist, the first free name is "feed(2).zip".
        /// </summary>
        private string EnsureUniqueFileName(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath)!;
            string nameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);
            string uniquePath = filePath;
            int counter = 1;
            while (File.Exists(uniquePath))
            {
                uniquePath = Path.Combine(directory, $"{nameWithoutExtension}({counter++}){extension}");
            }
            return uniquePath;
        }

        private void ProcessFeedFileResult(WriteFileResult result)
        {
            // Rebuilds the full path from the result, which holds the final file name, including
            // any numbered suffix chosen by EnsureUniqueFileName.
            string filePath = Path.Combine(result.DirPath, result.FileName);
            if (_archiveFileExtensionValidator.ValidateFile(filePath))
            {
                string manifestFilePath = ComputeManifestFilePath(filePath);
                // Non-archive feeds leave ManifestResult unset on the result.
                result.ManifestResult = GenerateArchiveManifest(filePath, manifestFilePath);
            }
        }

        private ArchiveManifestResult GenerateArchiveManifest(string filePath, string manifestFilePath)
        {
            var filelastWriteTimeUtc = new FileInfo(filePath).LastWriteTime;
            // DateTime.MinValue stands for "no manifest on disk", so the generator sees the
            // archive as newer than any manifest.
            var manifestLastWriteTimeUtc = DateTime.MinValue;
            if (File.Exists(manifestFilePath))
            {
                manifestLastWriteTimeUtc = new FileInfo(manifestFilePath).LastWriteTime;
            }
            // The generator compares the two times and reports a status. Only ManifestCreated with
            // a non-null manifest leads to a write below; other statuses leave the existing XML as
            // it is.
            ArchiveManifestResult result = _archiveManifestGenerator.GenerateFeedManifestForFile(filePath, filelastWriteTimeUtc, manifestLastWriteTimeUtc);
            if (result.Status == ManifestStatus.ManifestCreated && result.CreatedManifest != null)
            {
                WriteArchiveManifest(manifestFilePath, result.CreatedManifest);
            }
            return result;
        }

        private static void WriteArchiveManifest(string manifestFilePath, ArchiveManifest manifest)
        {
            // Deleting first lets the new XML fully replace the old file instead of being written
            // over it.
            if (File.Exists(manifestFilePath))
            {
                File.Delete(manifestFilePath);
            }
            var settings = new System.Xml.XmlWriterSettings
            {
                Indent = true,
                IndentChars = "\t"
            };
            using (var xmlWriter = System.Xml.XmlWriter.Create(manifestFilePath, settings))
            {
                // Produces a root "files" element with one "file" child per entry. The file name
                // is the element text, and an optional Timestamp attribute uses the round-trip "O"
                // format.
                xmlWriter.WriteStartElement("files");
                foreach (var entry in manifest.Entries)
                {
                    xmlWriter.WriteStartElement("file");
                    // Entries without a timestamp get no attribute at all, rather than an empty
                    // one.
                    if (entry.Timestamp != null)
                    {
                        xmlWriter.WriteAttributeString("Timestamp", entry.Timestamp.Value.ToString("O"));
                    }
                    xmlWriter.WriteString(entry.FileName);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
            }
        }

        /// <summary>
        ///     Write file with content
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="contentStream"></param>
        /// <param name="validateExtension"></param>
        /// <returns></returns>
        private async Task<WriteFileResult> WriteFileInternal(string filePath, Stream contentStream, bool validateExtension = true)
        {
            // Missing parent directories are created, so keys with new subfolders can be written
            // without setup.
            var directory = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directory!))
            {
                Directory.CreateDirectory(directory!);
            }
            if (validateExtension && !_fileExtensionValidator.ValidateFile(filePath))
            {
                throw new ValidationException($"Filename does not pass validation checks: \"{Path.GetFileName(filePath)}\".");
            }
            long fileLengthBytes;
            string contentHash;

            // A stream that is already seekable is used as-is, so this using block also disposes
            // the caller's stream when the write finishes.
            using (var seekableStream = await CreateSeekableStream(contentStream))
            {
                // File.Create truncates any existing file, so user writes always overwrite.
                using (var writeStream = File.Create(filePath))
                {
                    await seekableStream.CopyToAsync(writeStream);
                    writeStream.Close();
                }

                // CopyToAsync leaves the position at the end. Rewinding lets the MD5 hash read the
                // content from the start instead of hashing nothing.
                seekableStream.Seek(0, SeekOrigin.Begin);
                fileLengthBytes = seekableStream.Length;
                contentHash = HashHelper.GetMD5Hash(seekableStream);
            }
            var timeStamp = DateTime.UtcNow;
            // The file's write time is set to the same UTC instant returned in the result, so
            // callers and later reads of the file time agree.
            File.SetLastWriteTimeUtc(filePath, timeStamp);
            return new WriteFileResult(Path.GetDirectoryName(filePath)!, Path.GetFileName(filePath), fileLengthBytes, contentHash, timeStamp);
        }

        /// <summary>
        /// Buffers a non-seekable stream fully in memory so it can be read twice, once for the copy
        /// and once for the hash. Large uploads therefore cost their full size in RAM.
        /// </summary>
        private async Task<Stream> CreateSeekableStream(Stream contentStream)
        {
            if (contentStream.CanSeek)
            {
                return contentStream;
            }
            var seekableStream = new MemoryStream();
            await contentStream.CopyToAsync(seekableStream);
            // Reset so the following copy starts at the first buffered byte.
            seekableStream.Position = 0;
            return seekableStream;
        }


        public Task<bool> UserFileExists(string key)
        {
            var filePath = ResolveUserFilePathFromName(key);
            if (filePath == null)
            {
                // An invalid key is reported as "does not exist" rather than as an error.
                return Task.FromResult(false);
            }
            return Task.FromResult(File.Exists(filePath));
        }

        public Task<bool> FeedFileExists(string key)
        {
            var filePath = ResolveFeedPathFromFileName(key);
            if (filePath == null)
            {
                return Task.FromResult((false));
            }
            return Task.FromResult(File.Exists(filePath));
        }

        public Task<Stream> ReadUserFileStream(string key)
        {
            var filePath = ResolveUserFilePathFromName(key);
            if (filePath == null)
            {
                throw new ValidationException($"Filename does not pass validation checks: \"{key}\".");
            }
            if (!File.Exists(filePath))
            {
                throw new ValidationException($"File does not exist: \"{key}\".");
            }
            // The caller owns the returned FileStream and must dispose it.
            return Task.FromResult<Stream>(File.OpenRead(filePath));
        }

        public Task MoveOrRenameFile(string currentKey, string newKey, bool allowOverwriting)
        {
            var sourceFilePath = ResolveUserFilePathFromName(currentKey);
            var destinationFilePath = ResolveUserFilePathFromName(newKey);
            // Destination folders are created before the source is checked, so they may remain
            // even if the move then throws.
            var directory = Path.GetDirectoryName(destinationFilePath);
            if (directory != null && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // The source's existence is checked before an existing destination is deleted, so a
            // missing source leaves the destination untouched.
            if (!File.Exists(sourceFilePath))
            {
                throw new FileNotFoundException($"Couldn't find file at location \"{currentKey}\"");
            }
            if (File.Exists(destinationFilePath))
            {
                // With overwriting allowed, the destination is deleted first, because File.Move
                // here is given no overwrite option.
                if (allowOverwriting)
                {
                    File.Delete(destinationFilePath);
                }
                else
                {
                    throw new FileAlreadyExistsException($"File already exists at destination: \"{newKey}\".");
                }
            }
            if (File.Exists(sourceFilePath))
            {
                File.Move(sourceFilePath, destinationFilePath);
            }
            else
            {
                throw new FileNotFoundException($"Couldn't find file at location \"{currentKey}\"");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Contains no await, so the method runs synchronously and returns a completed task.
        /// </summary>
        public async Task CopyFile(string srcKey, string destKey)
        {
            var srcFilePath = ResolveUserFilePathFromName(srcKey);
            if (srcFilePath == null)
            {
                throw new ValidationException($"Filename does not pass validation checks: \"{srcKey}\".");
            }
            var destFilePath = ResolveUserFilePathFromName(destKey);
            if (destFilePath == null)
            {
                throw new ValidationException($"Filename does not pass validation checks: \"{destKey}\".");
            }
            // Validate paths
            if (!File.Exists(srcFilePath))
            {
                throw new ValidationException($"File does not exist: \"{srcFilePath}\"");
            }
            // An existing destination makes the copy throw rather than overwrite it.
            if (File.Exists(destFilePath))
            {
                throw new ValidationException($"A file at the destination path already exists: \"{destKey}\"");
            }

            // Ensure destination directories exists
            var destDir = Path.GetDirectoryName(destFilePath);
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir!);
            }

            // Copy file
            File.Copy(srcFilePath, destFilePath);
        }

        /// <summary>
        /// Makes the same checks as CopyFile but returns false instead of throwing. Failures inside
        /// File.Copy itself still throw.
        /// </summary>
        public async Task<bool> TryCopyFile(string srcKey, string destKey)
        {
            var srcFilePath = ResolveUserFilePathFromName(srcKey);
            if (srcFilePath == null)
            {
                return false;
            }
            var destFilePath = ResolveUserFilePathFromName(destKey);
            if (destFilePath == null)
            {
                return false;
            }
            // Validate paths
            if (!File.Exists(srcFilePath))
            {
                return false;
            }
            if (File.Exists(destFilePath))
            {
                return false;
            }
            // Ensure destination directories exists
            var destDir = Path.GetDirectoryName(destFilePath);
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir!);
            }
            File.Copy(srcFilePath, destFilePath);
            return true;
        }

        public Task DeleteFile(string key)
        {
            var filePath = ResolveUserFilePathFromName(key);
            // An invalid key reaches DeleteFileInternal as null, which raises ValidationException.
            return DeleteFileInternal(filePath);
        }

        public async Task DeleteFeedFile(string key)
        {
            var filePath = ResolveFeedPathFromFileName(key);
            // The feed file is deleted first. For an archive, a missing manifest then makes
            // DeleteFileInternal throw after the archive is already gone.
            await DeleteFileInternal(filePath);
            if (_archiveFileExtensionValidator.ValidateFile(filePath))
            {
                var manifestFilePath = ComputeManifestFilePath(filePath);
                await DeleteFileInternal(manifestFilePath);
            }
        }

        private static string ComputeManifestFilePath(string filePath)
        {
            // The manifest sits beside its archive with the extension replaced. For example,
            // "feed.zip" maps to "feed.xml".
            return Path.ChangeExtension(filePath, "xml");
        }

        private Task DeleteFileInternal(string? filePath)
        {
            if (filePath == null)
            {
                throw new ValidationException($"Filename does not pass validation checks: \"{Path.GetFileName(filePath)}\".");
            }
            // Deleting a missing file is treated as an error, not a silent no-op.
            if (!File.Exists(filePath))
            {
                throw new ValidationException($"File does not exist: \"{Path.GetFileName(filePath)}\".");
            }
            File.Delete(filePath);
            return Task.CompletedTask;
        }

        public Task<FileInformation[]> FindFiles(string pathPrefix, string pathSuffix)
        {
            // The prefix is resolved like a key, and the result is treated as a directory to list.
            pathPrefix = ResolveUserFilePathFromName(pathPrefix);
            return FindFilesInternal(pathPrefix, pathSuffix);
        }

        public Task<FileInformation[]> FindFeedFiles(string pathPrefix, string pathSuffix)
        {
            pathPrefix = ResolveFeedPathFromFileName(pathPrefix);
            return FindFilesInternal(pathPrefix, pathSuffix);
        }

        private Task<FileInformation[]> FindFilesInternal(string pathPrefix, string pathSuffix)
        {
            // The suffix passes the same traversal check and is then matched against the end of
            // each full file path.
            pathSuffix = PathValidator.ResolvePathStringWithTraversalCheck(pathSuffix);
            var fullPathPrefix = Path.GetFullPath(pathPrefix);
            // A prefix that is not an existing directory gives an empty array rather than an
            // error.
            if (!Directory.Exists(pathPrefix))
            {
                return Task.FromResult(Array.Empty<FileInformation>());
            }
            // EnumerateFiles without a search option lists only the top level, so files in
            // subfolders are never returned. Keys in the result are full disk paths, not relative
            // keys.
            var items = Directory.EnumerateFiles(fullPathPrefix).ToList()
                .Where(x => x.StartsWith(pathPrefix) && x.EndsWith(pathSuffix))
                .Select(filePath =>
                {
                    var fi = new FileInfo(filePath);
                    return new FileInformation
                    {
                        Key = filePath,
                        Length = fi.Length,
                        LastModifiedUtc = fi.LastWriteTimeUtc,
                        Name = fi.Name
                    };
                })
                .ToArray();
            return Task.FromResult(items);
        }

        public Task<WriteFileResult> ReadFeedFile(string key)
        {
            var filePath = ResolveFeedPathFromFileName(key);
            // Reads the whole file to get its size and MD5, so this costs a full read of the feed.
            FileManifest fileManifest = ComputeFileManifestSync(filePath);
            var fileInfo = new FileInfo(filePath);
            var result = new WriteFileResult(Path.GetDirectoryName(filePath)!, Path.GetFileName(filePath),
                fileManifest.SizeBytes,
                fileManifest.Md5Hash,
                fileInfo.LastWriteTime);
            // Reading an archive feed can also create or refresh its manifest, because the same
            // processing as after a write runs here.
            ProcessFeedFileResult(result);
            return Task.FromResult(result);
        }

        public Task<Stream> ReadFeedFileStream(string key)
        {
            var filePath = ResolveFeedPathFromFileName(key);
            if (filePath == null)
            {
                throw new ValidationException($"Filename does not pass validation checks: \"{key}\".");
            }
            if (!File.Exists(filePath))
            {
                throw new ValidationException($"File does not exist: \"{key}\".");
            }
            return Task.FromResult<Stream>(File.OpenRead(filePath));
        }

        /// <summary>
        /// The manifest path comes from the key alone; the archive itself is not checked for
        /// existence.
        /// </summary>
        public Task<Stream> ReadFeedFileArchiveManifestStream(string key)
        {
            var filePath = ResolveFeedPathFromFileName(key);
            if (filePath == null)
            {
                throw new ValidationException($"Filename does not pass validation checks: \"{key}\".");
            }
            var manifestFilePath = ComputeManifestFilePath(filePath);
            if (!File.Exists(manifestFilePath))
            {
                throw new ValidationException($"File does not exist: \"{Path.GetFileName(manifestFilePath)}\".");
            }
            return Task.FromResult<Stream>(File.OpenRead(manifestFilePath));
        }

        public Task<FileManifest> ComputeFileManifest(string fileKey)
        {
            string? filePath = ResolveUserFilePathFromName(fileKey);
            // A rejected key gives a null path, and File.Exists(null) returns false, so the result
            // is the "does not exist" ValidationException.
            return Task.FromResult(ComputeFileManifestSync(filePath));
        }

        public Task<Utilities.FileMetadata> GetFeedFileMetadata(string feedName)
        {
            string? filePath = ResolveFeedPathFromFileName(feedName);
            if (filePath == null)
            {
                throw new ValidationException($"Filename does not pass validation checks: \"{feedName}\".");
            }
            if (!File.Exists(filePath))
            {
                throw new ValidationException($"File does not exist: \"{feedName}\".");
            }
            var fi = new FileInfo(filePath);
            // Generate ETag based on path and last modified date
            using var md5 = new MD5CryptoServiceProvider();
            // The ETag mixes the full path with the last UTC write time, so it changes when the
            // file is rewritten (WriteFileInternal resets that time) or stored under another path.
            // The DateTime is formatted with the current culture, so the same file can give
            // different ETags under different cultures.
            var input = $"{fi.FullName}|{fi.LastWriteTimeUtc}";
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            // Base64 of the 16-byte MD5 digest always gives a 24-character string.
            var etag = Convert.ToBase64String(hash);

            var result = new Utilities.FileMetadata
            {
                LastModified = fi.LastWriteTimeUtc,
                Length = fi.Length,
                ETag = etag
            };
            return Task.FromResult(result);
        }

        public Task<Uri?> GetFeedPresignedDownloadUrl(string key)
        {
            // Local storage does not support presigned URLs
            throw new NotSupportedException();
        }

        /// <summary>
        /// Callers should check this before calling GetFeedPresignedDownloadUrl, which always
        /// throws here.
        /// </summary>
        public bool SupportsPresignedUrls()
        {
            // Local storage does not support presigned URLs
            return false;
        }

        private FileManifest ComputeFileManifestSync(string? filePath)
        {
            // Ensure file to be transferred exists
            if (!File.Exists(filePath!))
            {
                throw new ValidationException($"File does not exist on disk: '{filePath}'.");
            }

            // Gather stats for manifest
            byte[] fileBytes = File.ReadAllBytes(filePath!);
            long fileLengthBytes = fileBytes.Length;
            string fileHash = HashHelper.GetMD5Hash(fileBytes);

            // Create manifest
            var manifest = new FileManifest
            {
                SizeBytes = fileLengthBytes,
                Md5Hash = fileHash
            };
            return manifest;
        }
    }
}
