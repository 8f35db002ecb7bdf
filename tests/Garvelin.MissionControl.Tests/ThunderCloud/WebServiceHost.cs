using System;
using System.Diagnostics;
using System.IO;
using Garvelin.MissionControl.Tests.LiveComms;

namespace Garvelin.MissionControl.Tests.ThunderCloud
{
    /// <summary>
    /// The web service stand-in (stubs/ThunderCloudWebService) copied from its build folder into a
    /// folder of its own, on a free loopback port and on the database of a live-comms server run
    /// beside it, under Mono. Url is its address (ending in a slash); the identity provider's realm
    /// is Url + "realms/garvelin".
    /// </summary>
    public sealed class WebServiceHost : IDisposable
    {
        private readonly string _folder;
        private readonly Process _process;

        public WebServiceHost(string users = "pilot1,pilot2", string signInUser = "pilot1")
        {
            LiveComms = new LiveCommsHost();
            _folder = Path.Combine(Path.GetTempPath(), "webservice-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            foreach (var file in Directory.GetFiles(BuildFolder()))
            {
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
            }

            var port = LiveCommsHost.FreePort();
            Url = $"http://127.0.0.1:{port}/";
            var configFile = Path.Combine(_folder, "ThunderCloudWebService.exe.config");
            var config = File.ReadAllText(configFile);
            config = LiveCommsHost.SetAppSetting(config, "Port", port.ToString());
            config = LiveCommsHost.SetAppSetting(config, "LiveCommsDataDirectory", LiveComms.Folder);
            config = LiveCommsHost.SetAppSetting(config, "Users", users);
            config = LiveCommsHost.SetAppSetting(config, "SignInUser", signInUser);
            File.WriteAllText(configFile, config);

            _process = Process.Start(new ProcessStartInfo("mono", "ThunderCloudWebService.exe")
            {
                WorkingDirectory = _folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            });
            _process.OutputDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();

            LiveCommsHost.WaitForListener(_process, port);
        }

        /// <summary>
        /// The live-comms server whose database the stand-in shares.
        /// </summary>
        public LiveCommsHost LiveComms { get; }

        public string Url { get; }

        public string Folder => _folder;

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit(5000);
                }
            }
            finally
            {
                _process.Dispose();
                LiveComms.Dispose();
                try { Directory.Delete(_folder, true); } catch (IOException) { }
            }
        }

        private static string BuildFolder()
        {
            // <root>/tests/Garvelin.MissionControl.Tests/bin/<Configuration>/net48 -> <root>/stubs/ThunderCloudWebService/bin/<Configuration>/net48
            var testBin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var configuration = testBin.Parent.Name;
            var root = testBin.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, "stubs", "ThunderCloudWebService", "bin", configuration, testBin.Name);
        }
    }
}
