/*
 * Sealed event data that hands handlers the Download an event concerns; the reference is set once
 * at construction.
 */
using System;

namespace Garvelin.Components.ThunderCloud.Client
{
    public sealed class DownloadEventArgs : EventArgs
    {
        public Download Download { get; private set; }

        public DownloadEventArgs(Download download)
        {
            Download = download;
        }
    }
}
