/*
 * Event data holding one path string, assigned once in the constructor and read-only afterwards.
 */
using System;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class ChartInstallationEventArgs : EventArgs
    {
        public string InstallationPath { get; }

        public ChartInstallationEventArgs(string installationPath)
        {
            InstallationPath = installationPath;
        }
    }
}
