/*
 * Carries how many bytes have arrived and the expected total, both fixed at construction, so
 * progress handlers can read them.
 */
using System;

namespace Garvelin.ThunderCloud.Downloader
{
    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public long ReceivedSize { get; private set; }

        public long TotalSize { get; private set; }

        public DownloadProgressChangedEventArgs(long receivedSize, long totalSize, int downloadSpeed)
        {
            ReceivedSize = receivedSize;
            TotalSize = totalSize;
        }
    }
}
