using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Garvelin.MissionControl.Tests.LiveComms;

namespace Garvelin.MissionControl.Tests.ThunderCloud
{
    /// <summary>
    /// The web service stand-in (stubs/ThunderCloudWebService) copied from its build folder into a
    /// folder of its own, on a free loopback port and on the database of a live-comms server run
    /// beside it, under Mono. Url is its address (ending in a slash); the identity provider's realm
    /// is Url + "realms/garvelin". Its users share the mission named (none for ""). With https, it
    /// also serves HttpsUrl, with a certificate for 127.0.0.1 made for it that this process trusts
    /// (Mono's user store) until disposed.
    /// </summary>
    public sealed class WebServiceHost : IDisposable
    {
        private readonly string _folder;
        private readonly Process _process;
        private string _trustedCertificate;

        public WebServiceHost(string users = "pilot1,pilot2", string signInUser = "pilot1", string mission = "Exercise", bool https = false)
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
            config = LiveCommsHost.SetAppSetting(config, "Mission", mission);
            var start = new ProcessStartInfo("mono", "ThunderCloudWebService.exe")
            {
                WorkingDirectory = _folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            };
            if (https)
            {
                var httpsPort = LiveCommsHost.FreePort();
                HttpsUrl = $"https://127.0.0.1:{httpsPort}/";
                config = LiveCommsHost.SetAppSetting(config, "KmlHttpsPort", httpsPort.ToString());
                // Mono's listener reads the certificate from its user's .mono/httplistener folder
                var listenerFolder = Directory.CreateDirectory(Path.Combine(_folder, ".mono", "httplistener")).FullName;
                start.EnvironmentVariables["XDG_CONFIG_HOME"] = _folder;
                var pem = Path.Combine(_folder, "certificate.pem");
                // a subject of its own: the chain check takes the first trusted certificate of the
                // subject's hash, which could be another run's of the same subject
                OpenSsl($"req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=127.0.0.1/O={Guid.NewGuid():N} -addext subjectAltName=IP:127.0.0.1 -keyout {_folder}/key.pem -out {pem}");
                OpenSsl($"x509 -in {pem} -outform DER -out {listenerFolder}/{httpsPort}.cer");
                OpenSsl($"rsa -in {_folder}/key.pem -outform PVK -pvk-none -out {listenerFolder}/{httpsPort}.pvk");
                // as cert-sync --user adds it: the PEM named by its subject hash and the first free number
                var trust = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust")).FullName;
                var hash = OpenSsl($"x509 -in {pem} -noout -subject_hash").Trim();
                for (var n = 0; _trustedCertificate == null || File.Exists(_trustedCertificate); n++)
                    _trustedCertificate = Path.Combine(trust, hash + "." + n);
                File.Copy(pem, _trustedCertificate);
            }
            File.WriteAllText(configFile, config);

            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();

            LiveCommsHost.WaitForListener(_process, port);
        }

        /// <summary>
        /// The live-comms server whose database the stand-in shares.
        /// </summary>
        public LiveCommsHost LiveComms { get; }

        public string Url { get; }

        public string HttpsUrl { get; }

        public string Folder => _folder;

        /// <summary>
        /// An access token of the user, got from the identity provider as the login window gets it:
        /// the authorization code for the sign-in user of the settings, then the token.
        /// </summary>
        public string AccessToken(string user)
        {
            var configFile = Path.Combine(_folder, "ThunderCloudWebService.exe.config");
            File.WriteAllText(configFile, LiveCommsHost.SetAppSetting(File.ReadAllText(configFile), "SignInUser", user));
            var endpoints = Url + "realms/garvelin/protocol/openid-connect/";
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var callback = http.GetAsync(endpoints + "auth?response_type=code&client_id=tests&redirect_uri=panda:/authenticated").Result.Headers.Location;
                var token = http.PostAsync(endpoints + "token", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "authorization_code" },
                    { "code", Regex.Match(callback.Query, "code=([^&]+)").Groups[1].Value },
                    { "redirect_uri", "panda:/authenticated" },
                })).Result.Content.ReadAsStringAsync().Result;
                return Regex.Match(token, "\"access_token\":\"([^\"]+)\"").Groups[1].Value;
            }
        }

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
                if (_trustedCertificate != null)
                    File.Delete(_trustedCertificate);
                try { Directory.Delete(_folder, true); } catch (IOException) { }
            }
        }

        private static string OpenSsl(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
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
