using PRITEDEX.Freedom.Settings;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// This class provides the functionality to close Garvelin Desktop and launch Device Sync App.
    /// </summary>
    static internal class SyncApplicationLauncher
    {
        /// <summary>
        /// This closes Garvelin Desktop and launches Sync App.
        /// </summary>
        public static void LaunchSyncProcessAndExit()
        {
            GarvelinMainForm.Instance.Close();

            // The main form is closed before the sync tool starts, so the desktop window is gone
            // by the time the other process appears.
            Launch();

            // Exit ends the message loop for every remaining form.
            Application.Exit();
        }

        /// <summary>
        /// This launches Sync App.
        /// </summary>
        private static void Launch()
        {
            // Resolved against the application directory so the sync tool is found in the
            // installation folder regardless of the working directory.
            Process.Start(Path.Combine(SystemSettings.Current.ApplicationDirectory, SystemSettings.Current.DesktopDeviceSyncAppName));
        }
    }
}
