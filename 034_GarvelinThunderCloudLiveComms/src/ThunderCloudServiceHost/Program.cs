using Garvelin.ThunderCloud.General;
using Garvelin.ThunderCloud.LiveComms;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Threading;

namespace ThunderCloudServiceHost
{
    /// <summary>
    /// The live-comms server: starts the location, whiteboard, annotation and AWES services on the
    /// address and ports of its application settings (ThunderCloudServiceHost.exe.config), with the
    /// service options of Settings.config, and runs until stopped (Ctrl+C).
    /// </summary>
    public static class Program
    {
        private const string SchemaFile = "Garvelin2.sql";

        public static void Main(string[] args)
        {
            CreateDatabaseOnFirstStart();

            var settings = ApplicationSettings.BuildInstance();
            var serverIp = ConfigHelper.GetAppSetting("ServerIp") ?? "0.0.0.0";

            settings.LocationSettings.LocationPort = ConfigHelper.GetAppSettingInt("LocationPort", 60003);
            settings.AwesSettings.AwesPort = ConfigHelper.GetAppSettingInt("AwesPort", 60009);

            var services = new List<HostedTcpService>
            {
                new LocationService(serverIp, settings.LocationSettings, ConfigHelper.GetAppSettingInt("LocationSslPort", -1)),
                new WhiteboardService(serverIp, settings.WhiteboardSettings, ConfigHelper.GetAppSettingInt("WhiteboardPort", 60004), ConfigHelper.GetAppSettingInt("WhiteboardSslPort", -1)),
                new AnnotationService(serverIp, settings.AnnotationSettings, ConfigHelper.GetAppSettingInt("AnnotationPort", 60005), ConfigHelper.GetAppSettingInt("AnnotationSslPort", -1)),
                new AwesService(serverIp, settings.AwesSettings),
            };

            foreach (var service in services)
            {
                service.Start();
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();

            foreach (var service in services)
            {
                service.Stop();
            }
        }

        /// <summary>
        /// Creates the SQLite database of the Garvelin2Entities connection string from the schema
        /// file beside the program when the database file does not exist yet. |DataDirectory| is the
        /// application domain's DataDirectory where one is set, else the program's folder.
        /// </summary>
        public static void CreateDatabaseOnFirstStart()
        {
            var connectionString = ConfigurationManager.ConnectionStrings["Garvelin2Entities"].ConnectionString;
            var dataSource = new SQLiteConnectionStringBuilder(connectionString).DataSource;
            var dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            var databaseFile = dataSource.Replace("|DataDirectory|", dataDirectory);

            if (File.Exists(databaseFile))
            {
                return;
            }

            Console.WriteLine("Creating database {0}", databaseFile);
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SchemaFile));
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
