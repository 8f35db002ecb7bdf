extern alias server;

using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using server::Garvelin.ThunderCloud.LiveComms;
using server::Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.MissionControl.Tests.LiveComms
{
    /// <summary>
    /// A live-comms client made of the 034 codec's own socket classes (SocketClient over a
    /// TcpClientConnection), as the 031 clients use them: it connects, sends CONNECT with its user
    /// id and keeps every packet the server sends.
    /// </summary>
    public sealed class CodecClient : IDisposable
    {
        private readonly SocketClient _socket;
        private readonly BlockingCollection<Packet> _received = new BlockingCollection<Packet>();

        public int UserId { get; }
        public bool Closed { get; private set; }

        public CodecClient(int port, int userId)
        {
            UserId = userId;
            _socket = new SocketClient(new TcpClient(AddressFamily.InterNetwork), 8 * 1024);
            var connected = new BlockingCollection<bool>();
            _socket.Connected += (s, e) => connected.Add(e.Connected);
            _socket.MessageArrived += (s, e) =>
            {
                if (e.Data.Length == 0) { Closed = true; _received.Add(null); }
                else { _received.Add(Packet.PacketFromBytes(e.Data)); }
            };
            _socket.Disconnected += (s, e) => { Closed = true; _received.Add(null); };
            _socket.Connect(new IPEndPoint(IPAddress.Loopback, port));

            bool ok;
            if (!connected.TryTake(out ok, 10000) || !ok)
            {
                throw new InvalidOperationException("Could not connect to port " + port);
            }

            Send(new CommandPacket(DateTime.UtcNow.Ticks, Command.Connect, userId));
        }

        public void Send(Packet packet)
        {
            _socket.SendPacket(packet.ToBytes());
        }

        /// <summary>
        /// The first packet received of type T that fits, skipping the others; null when the server
        /// closes the connection or nothing fits within ten seconds.
        /// </summary>
        public T Receive<T>(Func<T, bool> fits = null) where T : Packet
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            Packet packet;
            while (_received.TryTake(out packet, Math.Max(0, (int)(until - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (packet == null)
                {
                    return null;
                }
                if (packet is T && (fits == null || fits((T)packet)))
                {
                    return (T)packet;
                }
            }
            return null;
        }

        public CommandPacket ReceiveCommand(Command command)
        {
            return Receive<CommandPacket>(c => c.Command == command);
        }

        public void Dispose()
        {
            _socket.Close();
        }
    }
}
