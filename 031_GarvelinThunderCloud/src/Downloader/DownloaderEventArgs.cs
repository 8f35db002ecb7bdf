/*
 * Wraps one completion percentage, set once when the event is raised.
 */
using System;

namespace Garvelin.ThunderCloud.Downloader
{
    public class DownloaderEventArgs : EventArgs
    {
        public int PercentComplete { get; private set; }

        public DownloaderEventArgs(int percent)
        {
            PercentComplete = percent;
        }
    }
}
