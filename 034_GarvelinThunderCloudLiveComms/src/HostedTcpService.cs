/*
 * Runs a TCP server, with an optional TLS listener, that accepts client connections, tracks them
 * in a shared dictionary from connection to user ID, and relays packets between them. Each
 * accepted connection goes through NewConnection, which registers it with user ID -1. Its packets
 * then reach client_MessageArrived, where a Connect command for a known user assigns the real ID,
 * joins the group manager and supergroup cache, and lets later packets reach the subclass through
 * ProcessPacket. Broadcasts pick recipients by group, by supergroup or by the subclass's
 * IncludeUserInSend rule. A 30-second housekeeping timer prunes idle clients, rebuilds the
 * supergroup cache and rechecks the licence, and Stop tears all of this down so that Restart can
 * run Start again.
 */
using Garvelin.ThunderCloud.General;
using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Text;
using System.Diagnostics;
using ThunderCloudServiceHost;

namespace Garvelin.ThunderCloud.LiveComms
{
    /// <summary>
    /// Base for a hosted service: subclasses supply ServiceName, UserInGroup and ProcessPacket, and
    /// may hook the Extended* virtuals and IncludeUserInSend to widen broadcast audiences.
    /// </summary>
    public abstract class HostedTcpService
    {
        public event EventHandler<EventArgs<string>> UpdateLog;
        /// <summary>
        /// Raised after a successful Connect; the list holds every connection still in _clientList,
        /// not just the new one, so unauthenticated entries appear with no user name.
        /// </summary>
        public event EventHandler<EventArgs<List<UserDetails>>> UserConnected;
        /// <summary>
        /// Raised at the end of DisconnectClient with the remaining connections, taken after the
        /// departing client has been removed from _clientList.
        /// </summary>
        public event EventHandler<EventArgs<List<UserDetails>>> UserDisconnected;
        /// <summary>
        /// Carries a fresh snapshot from ClientGroupManager.GetUserGroups each time group
        /// membership changes.
        /// </summary>
        public event EventHandler<EventArgs<Dictionary<int, int>>> UserGroupsUpdated;

        private Socket _listenerSocket;
        private TcpListener _listener;
        private TcpListener _sslListener;
        /// <summary>
        /// A value of -1 marks a connection that has not yet completed Connect; SendPacketToAll and
        /// SendPacketsToAll skip such entries, and client_MessageArrived uses the same test to keep
        /// their packets away from ProcessPacket.
        /// </summary>
        protected readonly ConcurrentDictionary<SocketClient, int> _clientList = new ConcurrentDictionary<SocketClient, int>();   // Key = SocketClient, Value = UserID
        private readonly object _lockObject = new object();
        protected ClientGroupManager _clientGroupManager;
        /// <summary>
        /// Created once per instance, so Start and Stop add and remove the Elapsed handler rather
        /// than recreating the timer; this keeps Restart from subscribing it twice.
        /// </summary>
        private readonly Timer _housekeepingTimer = new Timer();
        /// <summary>
        /// Volatile because accept callbacks on thread-pool threads read it to decide whether to
        /// re-arm listening after Stop sets it.
        /// </summary>
        private volatile bool _quitting;
        /// <summary>
        /// Recomputed on every housekeeping tick from the licence check; while true, Connect
        /// commands are answered with ConnectionRefused.
        /// </summary>
        protected bool _forbidConnections;
        public ClientGroupManager ClientGroupManager { get { return _clientGroupManager; } }

        protected SupergroupCacheManager _supergroupCache;
        public SupergroupCacheManager SupergroupCacheManager { get { return _supergroupCache; } }

        public string ServerIp { get; private set; }
        public int ServerPort { get; private set; }
        public int ServerSslPort { get; private set; }
        public ServiceSettings Settings { get; private set; }
        protected Logger _log;
        private const bool USE_TCPCLIENT = true;

        /// <summary>
        /// InitialiseLogging runs here in the base constructor and reads the abstract ServiceName,
        /// so an override must not depend on anything set in the derived constructor body. An SSL
        /// port of -1 means no TLS listener; Start checks for a value of 0 or above.
        /// </summary>
        protected HostedTcpService(string serverIp, int serverPort, ThunderCloudServiceHost.ServiceSettings settings)
        {
            ServerPort = serverPort;
            ServerIp = serverIp;
            Settings = settings;
            ServerSslPort = -1;

            InitialiseLogging();
            _supergroupCache = new SupergroupCacheManager(_log);
        }

        /// <summary>
        /// Chains to the plain constructor first, so logging and the supergroup cache exist before
        /// the SSL port is set.
        /// </summary>
        protected HostedTcpService(string serverIp, int serverPort, int serverSslPort, ThunderCloudServiceHost.ServiceSettings settings) : this (serverIp, serverPort, settings)
        {
            ServerSslPort = serverSslPort;
        }

        protected bool IsTestUser(int id)
        {
            return false;
        }

