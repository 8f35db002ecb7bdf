/*
 * Copies the built live-comms server into a new temporary folder, leaving out any .db file, and
 * points its settings at loopback and four free ports. It then starts the server under mono and
 * returns once the AWES port accepts a connection. Tests seed the database the running host
 * created through Execute, AddGroup and AddUser, and each of these calls opens its own SQLite
 * connection. Dispose kills the process if it is still running and removes the folder.
 */
extern alias server;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace Garvelin.MissionControl.Tests.LiveComms
{
    /// <summary>
    /// The live-comms server program (034 ThunderCloudServiceHost) copied from its build folder into
    /// a folder of its own, with free loopback ports in its settings file, run under Mono. The test
    /// data goes into the database the host creates on start (read with Mono's own SQLite library,
    /// so the test does not depend on the SQLite build the host ships).
    /// </summary>
    public sealed class LiveCommsHost : IDisposable
    {
        private readonly string _folder;
        private readonly Process _process;

        /// <summary>
        /// The host's folder, which holds its database Garvelin2.db.
        /// </summary>
        public string Folder => _folder;

        public int LocationPort { get; }
        public int WhiteboardPort { get; }
        public int AnnotationPort { get; }
        public int AwesPort { get; }

        public LiveCommsHost()
        {
            // A new GUID-named folder for each host keeps concurrent or leftover runs from sharing
            // files, settings or database.
            _folder = Path.Combine(Path.GetTempPath(), "livecomms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // not the database a run of the program from its build folder left there: the host creates its own
            foreach (var file in Directory.GetFiles(HostBuildFolder()).Where(f => Path.GetExtension(f) != ".db"))
            {
                // Only the top-level files of the build folder are copied. The folder starts
                // empty, so Copy without overwrite never collides.
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
            }

            // Each port comes from binding port 0 on loopback and releasing it. The host binds
            // these ports later, from the rewritten settings file.
            LocationPort = FreePort();
            WhiteboardPort = FreePort();
            AnnotationPort = FreePort();
            AwesPort = FreePort();

            var configFile = Path.Combine(_folder, "ThunderCloudServiceHost.exe.config");
            var config = File.ReadAllText(configFile);
            // Each call replaces only a line in the exact form <add key="Key" value="..." />. A
            // key written any other way is left unchanged, with no error.
            config = SetAppSetting(config, "ServerIp", "127.0.0.1");
            config = SetAppSetting(config, "LocationPort", LocationPort.ToString());
            config = SetAppSetting(config, "WhiteboardPort", WhiteboardPort.ToString());
            config = SetAppSetting(config, "AnnotationPort", AnnotationPort.ToString());
            config = SetAppSetting(config, "AwesPort", AwesPort.ToString());
            File.WriteAllText(configFile, config);

            // With the copied folder as its working directory, the host reads the rewritten config
            // and creates its database there rather than in the build folder.
            _process = Process.Start(new ProcessStartInfo("mono", "ThunderCloudServiceHost.exe")
            {
                WorkingDirectory = _folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            });
            // Standard output is read asynchronously and discarded, so the host cannot block on a
            // full output pipe.
            _process.OutputDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();

            // Only the AWES port is probed as the sign that the host is ready. The other three
            // ports are not checked.
            WaitForListener(_process, AwesPort);
        }

        public void Execute(string sql, params object[] values)
        {
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(_folder, "Garvelin2.db")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (var i = 0; i < values.Length; i++)
                    {
                        command.Parameters.Add(new SqliteParameter("@p" + i, values[i]));
                    }
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// A user with the given groups (ids of groups whose type is 2 location, 3 drawing, 4 annotation).
        /// </summary>
        public void AddUser(int userId, string userName, params int[] groupIds)
        {
            // The user row is written first, then one GroupUsers row for each group id in the
            // order given. The Device column is always 0.
            Execute("INSERT INTO Users (Id, UserName, Device) VALUES (@p0, @p1, 0)", userId, userName);
            foreach (var groupId in groupIds)
            {
                Execute("INSERT INTO GroupUsers (UserId, GroupId) VALUES (@p0, @p1)", userId, groupId);
            }
        }

        public void AddGroup(int groupId, int typeId)
        {
            // The name is derived from the id (group 10 becomes "group10"), and each group gets a
            // new random Uid.
            Execute("INSERT INTO Groups (Id, Name, TypeId, Uid) VALUES (@p0, @p1, @p2, @p3)", groupId, "group" + groupId, typeId, Guid.NewGuid().ToString());
        }

        public void Dispose()
        {
            try
            {
                // The process is killed only if it is still running, and the wait for it to exit
                // is capped at 5 s.
                if (!_process.HasExited)
                {
                    _process.Kill();
                    _process.WaitForExit(5000);
                }
            }
            finally
            {
                _process.Dispose();
                // The finally block disposes the process and removes the folder even if Kill
                // throws. An IOException while deleting is swallowed, which leaves the folder in
                // the temp path.
                try { Directory.Delete(_folder, true); } catch (IOException) { }
            }
        }

        private static string HostBuildFolder()
        {
            // <root>/tests/Garvelin.MissionControl.Tests/bin/<Configuration>/net48 -> <root>/034_.../bin/<Configuration>/net48
            var testBin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var configuration = testBin.Parent.Name;
            // Five Parent steps up from the framework folder: configuration, bin, test project,
            // tests, repository root.
            var root = testBin.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(root, "034_GarvelinThunderCloudLiveComms", "bin", configuration, testBin.Name);
        }

        internal static string SetAppSetting(string config, string key, string value)
        {
            // Every matching line in the config is rewritten. For example, the LocationPort line
            // ends up with value="<the free port>" whatever value it held before.
            return Regex.Replace(config, "<add key=\"" + key + "\" value=\"[^\"]*\" />", "<add key=\"" + key + "\" value=\"" + value + "\" />");
        }

        internal static int FreePort()
        {
            // Port 0 makes the OS pick a free port. The port is read from LocalEndpoint before
            // Stop releases it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The method connects a probe every 200 ms. Once 30 s have passed or the process has
        /// exited, the exception filter stops catching, so the SocketException propagates to the
        /// caller. A successful connect returns at once.
        /// </summary>
        internal static void WaitForListener(Process process, int port)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    using (var probe = new TcpClient())
                    {
                        probe.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException) when (DateTime.UtcNow < until && !process.HasExited)
                {
                    Thread.Sleep(200);
                }
            }
        }
    }
}
