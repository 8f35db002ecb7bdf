/*
 * Event data reporting how many installs failed and how many succeeded; both counts are set once
 * in the constructor and cannot be changed by handlers.
 */
using System;

namespace Garvelin.ThunderCloud.Service
{
    public class InstallCompleteEventArgs : EventArgs
    {
        public int FailedCount { get; private set; }
        public int InstalledCount { get; private set; }

        public InstallCompleteEventArgs(int failed, int installed)
        {
            FailedCount = failed;
            InstalledCount = installed;
        }
    }
}
