using System;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Represents the data produced when a chart installation is published
    /// </summary>
    public class ChartInstallationEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs the chart installation event args
        /// </summary>
        /// <param name="installationPath">The path of the chart installation</param>
        public ChartInstallationEventArgs(string installationPath)
        {
            // Stored as given; a null path is not rejected.
            InstallationPath = installationPath;
        }

        /// <summary>
        /// Gets the installation path
        /// </summary>
        public string InstallationPath { get; }
    }
}
