/*
 * Extracts files from an in-memory zip archive and writes each one through the injected storage
 * handler into a target directory. Every entry is checked for an allowed extension and for a
 * relative path without .. segments before it is written. Each outcome, success or failure, is
 * reported as a ZipWriterResult instead of an exception. Entries are read in sequence from a
 * ZipInputStream, whose current position supplies the data for the entry being written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using NLog;
using Garvelin.ThunderCloud.Storage.Exceptions;
using Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers;
using Garvelin.ThunderCloud.Storage.Utilities;

namespace Garvelin.ThunderCloud.Storage.StorageResolver
{
	public class ZipStorageWriter : IZipStorageWriter
	{
		private readonly ILogger _logger;
		private readonly IStorageHandler _storageHandler;
		private readonly IFileExtensionValidator _fileExtensionValidator;

		public ZipStorageWriter(
			ILogger logger, IStorageHandler storageHandler, IFileExtensionValidator fileExtensionValidator)
		{
			_logger = logger;
			_storageHandler = storageHandler;
			_fileExtensionValidator = fileExtensionValidator;
		}

		/// <summary>
		/// Handles only the first entry. An empty archive yields an error result, and a directory
		/// as the first entry yields null from the validation step.
		/// </summary>
		public async Task<ZipWriterResult> WriteFirstZipEntryToFile(string directoryPath, byte[] zippedBytes)
		{
			using Stream memInput = new MemoryStream(zippedBytes);
			using ZipInputStream zipInput = new ZipInputStream(memInput);
			var entry = zipInput.GetNextEntry();

			if (entry == null)
				return ZipWriterResult.MakeErrorResult("The zip file does not contain a file.");

			return await ValidateAndWriteZipFile(directoryPath, entry, zipInput);
		}

		public async Task<IEnumerable<ZipWriterResult>> WriteZipToFiles(String directoryPath, byte[] zippedBytes)
		{
			var names = new List<ZipWriterResult>();
			using Stream memInput = new MemoryStream(zippedBytes);
			using ZipInputStream zipInput = new ZipInputStream(memInput);
			// Entries are processed in archive order and directories are skipped. A failed file
			// adds an error result without stopping the remaining entries.
			while (ReadNextEntry(zipInput) is ZipEntry entry)
			{
				if (entry.IsDirectory)
					continue;

				ZipWriterResult result = await ValidateAndWriteZipFile(directoryPath, entry, zipInput);
				names.Add(result);
			}
			return names;
		}

		/// <summary>
		/// Returns the first entry's name, which may be a directory name, or null for an archive
		/// with no entries.
		/// </summary>
		public string GetFirstZipEntryFileName(byte[] zippedBytes)
		{
			using Stream memInput = new MemoryStream(zippedBytes);
			using ZipInputStream zipInput = new ZipInputStream(memInput);
			return zipInput.GetNextEntry()?.Name;
		}

		private ZipEntry ReadNextEntry(ZipInputStream inputStream)
		{
			try
			{
				return inputStream.GetNextEntry();
			}
			catch (ZipException e)
			{
				// Matched by exact message text; any other ZipException is rethrown.
				if (e.Message == "EOF in header")
				{
					// This is never a failure, this exception is thrown up when a file
					// inside the zip is empty. The way we are working with the zip is
					// slightly different to expected, reading the entry once to get the
					// files path, then reading it again with this method which re-gets the
					// same entry before attempting to pull the next which is empty.
					return null;
				}

				throw;
			}
		}

		/// <summary>
		/// Checks run in order: extension, then path, then write. The stream is positioned on this
		/// entry's data, so WriteFile receives just that entry's content. Write failures are logged
		/// and turned into error results, and the message of a validation failure is passed
		/// through.
		/// </summary>
		private async Task<ZipWriterResult> ValidateAndWriteZipFile(
			string directoryPath, ZipEntry entry, ZipInputStream zipInputStream)
		{
			if (!entry.IsFile)
				return null;

			var fileName = entry.Name;
			if (!_fileExtensionValidator.ValidateFile(fileName))
			{
				_logger.Error("Filename '" + fileName + "' has an invalid extension.");
				return ZipWriterResult.MakeErrorResult("File has an invalid extension.");
			}

			// Must pass before Path.Combine, which would otherwise let a rooted name replace
			// directoryPath or a .. segment climb out of it.
			if (!IsRelativeEntryPath(fileName))
			{
				_logger.Error("Filename '" + fileName + "' is not a relative path inside the archive.");
				return ZipWriterResult.MakeErrorResult("File has an invalid path.");
			}

			var combinedPath = Path.Combine(directoryPath, entry.Name);

			try
			{
				var fileWriteResult = await _storageHandler.WriteFile(combinedPath, zipInputStream);
				// LastModified comes from the entry's own timestamp in the archive, not from the
				// written file.
				return new ZipWriterResult(
					true,
					fileWriteResult.DirPath,
					fileWriteResult.FileName,
					fileWriteResult.Size,
					fileWriteResult.Md5,
					entry.DateTime);
			}
			catch (ValidationException e)
			{
				_logger.Error(e, "Failed to write file \"" + combinedPath + "\": " + e.Message);
				return ZipWriterResult.MakeErrorResult(
					"Failed to write file \"" + combinedPath + "\": " + e.Message + ".");
			}
			catch (InvalidFileExtensionException e)
			{
				_logger.Error(e, "Failed to write file \"" + combinedPath + "\": File has an invalid extension.");
				return ZipWriterResult.MakeErrorResult(
					"Failed to write file \"" + combinedPath + "\": File has an invalid extension.");
			}
			catch (Exception e)
			{
				_logger.Error(e, "Failed to write file from zip");
				return ZipWriterResult.MakeErrorResult(
					"Failed to write file from zip: " + e.Message);
			}
		}

		/// <summary>
		/// Rejects empty names, rooted names and any name with a .. segment under either separator,
		/// such as docs/../x.pdf or ..\x.pdf. A name like a..b.pdf passes, since only whole
		/// segments are compared.
		/// </summary>
		private static bool IsRelativeEntryPath(string entryName)
		{
			if (string.IsNullOrEmpty(entryName) || Path.IsPathRooted(entryName))
				return false;

			return entryName.Split('/', '\\').All(segment => segment != "..");
		}
	}
}
