/*
 * Abstract client for the real-time server over plain TCP or SSL, optionally through an HTTP proxy
 * tunnel. Once the socket connects it sends a Connect command. The server's ConnectionEstablished
 * reply marks the client ready and resends all packets still awaiting acknowledgment. A one-second
 * housekeeping timer sends a ping every 10 seconds and reconnects after 30 seconds without
 * incoming data. It also performs the randomly delayed reconnects scheduled after send failures.
 * Packets other than Location are held in a pending set until an ack with their id arrives, and
 * can be persisted through PacketSerialiser. Subclasses supply Name, ProcessCommand and
 * ProcessMessage.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using Garvelin.Common;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

using Garvelin.ThunderCloud.LiveComms;
using CommsPacket = Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.ThunderCloud.Client.RealtimeServices
{
    public abstract class ThunderCloudNetworkClient : IDisposable
    {
        /// <summary>
        /// Replaced on every Connect and set to null by Disconnect. Null means there is no usable
        /// connection.
        /// </summary>
        private SocketClient _socketClient;
        Socket _socket;

        /// <summary>
        /// Shared by all instances and used only to spread delayed reconnects over 0 to 10 seconds.
        /// </summary>
        static Random _random = new Random((int)DateTime.Now.Ticks);

        protected readonly int _thunderCloudUserId;
        private Timer _housekeepingTimer;
        /// <summary>
        /// _reconnectTime is the moment a delayed reconnect is due. It is acted on only while
        /// _waitingBeforeConnect is true.
        /// </summary>
        private DateTime _reconnectTime;
        private bool _waitingBeforeConnect;
        private readonly string _ipAddress;
        private readonly int _port;
        /// <summary>
        /// Packets awaiting an ack, keyed by PacketId. Callers lock this object. When caching is
        /// on, HandleConnected replaces it with the dictionary loaded from disk.
        /// </summary>
        private IDictionary<long, Packet> _packetsAwaitingAcknowledgment;
        /// <summary>
        /// Set to true only by the server's ConnectionEstablished command, and cleared by
        /// Disconnect and Dispose. SendPacket transmits only while it is true.
        /// </summary>
        private bool _isReady;
        /// <summary>
        /// Cleared when the server refuses the connection, which stops pings and silence-triggered
        /// reconnects. Set again on ConnectionEstablished.
        /// </summary>
        private bool _reconnectIfLost;
        protected bool _isSsl;
        /// <summary>
        /// When true, every change to the pending set is written to disk, and the saved set is
        /// reloaded on connect. Nothing in this class sets it.
        /// </summary>
        protected bool _cachePackets;

        /// <summary>
        /// These counters are updated only while _logging is true.
        /// </summary>
        private int _bytesUploaded;
        private int _bytesDownloaded;

        /// <summary>
        /// The Enabled setter connects or disconnects only once this is true. Nothing in this class
        /// sets it.
        /// </summary>
        protected bool _initialised;
        bool _logging;
        private bool _enabled;        

        /// <summary>
        /// Set by Connect and cleared once the connect attempt finishes, successfully or not. It
        /// stops overlapping attempts and pauses the silence check while one is in flight.
        /// </summary>
        bool _connectionPending;

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;

                if (_initialised)
                {
                    if (_enabled)
                    {
                        Connect();
                    }
                    else
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Reset by Connect, by a successful connect and by every arriving message. The 30-second
        /// silence check compares against this value.
        /// </summary>
        DateTime _lastReceiveTime = DateTime.Now;
        DateTime _lastPingTime = DateTime.Now;

        /// <summary>
        /// The connect starts before the timer exists, so the first housekeeping tick comes about
        /// one second after construction.
        /// </summary>
        public ThunderCloudNetworkClient(int thunderCloudUserId, string ipAddress, int port, bool isSsl,
                                         bool connectImmediately = true)
        {
            _thunderCloudUserId = thunderCloudUserId;
            _ipAddress = ipAddress;
            _port = port;
            _reconnectIfLost = true;
            _enabled = true;

            _packetsAwaitingAcknowledgment = new SortedDictionary<long, Packet>();

            _isSsl = isSsl;

            if (connectImmediately)
            {
                Connect();
            }

            // System.Timers fires on thread-pool threads, so ticks can run at the same time as
            // socket callbacks.
            _housekeepingTimer = new Timer(1000);
            _housekeepingTimer.Elapsed += OnHousekeepingTimer_Elapsed;
            _housekeepingTimer.Start();
        }

        void OnHousekeepingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Pings go out every 10 seconds and any reply refreshes _lastReceiveTime. More than 30
            // seconds of silence therefore means roughly three pings went unanswered. A connect
            // attempt that failed also leads here: Connect reset the time, so the retry comes
            // about 30 seconds later.
            if (!_connectionPending && Enabled && _reconnectIfLost)
            {
				if ((DateTime.Now - _lastReceiveTime).TotalSeconds > 30)
                {
                    Console.WriteLine("*** Connection timer elapsed for {1} - last recieved {0}", (DateTime.Now - _lastReceiveTime).TotalSeconds, _thunderCloudUserId);
					Reconnect();
                }
            }

            if (Enabled && _reconnectIfLost)
            {
				// A ping is attempted even without a connection. SendCommandPacket skips the send
				// when there is no socket client.
				if ((DateTime.Now - _lastPingTime).TotalSeconds > 10)
                {
                    SendCommandPacket(global::Garvelin.ThunderCloud.LiveComms.CommsPacket.Command.Ping);
                    _lastPingTime = DateTime.Now;
                }
            }

            // This check does not test Enabled, because Connect itself does nothing while the
            // client is disabled.
            if (_waitingBeforeConnect && DateTime.Now > _reconnectTime)
            {
                _waitingBeforeConnect = false;
                Connect();
            }
        }

        public void Dispose()
        {
            // The timer is stopped and unhooked before disconnecting, so a tick cannot start a new
            // connection afterwards.
            _isReady = false;

            _housekeepingTimer.Stop();
            _housekeepingTimer.Elapsed -= OnHousekeepingTimer_Elapsed;
            _housekeepingTimer.Dispose();

            Disconnect();
        }

        /// <summary>
        /// Accepts a certificate only when there are no policy errors. Returning false makes
        /// AuthenticateAsClient throw AuthenticationException.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if(sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            Logging.Instance.LogError("Certificate error", sslPolicyErrors.ToString());
            return false;
        }

        /// <summary>
        /// If the client is disabled, this only resets the silence timer. If an attempt is already
        /// pending, it returns at once.
        /// </summary>
        public void Connect()
        {
            if (_connectionPending)
            {
                return;
            }

            _lastReceiveTime = DateTime.Now;

            if (_enabled)
            {
                _connectionPending = true;

                Console.WriteLine("{0} Connect", GetType().Name);

                TcpClient tcpClient;

                if (!_isSsl)
                {
                    // The plain path only prepares the client here. The connect itself starts
                    // below and completes through HandleConnected.
                    tcpClient = new TcpClient(AddressFamily.InterNetwork);
                    tcpClient.ReceiveTimeout = tcpClient.SendTimeout = 60000;
                    _socketClient = new SocketClient(tcpClient, 8*1024);
                }
                else
                {
                    try
                    {
                        NetworkStream networkStream;

                        // The SSL path is synchronous: a TCP connection, direct or tunnelled, then
                        // the handshake, validated against _ipAddress as the server name.
                        GetProxyClient(out tcpClient, out networkStream);

                        var ssl = new SslStream(networkStream, false, ValidateServerCertificate, null);

                        try
                        {
                            Console.WriteLine("{0} Authenticating client for SSL", GetType().Name);

                            ssl.AuthenticateAsClient(_ipAddress);

                            _socketClient = new SocketClient(tcpClient, ssl, 8 * 1024);
                        }
                        catch (AuthenticationException ex)
                        {
                            Logging.Instance.LogError("Client Authentication error", ex.Message);
                            if(ex.InnerException != null)
                            {
                                Logging.Instance.LogError("inner exception", ex.InnerException.Message);
                            }
                            _socketClient.Close();
                            _socketClient = null;
                            _connectionPending = false;
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Proxy, DNS or socket failures leave the client without a connection and
                        // nothing pending. The housekeeping timer's silence check retries later.
                        Console.WriteLine("Failed to connect: {0}", ex.Message);

                        if (_socketClient != null)
                        {
                            _socketClient.Close();
                            _socketClient = null;
                        }

                        _connectionPending = false;
                        return;
                    }
                }

                // Handlers are attached only after the client is fully built. Disconnect removes
                // them before the client is dropped.
                _socketClient.Connected += HandleConnected;
                _socketClient.MessageArrived += HandleMessageArrived;
                _socketClient.Disconnected += HandleDisconnected;

                if (_isSsl)
                {
                    // An SSL stream is already connected at this point, so reading starts now and
                    // the connected event is raised directly, with success set.
                    _socketClient.SetupRecieveCallback();
                    HandleConnected(this, new SocketConnectedEventArgs(true, ""));
                }
                else
                {
                    _socketClient.Connect(new IPEndPoint(IPAddress.Parse(_ipAddress), _port));
                }
            }
        }

        private void GetProxyClient(out TcpClient tcpClient, out NetworkStream networkStream)
        {
            var uri = new Uri("https://" + _ipAddress);

            // getProxy() – Returns the proxy for the requested URI.
            Uri proxyURI = System.Net.WebRequest.GetSystemWebProxy().GetProxy(uri);

            if (proxyURI != null && proxyURI.Host != _ipAddress)
            {
                var proxyHost = proxyURI.DnsSafeHost.Replace("localhost", "127.0.0.1");

                tcpClient = new TcpClient(proxyHost, proxyURI.Port);
                networkStream = tcpClient.GetStream();

                Console.WriteLine("{0} Establishing TCP tunnel..", GetType().Name);

                // connect to the proxy server, and the CONNECT request
                byte[] connectBytes = System.Text.Encoding.UTF8.GetBytes(String.Format("CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}\r\n\r\n", _ipAddress, _port));
                networkStream.Write(connectBytes, 0, connectBytes.Length);
                networkStream.Flush();

                // read the result
                var responseBytes = new byte[2048];
                var responseBytesRead = networkStream.Read(responseBytes, 0, responseBytes.Length);
                Console.WriteLine("{0} Tunnel response: {1}", GetType().Name, System.Text.Encoding.UTF8.GetString(responseBytes, 0, responseBytesRead));
            }
            else
            {
                tcpClient = new TcpClient(_ipAddress, _port);
                networkStream = tcpClient.GetStream();
            }

        }

        public int ThunderCloudUserId
        {
            get { return _thunderCloudUserId; }
        }

        /// <summary>
        /// On failure, only the pending flag is cleared, and the timer's silence check retries. On
        /// success, the saved pending set is loaded before the Connect command is sent. The
        /// server's ConnectionEstablished reply then triggers the resend in HandleMessageArrived.
        /// </summary>
        private void HandleConnected(object sender, SocketConnectedEventArgs e)
        {
            _connectionPending = false;

            if (!e.Connected)
            {
                Console.WriteLine("{0} Connection error: {1}", GetType().Name, e.Error);
            }
            else
            {
                Console.WriteLine("{0} Connected", GetType().Name);

                _lastReceiveTime = DateTime.Now;

                if (_cachePackets)
                {
                    _packetsAwaitingAcknowledgment = PacketSerialiser.DeserialisePackets();
                }

                SendCommandPacket(global::Garvelin.ThunderCloud.LiveComms.CommsPacket.Command.Connect);
            }
        }

        /// <summary>
        /// A hook for subclasses, called after the pending packets have been resent on
        /// ConnectionEstablished.
        /// </summary>
        protected virtual void ConnectionEstablished(){

        }

        /// <summary>
        /// This only tears down the connection. Reconnecting is left to the housekeeping timer.
        /// </summary>
        void HandleDisconnected(object sender, EventArgs e)
        {
            Console.WriteLine("{0} Disconnected", GetType().Name);
            Disconnect();
        }

        private void HandleMessageArrived(object sender, MessageArrivedEventArgs e)
        {
            // Every arrival, even an empty one, counts as activity for the silence check.
            _lastReceiveTime = DateTime.Now;

            var dataReceived = e.Data;

            if (dataReceived == null || dataReceived.Length == 0)
            {
                Logging.Instance.LogInformation("ThunderCloudNetworkClient.HandleMessageArrived - no data - " + GetType().Name);
                return;
            }

            if (_logging)
            {
                _bytesDownloaded += e.Data.Length;
                Console.WriteLine("Bytes Downloaded {0} : {1}", GetType().Name, _bytesDownloaded);
            }

            var packet = CommsPacket.Packet.PacketFromBytes(dataReceived);

            if (packet is CommandPacket)
            {
                var commandPacket = packet as CommandPacket;

                switch (commandPacket.Command)
                {
                    case CommsPacket.Command.PingResponse:
                        //ignore
                        return;
                    case CommsPacket.Command.Disconnect:
                        Console.WriteLine("{0} Client was disconnected by server", GetType().Name);
                        Disconnect();
                        return;
                    // The pending set is copied, cleared and saved empty, which deletes the cache
                    // file. It is then refilled as SendPacket re-queues and resends each copied
                    // packet. SendPacket takes this same lock again, which Monitor allows on the
                    // same thread.
                    case CommsPacket.Command.ConnectionEstablished:
                        Console.WriteLine("--- {0} Connection Established", GetType().Name);
                        _isReady = true;
                        _reconnectIfLost = true;

                        lock (_packetsAwaitingAcknowledgment)
                        {
							var packetsToSend = new List<Packet> (_packetsAwaitingAcknowledgment.Values);

							_packetsAwaitingAcknowledgment.Clear ();

							if (_cachePackets) {
								PacketSerialiser.SerialisePackets (_packetsAwaitingAcknowledgment);
							}

							foreach(var p in packetsToSend){
								SendPacket(p);
							}
                        }

                        ConnectionEstablished();

                        return;
                    // Turning off reconnection comes before the subclass is notified. After the
                    // break, nothing else runs.
                    case CommsPacket.Command.ConnectionRefused:
                        _reconnectIfLost = false;
                        ProcessCommand(commandPacket);
                        break;
                    default:
                        ProcessCommand(commandPacket);
                        return;
                }
            }
            else if (packet is AckPacket)
            {
                // Acks for unknown ids are ignored. The cache is rewritten only when an entry was
                // actually removed.
                var ackPacket = (AckPacket)packet;

                lock (_packetsAwaitingAcknowledgment)
                {
                    if (_packetsAwaitingAcknowledgment.ContainsKey(ackPacket.AckId))
                    {
                        _packetsAwaitingAcknowledgment.Remove(ackPacket.AckId);

                        if (_cachePackets)
                        {
                            PacketSerialiser.SerialisePackets(_packetsAwaitingAcknowledgment);
                        }
                    }
                }
            }
            else
            {
                // Any other packet goes to the subclass, with its first byte read as the
                // PacketType.
                ProcessMessage((PacketType)dataReceived[0], dataReceived);
            }
        }

        /// <summary>
        /// Handlers are detached before closing, so a late callback from the old socket client
        /// cannot tear down a new one. Neither _connectionPending nor the pending packets are
        /// touched here.
        /// </summary>
        public void Disconnect()
        {
            Console.WriteLine("{0} - Disconnect", GetType().Name);

            try
            {
                _isReady = false;
                if (_socketClient != null)
                {
                    _socketClient.Connected -= HandleConnected;
                    _socketClient.Disconnected -= HandleDisconnected;
                    _socketClient.MessageArrived -= HandleMessageArrived;

                    if (_socketClient.IsConnected)
                    {
                        _socketClient.Disconnect(false);

                        if(_socket != null)
                        {
                            _socket.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                _socket = null;
                _socketClient = null;
            }
        }

        public void Reconnect()
        {
            Console.WriteLine("{0} - Reconnecting...", GetType().Name);
            Disconnect();
            Connect();
        }

        /// <summary>
        /// Commands are sent whenever a socket client exists, ready or not. This lets the Connect
        /// command go out before ConnectionEstablished. Commands are never queued for
        /// acknowledgment.
        /// </summary>
        protected void SendCommandPacket(CommsPacket.Command command)
        {
            var packet = new CommsPacket.CommandPacket(DateTime.Now.Ticks, command, ThunderCloudUserId);

            try
            {
                if (_socketClient != null)
                {
                    _socketClient.SendPacket(packet.ToBytes());
                }

                if (_logging)
                {
                    _bytesUploaded += packet.GetSize();
                    Console.WriteLine("Bytes uploaded {0}: {1}", GetType().Name, _bytesUploaded);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("ThunderCloudNetworkClient.SendCommandPacket()", ex);
                ReconnectWithDelay();
            }
        }

        /// <summary>
        /// Packets other than Location are queued by PacketId before any send attempt. One sent
        /// while not ready waits for the next ConnectionEstablished. If an id is already queued,
        /// the first packet is kept. Location packets are sent only while ready and are otherwise
        /// dropped.
        /// </summary>
        protected void SendPacket(CommsPacket.Packet packet)
        {
            if (packet.PacketType != CommsPacket.PacketType.Location)
            {
                lock (_packetsAwaitingAcknowledgment)
                {
                    if (!_packetsAwaitingAcknowledgment.ContainsKey(packet.PacketId))
                    {
                        _packetsAwaitingAcknowledgment.Add(packet.PacketId, packet);
                    }

                    if (_cachePackets)
                    {
                        PacketSerialiser.SerialisePackets(_packetsAwaitingAcknowledgment);
                    }
                }
            }

            if (_isReady)
            {
                try
                {
                    _socketClient.SendPacket(packet.ToBytes());

                    if (_logging)
                    {
                        _bytesUploaded += packet.GetSize();
                        Console.WriteLine("Bytes uploaded {0}: {1}", GetType().Name, _bytesUploaded);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError("ThunderCloudNetworkClient.SendPacket()", ex);
                    ReconnectWithDelay();
                }
            }
        }

        /// <summary>
        /// For example, NextDouble returning 0.37 gives a 3.7-second delay. The timer checks once a
        /// second, so Connect runs on the first tick after that. The client disconnects now, and
        /// the timer does the connecting.
        /// </summary>
        private void ReconnectWithDelay()
        {
            Console.WriteLine("{0} - Delayed Reconnecting...", GetType().Name);
            _reconnectTime = DateTime.Now + TimeSpan.FromSeconds(_random.NextDouble() * 10);
            _waitingBeforeConnect = true;
            Disconnect();
        }

        public DateTime LastUpdateReceived { get { return _lastReceiveTime; } }

        /// <summary>
        /// Returns true when the connection is ready, and also when the server refused it and
        /// reconnecting has stopped.
        /// </summary>
        public bool ConnectionActive()
        {
            return !_reconnectIfLost || _isReady;
        }

        /// <summary>
        /// Called on socket callback threads, with every received command not handled by this
        /// class.
        /// </summary>
        abstract protected void ProcessCommand(CommandPacket command);
        abstract protected void ProcessMessage(CommsPacket.PacketType packetType, byte[] data);
        abstract public string Name { get; }

    }
}
