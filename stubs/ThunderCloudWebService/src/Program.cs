// Stand-in for the ThunderCloud web service, its identity provider and its microservices, which are
// not in the commit (stubs/ThunderCloudWebService): the program's start.
using System;
using System.IO;
using System.Threading;
using Garvelin.ThunderCloud.General;

namespace ThunderCloudWebService
{
    /// <summary>
    /// Opens the live-comms server's database (created from its schema where it is missing), makes
    /// sure the users of the settings exist, and serves the identity provider and the web service on
    /// 127.0.0.1 and the port of its settings (ThunderCloudWebService.exe.config) until stopped (Ctrl+C).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // the relative folders of its settings (userfilepath) are this program's folder's
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var dataDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigHelper.GetAppSetting("LiveCommsDataDirectory") ?? "."));
            Directory.CreateDirectory(dataDirectory);
            AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            ThunderCloudServiceHost.Program.CreateDatabaseOnFirstStart();
            KnownUsers.EnsureUsers();

            var server = new WebServer(ConfigHelper.GetAppSettingInt("Port", 60080));
            new IdentityProvider(server);
            new UserValidation(server);
            new Secrets(server);
            new AssetManager(server);
            new Weather(server);
            new RainRadar(server);
            new GfsForecasts(server);
            new What3Words(server);
            new DataFiles(server);
            new ServiceDiscovery(server);
            new UserFiles(server);
            new UsersAndGroups(server);
            new ExerciseData(server);
            server.Start();
            Console.WriteLine("ThunderCloud web service stand-in on {0}, database in {1}", server.BaseUrl, dataDirectory);

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            server.Stop();
        }
    }
}
