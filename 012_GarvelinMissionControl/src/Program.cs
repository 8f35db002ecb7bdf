using System;
using System.Threading;
using System.Windows.Forms;
using Garvelin.Common;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Desktop.UI;

namespace Garvelin.MissionControl
{
    internal static class Program
    {
        /// <summary>
        /// Builds the service container, shows the splash screen (first run: the language choice),
        /// then the main window.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            // The SQLite stores that are missing are created from their schema.
            DataStoreSchema.CreateMissingStores();

            // The container must be built on the UI thread: it binds the main-thread dispatcher.
            McServiceProvider.Create();

            using (var splash = new SplashScreen())
            {
                splash.ShowDialog();
            }

            Application.Run(new GarvelinMainForm());
        }

        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Logging.Instance.LogException("Unhandled exception on the UI thread", e.Exception);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logging.Instance.LogException("Unhandled exception", e.ExceptionObject as Exception);
        }
    }
}
