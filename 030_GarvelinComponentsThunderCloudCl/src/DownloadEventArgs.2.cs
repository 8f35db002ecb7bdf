/*
 * Event data carrying the Download that a download manager event refers to, set only by the
 * constructor.
 */
using System;

namespace Garvelin.Components.ThunderCloud.Client
{
    public sealed class DownloadEventArgs : EventArgs
    {
        public DownloadEventArgs(Download download)
        {
            Download = download;
        }

        public Download Download { get; private set; }
    }
}
