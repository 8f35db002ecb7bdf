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
        /// Starts the program and shows the main window.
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