        /// <summary>
        /// Replaces the group manager on every call, so group state starts empty after a Restart.
        /// If creating either listener throws, the exception is only displayed and the housekeeping
        /// timer is never started.
        /// </summary>
        public void Start()
        {
            DisplayFormat("**** {0} - Start  ****", ServiceName);
            _quitting = false;

            // Setup group manager
            _clientGroupManager = new ClientGroupManager(_log);
            _clientGroupManager.MembershipChanged += _clientGroupManager_MembershipChanged;
            _clientGroupManager.StatusReported += _clientGroupManager_StatusReported;

            _log.Log("Server IP", ServerIp);
            _log.Log("Server Port", ServerPort.ToString());

            if (ServerSslPort >= 0)
            {
                _log.Log("SSL Server Port", ServerSslPort.ToString());
                // Loads the certificate before any SSL listener starts, so the first TLS
                // connection can find it; if none is found the listener still starts but rejects
                // each connection.
                LoadSslCertificate(CertificateSubjectName);
            }

            var ip = IPAddress.Parse(ServerIp);

            DisplayFormat("Using {0}", USE_TCPCLIENT ? "TcpClient" : "TcpListener");

            try
            {
                _listener = new TcpListener(new IPEndPoint(ip, ServerPort));
                _listener.Start();
                // The accept is asynchronous; OnTcpClientConnected re-arms the next accept itself,
                // so only this first call is made here.
                _listener.BeginAcceptTcpClient(OnTcpClientConnected, null);

                DisplayFormat("Awaiting connections on {0}", _listener.LocalEndpoint);

                if (ServerSslPort >= 0)
                {
                    _sslListener = new TcpListener(new IPEndPoint(ip, ServerSslPort));
                    _sslListener.Start();
                    _sslListener.BeginAcceptTcpClient(OnSslTcpClientConnected, null);

                    DisplayFormat("Awaiting SSL connections on {0}", _sslListener.LocalEndpoint);

                }

                // Subclass start-up runs once both listeners are accepting, so early connections
                // can arrive before it finishes.
                ExtendedInitialisation();

                _housekeepingTimer.Interval = 30 * 1000;    // 30s
                _housekeepingTimer.Elapsed += _housekeepingTimer_Elapsed;
                _housekeepingTimer.Start();
            }
            catch (Exception ex)
            {
                Display(ex);
            }
        }

        /// <summary>
        /// Read from configuration on each access, so a changed app setting takes effect on the
        /// next certificate load; an empty or missing setting falls back to the built-in subject
        /// name.
        /// </summary>
        public string CertificateSubjectName
        {
            get
            {
                var name = ConfigHelper.GetAppSetting("CertificateSubjectName");
                if (string.IsNullOrEmpty(name)) { return SUBJECT_NAME; }
                return name;
            }
        }

        private const string SUBJECT_NAME = "CN=*.livecomms.example";
        /// <summary>
        /// Static, so all service instances in the process share a single certificate.
        /// </summary>
        private static X509Certificate _serverCertificate;
        public X509Certificate ServerCertificate { get { return _serverCertificate; } }

        public void LoadSslCertificate()
        {
            LoadSslCertificate(CertificateSubjectName);
        }

        /// <summary>
        /// Searches the stores only when no certificate is held or the held one expires within the
        /// renewal window. With the default 5 days, a certificate expiring in 3 days gives 3 &lt; 5
        /// and triggers a reload, while one expiring in 10 days is kept. On failure the previous
        /// certificate, if any, stays in use.
        /// </summary>
        private void LoadSslCertificate(string subjectName)
        {
            var renewalWindow = new TimeSpan(ConfigHelper.GetAppSettingInt("CertificateRenewalWindowDays", 5), 0, 0, 0);
            // DateTime.MinValue is only a placeholder: the null test in the condition below is
            // checked first, so it is never compared.
            var renewalDate = (_serverCertificate != null) ? DateTime.Parse(_serverCertificate.GetExpirationDateString()).ToUniversalTime() : DateTime.MinValue;

            if (_serverCertificate == null || ((renewalDate - DateTime.UtcNow) < renewalWindow))
            {
                try
                {
                    var certs = GetStoreCertificates(subjectName, StoreLocation.LocalMachine, StoreName.My.ToString());

                    // Legacy load - get certs from WebHosting
                    certs.AddRange(GetStoreCertificates(subjectName, StoreLocation.LocalMachine, "WebHosting"));

                    if (certs.Count > 0)
                    {
                        // Both stores are merged and the match with the latest expiry is picked,
                        // so a renewed certificate replaces the old one once it is installed in
                        // either store.
                        _serverCertificate = certs.Cast<X509Certificate>().OrderByDescending(c => DateTime.Parse(c.GetExpirationDateString())).FirstOrDefault();
                        _log.LogFormat("Certificate expires " + _serverCertificate.GetExpirationDateString());
                    }
                    else
                    {
                        Display("Failed to create SSL certificate", false);
                    }
                }
                catch (Exception ex)
                {
                    Display("Failed to create SSL certificate", false);
                    Display(ex.Message, false);
                }
            }
        }

        /// <summary>
        /// Passes validOnly as true to Find, so only certificates that currently validate are
        /// returned; the store is opened read-only and closed before the collection is handed back.
        /// </summary>
        private X509Certificate2Collection GetStoreCertificates(string subjectName, StoreLocation storeLocation, string storeName)
        {
            var store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            var certificates = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, subjectName, true);
            store.Close();
            return certificates;
        }

        void _clientGroupManager_StatusReported(object sender, EventArgs<string> e)
        {
            Display(e.Value, false);
        }

        /// <summary>
        /// The group ID in the event arguments is not used; the full user-to-group map is rebuilt
        /// and published on every change.
        /// </summary>
        void _clientGroupManager_MembershipChanged(object sender, EventArgs<int> e)
        {
            var groupsDictionary = _clientGroupManager.GetUserGroups();
            if (UserGroupsUpdated != null)
            {
                UserGroupsUpdated(this, new EventArgs<Dictionary<int, int>>(groupsDictionary));
            }
        }
        
