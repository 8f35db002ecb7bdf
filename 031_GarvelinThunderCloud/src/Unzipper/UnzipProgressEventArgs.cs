/*
 * Progress of an unzip or copy step: the current file number, the total, a status text and the
 * name of the file being handled.
 */
using System;

namespace Garvelin.ThunderCloud.Unzipper
{
	public class UnzipProgressEventArgs : EventArgs
	{
		public int TotalFiles { get; private set; }

		public int FilesUnzipped { get; private set; }

		public string Status { get; private set; }

		public string FileName { get; private set; }

		public UnzipProgressEventArgs(int filesUnzipped, int totalFiles, string status, string filename)
		{
			FilesUnzipped = filesUnzipped;
			TotalFiles = totalFiles;
			Status = status;
			FileName = filename;
		}
	}
}
