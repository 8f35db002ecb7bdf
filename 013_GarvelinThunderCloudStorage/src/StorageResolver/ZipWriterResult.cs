/*
 * Carries the outcome of writing one zip entry: on success the stored location, size, MD5 and
 * entry timestamp, and on failure only an error message.
 */
using System;

namespace Garvelin.ThunderCloud.Storage.StorageResolver
{
	public class ZipWriterResult
	{
		/// <summary>
		/// Failure results have Success false, a FileSize of 0, and null in every other field
		/// except ErrorMessage.
		/// </summary>
		public static ZipWriterResult MakeErrorResult(string errorMessage)
		{
			return new ZipWriterResult(false, null, null, 0, null, null, errorMessage);
		}

		public ZipWriterResult(
			bool success, 
			string directoryPath, 
			string fileName, 
			long fileSize, 
			string md5, 
			DateTime? lastModified,
			string errorMessage = null)
		{
			Success = success;
			DirectoryPath = directoryPath;
			FileName = fileName;
			FileSize = fileSize;
			Md5 = md5;
			LastModified = lastModified;
			ErrorMessage = errorMessage;
		}

		public bool Success { get; set; }

		public string DirectoryPath { get; set; }

		public string FileName { get; set; }

		public long FileSize { get; set; }

		public string Md5 { get; set; }

		public DateTime? LastModified { get; set; }

		public string ErrorMessage { get; set; }
	}
}