        public abstract string ServiceName { get; }

        /// <summary>
        /// Stops the timer and sets _quitting before touching clients, so neither housekeeping nor
        /// the accept callbacks act on a half-cleared state. Clients are closed without
        /// UserDisconnected packets, since every peer is being dropped as well.
        /// </summary>
        public virtual void Stop()
        {
            try
            {
                _housekeepingTimer.Stop();
                _housekeepingTimer.Elapsed -= _housekeepingTimer_Elapsed;
                _quitting = true;

                // Iterates over a copy because DisconnectClient removes entries from _clientList
                // during the loop.
                foreach (var client in _clientList.Keys.ToList())
                {
                    DisplayFormat(" - Removing client {0}", client.OriginalEndPoint);
                    DisconnectClient(client, false); // No notifications
                }

                _clientList.Clear();
                _clientGroupManager.Clear();
                _supergroupCache.Clear();

                // Subclass teardown runs while the listeners are still open but after all clients
                // and caches are cleared.
                ExtendedStop();

                _listener.Stop();
                _listener = null;

                if (_sslListener != null)
                {
                    _sslListener.Stop();
                    _sslListener = null;
                }

                DisplayFormat("**** {0} - Stop  ****", ServiceName);
            }
            catch (Exception ex)
            {
                Display(ex);
            }
        }
        /// <summary>
        /// Depends on Stop and Start undoing and redoing each other's timer subscription and group
        /// manager, so the cycle can repeat.
        /// </summary>
        public void Restart()
        {
            Stop();
            Start();
        }
        public virtual void ExtendedInitialisation() { }
        public virtual void ExtendedHousekeeping() { }
        public virtual void ShowSettings() { }
        public virtual void ExtendedStop() { }

        /// <summary>
        /// Runs every 30 seconds and prunes clients idle more than 40 seconds, so a silent client
        /// is dropped between 40 and 70 seconds after its last use. Example: last used at 0 s, a
        /// tick at 30 s sees 30 s idle and keeps it; the tick at 60 s sees 60 s idle and
        /// disconnects it with notification.
        /// </summary>
        private void _housekeepingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Remove any old connections (> 40s)
            var pruneCandidates = new List<SocketClient>();
            // Selection and removal are split into two passes over a copy, since DisconnectClient
            // changes _clientList.
            foreach (var client in _clientList.Keys.ToList())
            {
                var idleTime = DateTime.UtcNow - client.LastUsed;
                if (idleTime.TotalSeconds > 40)
                {
                    pruneCandidates.Add(client);
                }
            }

            if (pruneCandidates.Count() > 0)
            {
                Display("Housekeeping... ", false);
                foreach (var client in pruneCandidates)
                {
                    var idleTime = DateTime.UtcNow - client.LastUsed;
                    DisplayFormat(" - Removing client {0} Last used {1:0.0}s", client.OriginalEndPoint, idleTime.TotalSeconds);
                    DisconnectClient(client);
                }
            }

            // Rebuilt from the user IDs still listed, which include -1 for connections that have
            // not sent Connect.
            _supergroupCache.BuildUserSupergroupsCache(_clientList.Values.ToList());

            _forbidConnections = CheckForLicenceExpiry();

