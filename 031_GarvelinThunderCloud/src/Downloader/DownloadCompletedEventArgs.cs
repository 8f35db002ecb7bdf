/*
 * Holds the outcome of a finished download: the file, the bytes received, the expected total, the
 * elapsed time and any exception. The constructor sets all of them once, and the private setters
 * keep them fixed afterwards.
 */
using System;
using System.IO;

namespace Garvelin.ThunderCloud.Downloader
{
    public class DownloadCompletedEventArgs : EventArgs
    {
        public long DownloadedSize { get; private set; }

        public long TotalSize { get; private set; }

        public Exception Error { get; private set; }

        public TimeSpan TotalTime { get; private set; }
        public FileInfo DownloadedFile { get; private set; }

        public DownloadCompletedEventArgs(FileInfo downloadedFile, long downloadedSize, long totalSize, TimeSpan totalTime, Exception ex)
        {
            DownloadedFile = downloadedFile;
            DownloadedSize = downloadedSize;
            TotalSize = totalSize;
            TotalTime = totalTime;
            // The exception is stored exactly as passed; the constructor does not check it against
            // the sizes or the file.
            Error = ex;
        }
    }
}
