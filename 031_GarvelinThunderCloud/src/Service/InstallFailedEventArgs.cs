/*
 * Event data that identifies the FeedInstaller whose install failed; the reference is set once in
 * the constructor.
 */
using System;
using Garvelin.ThunderCloud.Downloader;

namespace Garvelin.ThunderCloud.Service
{
    public class InstallFailedEventArgs : EventArgs
    {
        public FeedInstaller Installer { get; private set; }

        public InstallFailedEventArgs(FeedInstaller installer)
        {
            Installer = installer;
        }
    }
}
