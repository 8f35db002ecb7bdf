/*
 * Compresses one user file, read through the injected storage handler, into an in-memory zip
 * archive. The archive holds a single entry named after the file without its directory, and is
 * returned either as a byte array or as a readable stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers;

namespace Garvelin.ThunderCloud.Storage.StorageResolver
{
	public class ZipStorageCompressor : IZipStorageCompressor
	{
		private readonly IStorageHandler _storageHandler;

		public ZipStorageCompressor(IStorageHandler storageHandler)
		{
			_storageHandler = storageHandler;
		}

		public async Task<byte[]> FlatCompressFile(DateTime lastWriteTimeUtc, string fileKey)
		{
			using Stream memOutput = new MemoryStream();
			using (var zipOutput = new ZipOutputStream(memOutput))
			{
				// Level 9 is the strongest deflate compression.
				zipOutput.SetLevel(9);

				// Flattens the key to its file name, so users/42/report.pdf becomes the entry
				// report.pdf.
				string destPath = Path.GetFileName(fileKey);

				await WriteFileToZip(zipOutput, fileKey, lastWriteTimeUtc, destPath);
				// Finish writes the central directory, so the bytes copied below form a complete
				// archive before the zip stream is disposed.
				zipOutput.Finish();

				var output = new byte[memOutput.Length];
				memOutput.Seek(0, SeekOrigin.Begin);
				memOutput.Read(output, 0, output.Length);
				return output;
			}
		}
		public async Task<Stream> FlatCompressFileStream(DateTime lastWriteTimeUtc, string fileKey)
		{
			MemoryStream memOutput = new MemoryStream();
			using (var zipOutput = new ZipOutputStream(memOutput))
			{
				// Stops disposal of the zip stream from closing memOutput, which the caller now
				// owns and must dispose.
				zipOutput.IsStreamOwner = false;
				zipOutput.SetLevel(9);

				string destPath = Path.GetFileName(fileKey);

				await WriteFileToZip(zipOutput, fileKey, lastWriteTimeUtc, destPath);
				zipOutput.Finish();
			}
			// Rewinds so that the caller reads from the start of the archive.
			memOutput.Seek(0, SeekOrigin.Begin);
			return memOutput;
		}

		/// <summary>
		/// Streams the stored file into a new entry stamped with lastWriteTimeUtc, copying in
		/// 4096-byte chunks; a null destPath uses the full key as the entry name.
		/// </summary>
		private async Task WriteFileToZip(ZipOutputStream zipOutput, string key, DateTime lastWriteTimeUtc, string destPath = null)
		{
			destPath = destPath ?? key;

			using Stream fileContentStream = await _storageHandler.ReadUserFileStream(key);
			var entry = new ZipEntry(destPath) { DateTime = lastWriteTimeUtc };
			await zipOutput.PutNextEntryAsync(entry);
			StreamUtils.Copy(fileContentStream, zipOutput, new byte[4096]);
		}

	}
}