            // Call subclass housekeeping
            ExtendedHousekeeping();
        }

        /// <summary>
        /// Any exception from the licence check is logged and treated as not expired, so a failed
        /// check leaves connections allowed.
        /// </summary>
        private bool CheckForLicenceExpiry()
        {
            var hasLicenceExpired = false;
            try
            {
                hasLicenceExpired = SubscriptionHelper.HasLicenceExpired();
            }
            catch (Exception ex)
            {
                _log.Log("Failed to authorise: ", ex.Message);
            }

            return hasLicenceExpired;
        }
        private void InitialiseLogging()
        {
            // The name is the service name followed by the local start time in yyyy-MM-dd HH.mm.ss
            // form, so each run writes a separate file even though the logger is opened in append
            // mode.
            var logFileName = string.Format("{0} {1}.log", ServiceName, DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss"));

            var logFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }

            // The logger must exist before the Display call below, because Display writes to _log
            // unless noLog is set.
            _log = new Logger(Path.Combine(logFolder, logFileName), append: true);
            _log.Log("=================================");
            Display(string.Format("**** {0} - Log Start ****", ServiceName), noLog: false);
        }

        /// <summary>
        /// Writes a timestamped line to the console and to UpdateLog subscribers, but passes the
        /// untimestamped text to the log file; noLog suppresses only the file write.
        /// </summary>
        public void Display(string s, bool noLog = false)
        {
            var line = string.Format("{0:dd/MM/yyyy HH:mm:ss} - {1}", DateTime.Now, s);
            Console.WriteLine(line);

            if (UpdateLog != null)
            {
                UpdateLog(this, new EventArgs<string>(line));
            }
            if (!noLog) { _log.Log(s); }
        }

        public void DisplayFormat(string format, params object[] param)
        {
            Display(string.Format(format, param));
        }

        /// <summary>
        /// Shows the message and one level of inner message; the stack trace goes to the log file
        /// only.
        /// </summary>
        public void Display(Exception ex)
        {
            Display(ex.Message);
            if (ex.InnerException != null)
            {
                Display(ex.InnerException.Message);
            }

            _log.Log(ex.StackTrace);
        }

        /// <summary>
        /// Accept callback for a raw listening Socket passed in as the async state. After each
        /// accepted connection, or a failure to wrap one, it re-arms listening on the same socket;
        /// an outer failure re-arms on _listenerSocket instead.
        /// </summary>
        private void OnConnectSocketRequest(IAsyncResult ar)
        {
            try
            {
                var listener = (Socket)ar.AsyncState;

                if (!_quitting)
                {
                    try
                    {
                        NewConnection(new SocketClient(listener.EndAccept(ar), 8192));
                    }
                    catch (Exception ex)
                    {
                        Display("New connection exception");
                        if (listener == null)
                        {
                            Display("Listener is null");
                        }
                        Display(ex);
                        _log.Log(ex);
                    }

                    listener.Listen(100);
                    listener.BeginAccept(OnConnectSocketRequest, listener);
                }
            }
            catch (Exception ex)
            {
                Display("OnConnectSocketRequest exception");
                Display(ex);
                _log.Log(ex);

                _listenerSocket.Listen(100);
                _listenerSocket.BeginAccept(OnConnectSocketRequest, _listenerSocket);
            }
        }

        /// <summary>
        /// Re-arming happens in finally, so an accept that throws while wrapping the client does
        /// not stop the listener; checking _quitting again there stops new accepts once Stop has
        /// begun.
        /// </summary>
        private void OnTcpClientConnected(IAsyncResult ar)
        {
            if (_quitting) { return; }

            try
            {
                var client = _listener.EndAcceptTcpClient(ar);
                NewConnection(new SocketClient(client, 8192));
            }
            catch (Exception ex)
            {
                Display("OnTcpClientConnected exception");
                Display(ex);
                _log.Log(ex);
            }
            finally
            {
                try
                {
                    if (!_quitting)
                    {
                        _listener.BeginAcceptTcpClient(OnTcpClientConnected, null);
                    }
                }
                // Catch for shutting down when ListenerSocket has been disposed already
                catch (Exception ex)
                {
                    Display("OnTcpClientConnected exception in finally");
                    Display(ex);
                    _log.Log(ex);
                }
            }
        }

        /// <summary>
        /// Re-arms the next accept before ending this one, so other TLS clients can be accepted
        /// while this handshake blocks the callback thread. Every failure path closes both the
        /// stream and the TcpClient so the socket is released.
        /// </summary>
        private void OnSslTcpClientConnected(IAsyncResult ar)
        {
            if (_quitting) { _log.Log("OnSslTcpClientConnected - quitting"); return; }

            try
            {
                _log.Log("OnSslTcpClientConnected - start");
                _sslListener.BeginAcceptTcpClient(OnSslTcpClientConnected, null);

                var client = _sslListener.EndAcceptTcpClient(ar);
                var sslStream = new SslStream(client.GetStream(), false);
                // A 15-second limit on reads and writes bounds how long a stalled handshake can
                // hold the callback thread.
                sslStream.ReadTimeout = 15000;
                sslStream.WriteTimeout = 15000;

                try
                {
                    if (_serverCertificate == null)
                    {
                        Display("No certificate! - connection rejected", noLog: false);
                        sslStream.Close();
                        client.Close();
                        return;
                    }

                    // Called per connection so that a certificate nearing expiry is swapped before
                    // this handshake; the check above ensures a certificate already exists.
                    LoadSslCertificate(CertificateSubjectName);

                    DisplayFormat("About to authenticate server for {0}", client.Client.RemoteEndPoint);

                    const SslProtocols sslProtocols = SslProtocols.Tls12 | SslProtocols.Tls11;
                    // The arguments ask for no client certificate and allow only TLS 1.1 and 1.2,
                    // and checking revocation is turned on.
                    sslStream.AuthenticateAsServer(_serverCertificate, false, sslProtocols, true);
                    DisplayFormat("Authenticated {0}", sslStream.IsAuthenticated);
                    NewConnection(new SocketClient(client, sslStream, 8192));
                }
                catch (AuthenticationException ex)
                {
                    _log.Log("OnSslTcpClientConnected:AuthenticationException:", ex.Message);
                    if (ex.InnerException != null)
                    {
                        _log.Log(" - Inner exception:", ex.InnerException.Message);
                    }

                    Display("Authentication failed - closing the connection.", noLog: false);
                    sslStream.Close();
                    client.Close();
                }
                catch (Exception ex)
                {
                    Display("OnSslTcpClientConnected general exception", noLog: false);
                    Display(ex.GetType().ToString(), noLog: false);
                    Display(ex.Message, noLog: false);
                    sslStream.Close();
                    client.Close();
                }
            }
            catch (Exception ex)
            {
                Display("OnSslTcpClientConnected exception", noLog: false);
                Display(ex.Message, noLog: false);
            }
        }

        /// <summary>
        /// Registers the connection with user ID -1 until it sends a valid Connect. The
        /// MessageArrived handler is attached before SetupRecieveCallback, so it is in place before
        /// receiving begins. A failed add closes the connection instead of leaving it open and
        /// unregistered.
        /// </summary>
        private void NewConnection(SocketClient client)
        {
            if (!_clientList.ContainsKey(client))
            {
                if (_clientList.TryAdd(client, -1))
                {
                    DisplayFormat("Client {0}, joined", client.OriginalEndPoint);
                    client.MessageArrived += client_MessageArrived;
                    client.SetupRecieveCallback();

                    // The user ID passed to the logger callback is ignored; every client message
                    // goes through Display with file logging.
                    client.SetLogger((s, userId) => Display(s, false));
                }
                else
                {
                    DisplayFormat("Failed to add client {0} to client list", client.OriginalEndPoint);
                    client.Close();
                }

            }
            else
            {
                DisplayFormat("Client list already contains key {0}", client.OriginalEndPoint);
                client.Close();
            }
        }

        private void Client_MessageSent(object sender, MessageSentEventArgs e)
        {
            var client = sender as SocketClient;
            DisplayFormat("Client {0} sent {1} bytes", client.UserId, e.BytesSent);
        }

        /// <summary>
        /// Routes one received packet. Connections still marked -1 may only send Connect and a few
        /// relay packets handled here, and never reach ProcessPacket; authenticated connections
        /// pass every packet to ProcessPacket and then get an acknowledgement. Any exception is
        /// displayed and swallowed so one bad packet does not break the receive path.
        /// </summary>
        private void client_MessageArrived(object sender, MessageArrivedEventArgs e)
        {
            try
            {
                var client = sender as SocketClient;
                if (client != null)
                {
                    var data = e.Data;
                    if (data.Length < 1)  // Client closes down - disconnect data length is zero
                    {
                        if (client.IsConnected)
                        {
                            if (Settings.VerboseLogging) { DisplayFormat("No data received - {0}, disconnected", client.OriginalEndPoint); }
                            DisplayFormat("Goodbye {0}", (client.UserName != null) ? client.FormattedId : client.OriginalEndPoint.ToString());
                            DisconnectClient(client, false);
                        }
                        else
                        {
                            if (Settings.VerboseLogging) { DisplayFormat("No data received - Client not connected"); }
                        }
                    }
                    else
                    {
                        var packet = Packet.PacketFromBytes(data);

                        if (IsTestUser(client.UserId))
                        {
                            DisplayFormat("### Packet type {0} received from {1} on {2}", packet.PacketType, client.UserId, client.OriginalEndPoint);
                        }
                        var handled = true;
                        // A value below zero means Connect has not yet succeeded; handled is
                        // cleared at the end of this branch, so none of these packets fall through
                        // to ProcessPacket or receive the second acknowledgement.
                        if (_clientList[client] < 0)
                        {
                            if (packet.PacketType == PacketType.Command)
                            {
                                // Reply with a CommandReceived packet
                                var ack = new AckPacket(GeneratePacketId(), packet.PacketId);
                                // Every command from an unauthenticated connection is acknowledged
                                // first, even one that leads to disconnection below.
                                SendPacket(client, ack);

                                var cmdPkt = packet as CommandPacket;
                                if (cmdPkt.Command == Command.GroupChanged)
                                {
                                    User user;
                                    int groupId;
                                    UserInGroup(cmdPkt.UserId, out user, out groupId);
                                    DisplayFormat("User {0} has changed groups to {1}", cmdPkt.UserId, groupId);
                                    // The packet's UserId names the user whose group changed,
                                    // which need not be the sender; nothing is sent if that user
                                    // has no connection here.
                                    var newClient = GetClientFromId(cmdPkt.UserId);

                                    if (newClient != null)
                                    {

                                        var pkt = new CommandPacket(GeneratePacketId(), Command.GroupChanged, cmdPkt.UserId);
                                        // Sent while the group manager still holds the old group,
                                        // so members of the old group hear the change, the user
                                        // included. The second send after UpdateClient reaches the
                                        // new group, excluding the user, who already has it.
                                        SendPacketToAll(newClient, pkt, includeSender: true);

                                        DisplayFormat("Updating groupManager for user {0} to group {1}", cmdPkt.UserId, groupId);
                                        _clientGroupManager.UpdateClient(newClient, groupId);
                                        SendPacketToAll(newClient, pkt);
                                    }

                                    // Runs even if the user has no connection here, so subclasses
                                    // can update supergroup state regardless.
                                    UserHasChangedGroups(cmdPkt.UserId, groupId);
                                }
                                else if (cmdPkt.Command == Command.GroupInviteArrived)
                                {
                                    User user;
                                    int groupId;
                                    UserInGroup(cmdPkt.UserId, out user, out groupId);
                                    DisplayFormat("User {0} has received group invite message {1}", cmdPkt.UserId, cmdPkt.Command);

                                    // Forwards a fresh command with a new packet ID to the invited
                                    // user's own connection only, not to their group.
                                    var newClient = GetClientFromId(cmdPkt.UserId);

                                    if (newClient != null)
                                    {
                                        var pkt = new CommandPacket(GeneratePacketId(), cmdPkt.Command, cmdPkt.UserId);
                                        SendPacket(newClient, pkt);
                                    }
                                }
                                else if (cmdPkt.Command == Command.Connect)
                                {
                                    // User / Login info!
                                    User user;
                                    int groupId;
                                    UserInGroup(cmdPkt.UserId, out user, out groupId);
                                    // A null user from UserInGroup means the ID is unknown, and
                                    // the connection is dropped below instead of being registered.
                                    if (user != null)
                                    {
                                        // SL Connect - Kill off previous connections from the same user
                                        foreach (var otherClient in _clientList.Keys)
                                        {
                                            if (otherClient.UserId == cmdPkt.UserId)     // Same user already connected!
                                            {
                                                DisplayFormat("### Sending ConnectionRefused to {0} ###", otherClient.UserId);
                                                var pkt = new CommandPacket(GeneratePacketId(), Command.ConnectionRefused, otherClient.UserId);
                                                SendPacket(otherClient, pkt);
                                            }
                                        }

                                        // Refused connections stay listed with -1, so they remain
                                        // unauthenticated until they drop or time out.
                                        if (_forbidConnections)
                                        {
                                            DisplayFormat("### Authorisation Refused: {0} ###", cmdPkt.UserId);

                                            var pkt = new CommandPacket(GeneratePacketId(), Command.ConnectionRefused, cmdPkt.UserId);
                                            SendPacket(client, pkt);
                                            return;
                                        }

                                        // Setting the dictionary value is what marks the
                                        // connection as authenticated; from the next packet on,
                                        // client_MessageArrived takes the handled path.
                                        _clientList[client] = cmdPkt.UserId;
                                        client.UserId = cmdPkt.UserId;
                                        client.UserName = GetUserName(user);
                                        DisplayFormat("Welcome {0}", client.FormattedId);
                                        // AddClient returning false only logs; the connection
                                        // still proceeds as logged in.
                                        if (!_clientGroupManager.AddClient(client, groupId))
                                        {
                                            DisplayFormat("Client {0} is already in the group dictionary", client.UserName);
                                        }

                                        _supergroupCache.AddUser(client.UserId);

                                        // notify other clients that this client has connected
                                        if (UserConnected != null)
                                        {
                                            var users = new List<UserDetails>();
                                            foreach (var loopClient in _clientList.Keys)
                                            {
                                                users.Add(new UserDetails(loopClient.UserId, loopClient.UserName, loopClient.IsSsl, loopClient.IsTracker));
                                            }
                                            UserConnected(this, new EventArgs<List<UserDetails>>(users));
                                        }

                                        // Sent last, after the group manager, supergroup cache and
                                        // UserConnected event have been updated, so the client is
                                        // fully registered when it gets confirmation.
                                        var establishedPkt = new CommandPacket(GeneratePacketId(), Command.ConnectionEstablished, client.UserId);
                                        SendPacket(client, establishedPkt);
                                    }
                                    else
                                    {
                                        DisplayFormat("User id {0} not found", cmdPkt.UserId);
                                        DisconnectClient(client);
                                        return;
                                    }
                                }
                                else
                                {
                                    // Any other command before Connect ends the connection, with
                                    // notification only if the client already carries a user ID
                                    // above zero.
                                    DisplayFormat("Received command {0} from {1} before Connect command", cmdPkt.Command, client.OriginalEndPoint);
                                    DisconnectClient(client);
                                }
                            }
                            else if (packet is GroupInvitePacket)
                            {
                                // Relayed unchanged, keeping its original packet ID, to the
                                // recipient's connection; no acknowledgement is sent for it and
                                // failures only display.
                                var grpInvitePkt = packet as GroupInvitePacket;
                                try
                                {
                                    var recipient = GetClientFromId(grpInvitePkt.RecipientId);
                                    if (recipient != null)
                                    {
                                        SendPacket(recipient, grpInvitePkt);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Display(ex);
                                }
                            }

                            // Only connections without a user name, that is ones that never
                            // completed Connect, may inject notifications this way.
                            if (packet is NotificationPacket && client.UserName == null)
                            {
                                User user;
                                int groupId;
                                // This comes from the livecomms forwarder now!
                                var notificationPkt = packet as NotificationPacket;
                                UserInGroup(notificationPkt.UserId, out user, out groupId);

                                var newClient = GetClientFromId(notificationPkt.UserId);
                                if (newClient != null)
                                {
                                    DisplayFormat("Sending notification {0} from {1}", notificationPkt.NotificationType, client.UserId);
                                    // A copy with a new packet ID is broadcast to the named user's
                                    // audience, the user included, not to the sender's.
                                    var notificationPktCopy = new NotificationPacket(GeneratePacketId(), notificationPkt.UserId, notificationPkt.NotificationType, notificationPkt.Param1, notificationPkt.Text);
                                    SendPacketToAll(newClient, notificationPktCopy, true);
                                }
                            }

                            handled = false;
                        }

                        if (handled)
                        {
                            if (IsTestUser(client.UserId) && packet is CommandPacket)
                            {
                                var cmdPkt = packet as CommandPacket;
                                DisplayFormat("Command {0} received from {1}", cmdPkt.Command, client.UserId);
                            }

                            // Process packet
                            ProcessPacket(client, packet);

                            // Send 'received' acknowledgement
                            var ack = new AckPacket(GeneratePacketId(), packet.PacketId);
                            SendPacket(client, ack);
                        }
                    }
                }
                else
                {
                    Display("Error: Failed to extract client");
                }
            }
            catch (Exception ex)
            {
                Display(ex);
            }
        }

        /// <summary>
        /// Called after any GroupChanged command, whether or not that user's connection was found
        /// here; the base does nothing.
        /// </summary>
        protected virtual void UserHasChangedGroups(int userId, int newGroupId)
        {
            // Subclasses should implement this - to check for escort groups and join the _supergroup if the group is a superasset group
        }

        /// <summary>
        /// Lists connections ordered by user ID, flagging those idle over 60 seconds with ***; it
        /// iterates over a sorted copy, so concurrent disconnects do not disturb the loop.
        /// </summary>
        private void DisplayConnectedUsers()
        {
            lock (_lockObject)
            {
                try
                {
                    Display("Active connections:");
                    if (_clientList.Count > 0)
                    {
                        foreach (var client in _clientList.Keys.OrderBy(c => c.UserId).ToList())
                        {
                            var idleTime = DateTime.UtcNow - client.LastUsed;
                            var staleMarker = (idleTime.TotalSeconds > 60) ? "***" : "";
                            if (client.IsConnected)
                            {
                                DisplayFormat("  {0} on {1} ({2:0.00} sec {3})", client.FormattedId, client.OriginalEndPoint, idleTime.TotalSeconds, staleMarker);
                            }
                            else
                            {
                                DisplayFormat("  Disconnected socket for {0} on {1} ({2:0.00} sec {3})", client.FormattedId, client.OriginalEndPoint, idleTime.TotalSeconds, staleMarker);
                            }
                        }
                    }
                    else
                    {
                        Display("  None");
                    }
                }
                catch (Exception ex)
                {
                    Display(ex);
                }
            }
        }

        /// <summary>
        /// Order matters: the socket is closed first, the UserDisconnected packet is sent while the
        /// client is still listed and grouped so GetClientGroupId can find its audience, and only
        /// then is it removed from the dictionary and the group manager. Users with ID 0 or below,
        /// including unauthenticated connections, get no notification and no group removal.
        /// </summary>
        protected void DisconnectClient(SocketClient client, bool notify = true)
        {
            DisplayFormat("Disconnecting {0} on {1}...", client.FormattedId, client.OriginalEndPoint);
            if (client.IsConnected)
            {
                if (Settings.VerboseLogging) { DisplayFormat("Closing {0} on {1}", client.FormattedId, client.OriginalEndPoint); }
            }
            else
            {
                if (Settings.VerboseLogging) { DisplayFormat(" ** {0} is not connected", client.FormattedId); }
            }
            client.Close();

            if (notify && client.UserId > 0)
            {
                if (Settings.VerboseLogging) { DisplayFormat("Sending disc for {0} on {1}", client.FormattedId, client.OriginalEndPoint); }
                // Notify clients (otherUsers) 
                var pkt = new CommandPacket(GeneratePacketId(), Command.UserDisconnected, client.UserId);
                // SendPacketToAll skips recipients sharing this user ID, so the closed connection
                // itself is not written to.
                SendPacketToAll(client, pkt);
            }

            if (RemoveClientFromDictionary(client))
            {
                if (Settings.VerboseLogging) { DisplayFormat("Removed {0} from client list", client.UserId); }
            }
            else
            {
                DisplayFormat("Error: Failed to remove {0} from client list", client.UserId);
            }

            if (client.UserId > 0)
            {
                if (_clientGroupManager.RemoveClient(client))
                {
                    if (Settings.VerboseLogging) { DisplayFormat("Removed {0} from group list", client.UserId); }
                }
                else
                {
                    DisplayFormat("Error: Failed to remove {0} from group list", client.UserId);
                }
            }

            ExtendedDisconnect(client);

            // notify other clients that this client has disconnected
            if (UserDisconnected != null)
            {
                var users = new List<UserDetails>();
                foreach (var loopClient in _clientList.Keys)
                {
                    users.Add(new UserDetails(loopClient.UserId, loopClient.UserName, loopClient.IsSsl, loopClient.IsTracker));
                }
                UserDisconnected(this, new EventArgs<List<UserDetails>>(users));
            }

            // Detached last, so a zero-length read raised by the close above can still reach
            // client_MessageArrived, which is harmless because the client is no longer connected.
            client.MessageArrived -= client_MessageArrived;
        }
        protected virtual void ExtendedDisconnect(SocketClient client) { }

        /// <summary>
        /// Uses the current UTC time in 100-nanosecond ticks as the ID, so IDs grow with time
        /// across calls and restarts.
        /// </summary>
        public static long GeneratePacketId()
        {
            var now = DateTime.Now;
            now = now.ToUniversalTime();
            return now.Ticks;
        }

        /// <summary>
        /// An entry that is already gone counts as removed, so disconnecting the same client twice
        /// does not log an error.
        /// </summary>
        private bool RemoveClientFromDictionary(SocketClient client)
        {
            if (!_clientList.ContainsKey(client))
            {
                return true;
            }

            int userId;
            return (_clientList.TryRemove(client, out userId));
        }

        public static void SendPacket(SocketClient client, Packet pkt)
        {
            client.SendPacket(pkt.ToBytes());
        }

        /// <summary>
        /// The packet is wrapped once and the same bytes go to every recipient. Recipients are
        /// chosen by IncludeUserInSend, then by group membership when the originator has a group
        /// above zero, otherwise by shared supergroup; a tracker originator reaches nobody. A
        /// failed send disconnects that recipient without notification.
        /// </summary>
        public void SendPacketToAll(SocketClient originator, Packet pkt, bool includeSender = false)
        {
            var data = SocketClient.WrapMessage(pkt.ToBytes());

            var groupId = GetClientGroupId(originator);

            var recipients = new List<SocketClient>();

            // Iterates over a copy so that DisconnectClient calls during sending, or connections
            // added meanwhile, do not disturb the loop.
            foreach (var client in _clientList.Keys.ToList())
            {
                if (!originator.IsTracker)
                {
                    if (IncludeUserInSend(originator.UserId, client.UserId))
                    {
                        recipients.Add(client);
                    }
                    else if (groupId > 0 && IncludeClientInSend(originator.UserId, client, groupId))
                    {
                        recipients.Add(client);
                    }
                    else if (groupId <= 0 && _supergroupCache.UsersInSameSupergroup(originator.UserId, client.UserId))
                    {
                        recipients.Add(client);
                    }
                }
            }

            foreach (var clientToSend in recipients)
            {
                if (_clientList.ContainsKey(clientToSend))
                {
                    // Skips unauthenticated entries and, unless includeSender is set, every
                    // connection of the originator's user ID, not just the originating one.
                    if (_clientList[clientToSend] >= 0 && (includeSender || clientToSend.UserId != originator.UserId))
                    {
                        try
                        {
                            clientToSend.SendData(data);
                        }
                        catch (Exception ex)
                        {
                            var errorText = string.Format("Error: Send to client {0} on {1} failed: {2}", clientToSend.FormattedId, clientToSend.OriginalEndPoint, ex.Message);
                            Display(errorText);
                            DisconnectClient(clientToSend, false);
                        }
                    }
                }
                else
                {
                    DisplayFormat("Error: Client {0} not found in list", clientToSend.UserId);
                }
            }
        }

        /// <summary>
        /// Converts a Stopwatch tick difference to milliseconds; for example, a difference equal to
        /// half of Stopwatch.Frequency gives 0.5 × 1000 = 500 ms.
        /// </summary>
        protected float GetMillisec(long end, long start)
        {
            return ((float)(end - start) / (float)Stopwatch.Frequency) * 1000;
        }

        /// <summary>
        /// Concatenates every wrapped packet into one buffer, so each recipient gets a single
        /// SendData call. Unlike SendPacketToAll, it does not exclude tracker originators; the
        /// selection and filtering are otherwise the same.
        /// </summary>
        public void SendPacketsToAll(SocketClient originator, List<Packet> pkts, bool includeSender = false)
        {
            var wrappedBytes = new List<byte>();
            foreach (var pkt in pkts)
            {
                wrappedBytes.AddRange(SocketClient.WrapMessage(pkt.ToBytes()));
            }
            var data = wrappedBytes.ToArray();
            
            var groupId = GetClientGroupId(originator);

            var recipients = new List<SocketClient>();

            foreach (var client in _clientList.Keys.ToList())
            {
                if (IncludeUserInSend(originator.UserId, client.UserId))
                {
                    recipients.Add(client);
                }
                else if (groupId > 0 && IncludeClientInSend(originator.UserId, client, groupId))
                {
                    recipients.Add(client);
                }
                else if (groupId <= 0 && _supergroupCache.UsersInSameSupergroup(originator.UserId, client.UserId))
                {
                    recipients.Add(client);
                }
            }

            // The timestamp is taken but not used below; GetMillisec is the helper that converts
            // such values.
            var start = Stopwatch.GetTimestamp();
            foreach (var clientToSend in recipients)
            {
                if (_clientList.ContainsKey(clientToSend))
                {
                    if (_clientList[clientToSend] >= 0 && (includeSender || clientToSend.UserId != originator.UserId))
                    {
                        try
                        {
                            _log.LogFormat(" ** sending to client {0} => {1} bytes", clientToSend.UserId, data.Length);
                            clientToSend.SendData(data);
                        }
                        catch 
                        {
                            var errorText = string.Format("Error: Send to client {0} on {1} failed", clientToSend.FormattedId, clientToSend.OriginalEndPoint);
                            Display(errorText);
                            DisconnectClient(clientToSend, false);
                        }
                    }
                }
                else
                {
                    DisplayFormat("Error: Client {0} not found in list", clientToSend.UserId);
                }
            }
        }

        /// <summary>
        /// A client qualifies by membership of the group, or, failing that, by IncludeUserInSend
        /// applied to the user ID stored for it; unauthenticated entries with -1 only qualify
        /// through group membership.
        /// </summary>
        protected bool IncludeClientInSend(int originatorId, SocketClient client, int groupId)
        {
            if (client == null) { return false; }

            var include = false;
            if (_clientGroupManager.IsClientInGroup(client, groupId))
            {
                include = true;
            }
            else if (_clientList.ContainsKey(client))
            {
                var userId = _clientList[client];
                if (userId >= 0)
                {
                    if (IncludeUserInSend(originatorId, userId))
                    {
                        include = true;
                    }
                }
            }

            return include;
        }

        /// <summary>
        /// The base adds no extra recipients; overrides can include users regardless of group or
        /// supergroup.
        /// </summary>
        public virtual bool IncludeUserInSend(int originatorId, int recipientId)
        {
            return false;
        }

        protected int GetClientGroupId(SocketClient client)
        {
            return _clientGroupManager.GetGroup(client);

        }

        private static string GetUserName(User user)
        {
            return (user != null) ? user.UserName : "**User not found**";
        }

        public SocketClient GetClientFromId(int userId)
        {
            // Returns the first matching connection in dictionary enumeration order, so with
            // several connections for one user the choice is not fixed; it returns null when none
            // match.
            return (_clientList.Where(kvp => kvp.Value == userId).Select(kvp => kvp.Key)).FirstOrDefault();
        }

        /// <summary>
        /// Must report a null user for unknown IDs, since Connect treats that as a reason to
        /// disconnect; the group ID is used to join the group manager.
        /// </summary>
        public abstract bool UserInGroup(int id, out User user, out int groupId);
        /// <summary>
        /// Receives only packets from authenticated connections; the caller sends the
        /// acknowledgement after it returns.
        /// </summary>
        protected abstract void ProcessPacket(SocketClient client, Packet packet);
    }

}
