/*
 * Sends packets to the host named in the liveserviceshost setting over a short-lived TCP
 * connection. Each Send method stores what to send in _packet, _packets and _delayMs and then
 * starts a connection. The Connected handler sends the single packet, then the list with a pause
 * before each item, then waits and disconnects. These fields are read only when Connected fires,
 * so starting another send on the same helper before then can replace what goes out.
 * GeneratePacketId gives increasing ids shared by every instance.
 */
using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.General;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Garvelin.ThunderCloud.LiveComms
{
    public class TcpHelper
    {
        private SocketClient _client;
        private int _port;
        private int _userId;
        private Packet _packet;
        private int _delayMs;
        private IList<Packet> _packets;

        public TcpHelper(int port, int userId)
        {
            _port = port;
            _userId = userId;

            var sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _client = new SocketClient(sock, 8092);

            _client.Connected += _client_Connected;
            _client.MessageArrived += _client_MessageArrived;
            _client.Disconnected += _client_Disconnected;
        }

        private void _client_Disconnected(object sender, EventArgs e)
        {
            Console.WriteLine("Disconnected event received");
        }

        /// <summary>
        /// Sends and closes within this one handler. The sleeps block the thread that raised
        /// Connected, and after the last packet it waits _delayMs plus 2000 ms before
        /// disconnecting.
        /// </summary>
        private void _client_Connected(object sender, SocketConnectedEventArgs e)
        {
            if (e.Connected)
            {
                Console.WriteLine("Connected event received");
                if (_packet != null)
                {
                    _client.SendPacket(_packet.ToBytes());
                }
                if (_packets != null)
                {
                    foreach (Packet pkt in _packets)
                    {
                        // The delay comes before each list packet, including the first; with a
                        // delay of 100 ms and three packets, the sends start at roughly 100, 200
                        // and 300 ms.
                        System.Threading.Thread.Sleep(_delayMs);
                        _client.SendPacket(pkt.ToBytes());
                    }
                }
                System.Threading.Thread.Sleep(_delayMs);
                System.Threading.Thread.Sleep(2000);
                _client.Disconnect(false);
            }
            else
            {
                Console.WriteLine("Connection error: {0}", e.Error);
            }
        }

        /// <summary>
        /// Only a Disconnect command from the server is acted on. Any other parsed packet is
        /// ignored, and data that parses to null is logged as UTF-8 text.
        /// </summary>
        public void _client_MessageArrived(object sender, MessageArrivedEventArgs e)
        {
            var data = e.Data;
            if (e == null || e.Data == null || e.Data.Length == 0)
            {
                Console.WriteLine("Received message Data is null/zero length");
            }
            else
            {
                var pkt = Packet.PacketFromBytes(data);
                if (pkt == null)
                {
                    Console.WriteLine("Received message generated a null packet, but has data: " + Encoding.UTF8.GetString(data));
                }
                else if (pkt is CommandPacket && ((CommandPacket)pkt).Command == Command.Disconnect)
                {
                    Console.WriteLine("Client was disconnected by server");
                    _client.Disconnect(false);
                }
            }
        }

        private DnsEndPoint GetEndpoint()
        {
            return new DnsEndPoint(ConfigHelper.GetAppSetting("liveserviceshost"), _port);
        }

        public void SendTimelineMessage(string text)
        {
            _packet = null;
            _packets = new List<Packet>();
            _packets.Add(new CommandPacket(GeneratePacketId(), Command.Connect, _userId));
            _packets.Add(new TextPacket(GeneratePacketId(), _userId, text));

            _client.Connect(GetEndpoint());
        }

        /// <summary>
        /// The Connect command still uses this helper's user, while the text is attributed to
        /// sendingUserId.
        /// </summary>
        public void SendTimelineMessageOnBehalfOf(string text, int sendingUserId)
        {
            _packet = null;
            _packets = new List<Packet>();
            _packets.Add(new CommandPacket(GeneratePacketId(), Command.Connect, _userId));
            _packets.Add(new TextPacket(GeneratePacketId(), sendingUserId, text));

            _client.Connect(GetEndpoint());
        }

        public void SendExternalTimelineMessage(string text)
        {
            _packet = null;
            _packets = new List<Packet>();
            _packets.Add(new CommandPacket(GeneratePacketId(), Command.Connect, _userId));
            _packets.Add(new TextPacket(GeneratePacketId(), _userId, text));
            // Unlike SendTimelineMessage, this also sends a Disconnect command after the text,
            // before the handler closes the socket.
            _packets.Add(new CommandPacket(GeneratePacketId(), Command.Disconnect, _userId));

            _client.Connect(GetEndpoint());
        }

        public void SendGroupChange()
        {
            _packet = new CommandPacket(GeneratePacketId(), Command.GroupChanged, _userId);
            _packets = null;
            _client.Connect(GetEndpoint());
        }

        /// <summary>
        /// The user list is projected lazily, so it is enumerated inside the other overload's loop.
        /// </summary>
        public void SendGroupChanges(IList<User> users)
        {
            var ids = users.Select(u => u.Id);
            if (ids != null)
            {
                SendGroupChanges(ids);
            }
        }

        /// <summary>
        /// Leaves _packet and _delayMs as they were, so a single packet stored by an earlier
        /// SendPacket or SendGroupChange is sent ahead of this list.
        /// </summary>
        public void SendGroupChanges(IEnumerable<int> userIds)
        {
            _packets = new List<Packet>();
            foreach (var userId in userIds)
            {
                _packets.Add(new CommandPacket(GeneratePacketId(), Command.GroupChanged, userId));
            }
            _client.Connect(GetEndpoint());
        }

        public void SendPacket(Packet pkt)
        {
            _packet = pkt;
            _packets = null;
            _client.Connect(GetEndpoint());
        }

        /// <summary>
        /// The list is kept by reference, not copied, so changes to pkts before Connected fires
        /// change what is sent; _packet is not cleared.
        /// </summary>
        public void SendPackets(List<Packet> pkts, int delayMs = 0)
        {
            _delayMs = delayMs;
            _packets = pkts;
            _client.Connect(GetEndpoint());
        }

        /// <summary>
        /// Creates a new helper for each call on the WhiteboardPort setting, which defaults to
        /// 60004, and uses userId for both the helper and the packet.
        /// </summary>
        public static void SendNotification(int userId, NotificationType type, int param1, string text)
        {
            TcpHelper helper = new TcpHelper(ConfigHelper.GetAppSettingInt("WhiteboardPort", 60004), userId);
            helper.SendPacket(new NotificationPacket(GeneratePacketId(), userId, type, param1, text));
        }

        #region Utility

        /// <summary>
        /// Static, so ids are ordered across every helper and thread in the process.
        /// </summary>
        private static long _lastPacketId;

        /// <summary>
        /// Ids are UTC ticks, raised by one where needed so each id is greater than the last.
        /// </summary>
        public static long GeneratePacketId()
        {
            var now = DateTime.Now;
            now = now.ToUniversalTime();
            long ticks = now.Ticks;
            // This compare-and-swap loop retries if another thread changes _lastPacketId in
            // between. For example, with last at 1000 and ticks at 1000 the id is 1001; with ticks
            // at 1005 it is 1005.
            while (true)
            {
                long last = System.Threading.Interlocked.Read(ref _lastPacketId);
                long next = ticks > last ? ticks : last + 1;
                if (System.Threading.Interlocked.CompareExchange(ref _lastPacketId, next, last) == last)
                {
                    return next;
                }
            }
        }

        #endregion
    }
}
