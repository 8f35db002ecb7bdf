/*
 * Represents one peer: a ConnectionWrapper does the transport work, and this class adds identity
 * fields such as user, group and tracker flags, plus helpers for sending length-prefixed packets.
 * The constructors pick the transport: a raw Socket, a TcpClient, or a TcpClient with an
 * SslStream. They hook the wrapper's four events so subscribers see this client as sender. Callers
 * connect or arm receiving, send with SendPacket, and tear down with Disconnect or Dispose.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;

namespace Garvelin.ThunderCloud.LiveComms
{
    public class SocketClient : ISocketClient, IDisposable
    {
        public event EventHandler<MessageArrivedEventArgs> MessageArrived;
        public event EventHandler<SocketConnectedEventArgs> Connected;
        public event EventHandler<EventArgs> Disconnected;
        public event EventHandler<MessageSentEventArgs> MessageSent;

        private readonly ConnectionWrapper _connection;

        public int UserId { get; set; }

        public string UserName { get; set; }

        public int? SupergroupId { get; set; }

        public int? ClassId { get; set; }

        public EndPoint OriginalEndPoint
        {
            get { return _connection?.RemoteEndPoint; }
        }

        /// <summary>
        /// Formats as "UserId (name)", adding an asterisk for SSL and using "Unknown" for a null or
        /// empty name. For example, UserId 42 with no name over SSL gives "42 (Unknown)*".
        /// </summary>
        public string FormattedId
        {
            get
            {
                var user = UserName;
                if (string.IsNullOrEmpty(user))
                {
                    user = "Unknown";
                }

                return string.Format("{0} ({1}){2}", UserId, user, IsSsl ? "*" : "");
            }
        }

        public DateTime? PendingConnectionTime { get; set; }

        public bool IsConnected
        {
            get { return _connection != null && _connection.IsConnected; }
        }

        public DateTime LastUsed
        {
            get { return _connection.LastUsed; }
        }

        public bool IsSsl
        {
            get { return _connection is SslTcpClientConnection; }
        }

        public bool IsTracker { get; set; }

        public int? GroupId { get; set; }

        public SocketClient(ConnectionWrapper conn)
        {
            _connection = conn;
            HookUpEvents();
        }

        public SocketClient(Socket socket, int maxMessageSize)
            : this(new SocketConnection(socket, maxMessageSize))
        {
        }

        public SocketClient(TcpClient client, int maxMessageSize)
            : this(new TcpClientConnection(client, maxMessageSize))
        {
        }

        public SocketClient(TcpClient client, SslStream sslStream, int maxMessageSize)
            : this(new SslTcpClientConnection(client, sslStream, maxMessageSize))
        {
        }

        /// <summary>
        /// The lambda reads UserId each time a message is logged, so later changes to UserId show
        /// up in the tags.
        /// </summary>
        public void SetLogger(Action<string, int> logAction)
        {
            _connection.LoggerAction = s => logAction(s, UserId);
        }

        private void HookUpEvents()
        {
            _connection.Connected += (o, e) => Connected?.Invoke(this, e);
            _connection.Disconnected += (o, e) => Disconnected?.Invoke(this, e);
            _connection.MessageArrived += (o, e) => MessageArrived?.Invoke(this, e);
            _connection.MessageSent += (sim, e) => MessageSent?.Invoke(this, e);
        }

        /// <summary>
        /// Output is the 4-byte length from BitConverter, in the machine's byte order, followed by
        /// the payload. For example, a 3-byte message becomes 7 bytes starting with the Int32 value
        /// 3, which the connection classes read back with BitConverter.ToInt32.
        /// </summary>
        public static byte[] WrapMessage(byte[] message)
        {
            // Get the length prefix for the message
            var lengthPrefix = BitConverter.GetBytes(message.Length);

            // Create a buffer for the prefixed message
            var prefixedMessage = new byte[lengthPrefix.Length + message.Length];

            // Copy the length prefix and the message to the buffer
            lengthPrefix.CopyTo(prefixedMessage, 0);
            message.CopyTo(prefixedMessage, lengthPrefix.Length);
            return prefixedMessage;
        }

        public IAsyncResult Connect(IPEndPoint epServer)
        {
            return _connection.BeginConnect(epServer);
        }

        public IAsyncResult Connect(DnsEndPoint epServer)
        {
            return _connection.BeginConnect(epServer);
        }

        public void Close()
        {
            _connection.Close();
        }

        /// <summary>
        /// Needed for connections that did not go through Connect, such as ones built from an
        /// accepted socket, because both connect callbacks already start receiving.
        /// </summary>
        public void SetupRecieveCallback()
        {
            _connection.BeginReceive();
        }

        private string GetClientId()
        {
            // connecting clients will identify with username.
            if (!string.IsNullOrEmpty(UserName))
            {
                return UserName;
            }

            // otherwise we identify with the remote endpoint (IP:port)
            return OriginalEndPoint.ToString();
        }

        /// <summary>
        /// The wrapper's Close raises no event, so Disconnected comes only from this client, and
        /// only when raiseEvent is true.
        /// </summary>
        public void Disconnect(bool raiseEvent = false)
        {
            Close();

            if (raiseEvent)
            {
                Disconnected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// When the wrapper is not connected, the framed packet is dropped and only a log line is
        /// written.
        /// </summary>
        public virtual void SendPacket(byte[] data)
        {
            var wrappedData = WrapMessage(data);
            if (_connection.IsConnected)
            {
                SendData(wrappedData);
            }
            else
            {
                _connection.LoggerAction?.Invoke("Not connected; Can't send Packet data.");
            }
        }

        public virtual void SendData(byte[] data)
        {
            _connection.SendData(data);
        }

        /// <summary>
        /// The lifted comparison is false for null, zero and negative values, so those leave
        /// GroupId unchanged.
        /// </summary>
        public virtual void SetGroupId(int? groupId)
        {
            if (groupId > 0)
            {
                GroupId = groupId;
            }
        }

        public override string ToString()
        {
            return FormattedId;
        }

        /// <summary>
        /// Compares user identity, the tracker and SSL flags, and the wrappers through
        /// ConnectionWrapper.Equals, which matches RemoteEndPoint and LastUsed.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((obj is SocketClient other) == false)
            {
                return false;
            }

            var userIdMatch        = UserId == other.UserId;
            var userNameMatch      = UserName == other.UserName;
            var clientMatch        = _connection.Equals(other._connection);
            var isTrackerMatch     = IsTracker == other.IsTracker;
            var isSslMatch         = IsSsl == other.IsSsl;

            // For the socket connection, we ignore the actual state and remote endpoint. These will always be different.
            return userIdMatch && userNameMatch && clientMatch && isTrackerMatch && isSslMatch;
        }

        public override int GetHashCode()
        {
            return _connection.GetHashCode();
        }

        private bool _disposed;

        /// <summary>
        /// Repeated calls return early. Neither SocketConnection nor SslTcpClientConnection
        /// implements IDisposable, so for them the wrapper is not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            if (_connection is IDisposable)
            {
                ((IDisposable)_connection).Dispose();
            }
        }
    }

    /// <summary>
    /// Connected is the socket state after the attempt, and Error is the failure text, which both
    /// connection classes leave as "" on success.
    /// </summary>
    public class SocketConnectedEventArgs : EventArgs
    {
        public bool Connected { get; private set; }

        public string Error { get; private set; }

        public SocketConnectedEventArgs(bool connected, string error)
        {
            Connected = connected;
            Error     = error;
        }
    }
}
