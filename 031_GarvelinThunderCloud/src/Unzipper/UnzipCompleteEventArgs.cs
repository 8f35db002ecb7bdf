/*
 * Carries the outcome of an unzip: whether it succeeded, how many files were unpacked, and a
 * status text.
 */
using System;

namespace Garvelin.ThunderCloud.Unzipper
{
	public class UnzipCompleteEventArgs : EventArgs
	{
		public int FilesUnzipped { get; private set; }

		public bool Success { get; private set; }

		public string Status { get; private set; }

		public UnzipCompleteEventArgs(bool success, int filesUnzipped, string status)
		{
			FilesUnzipped = filesUnzipped;
			Success = success;
			Status = status;
		}
	}
}
