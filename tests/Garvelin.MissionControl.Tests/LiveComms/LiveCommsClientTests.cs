/*
 * Tests the client side of live comms against a TcpListener on the loopback that accepts the
 * client and answers its packets. Write and Read frame packets as a four-byte length in the
 * machine's byte order followed by the bytes of Packet.ToBytes. Read drops ping commands, so
 * assertions see only the packets that matter. The tests check the annotation client's connect
 * handshake, its holding and acknowledgement of queued packets and its document-name hashing, and
 * that a reset connection raises Disconnected on SocketClient.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Garvelin.ThunderCloud.Client;
using Garvelin.ThunderCloud.LiveComms;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Xunit;

namespace Garvelin.MissionControl.Tests.LiveComms
{
    /// <summary>
    /// A 031 live-comms client (the document annotation client) against a listener on 127.0.0.1
    /// that plays the server: frames are an Int32 length and the packet bytes.
    /// </summary>
    public class LiveCommsClientTests
    {
        internal static void Write(NetworkStream stream, Packet packet)
        {
            var bytes = packet.ToBytes();
            stream.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            // Loops because one Read may return fewer bytes than asked for; a return of 0 means
            // the peer closed, and this is raised as EndOfStreamException instead of looping
            // forever.
            for (var read = 0; read < count;)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0) throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        // The next packet the client sends, skipping its pings.
        internal static Packet Read(NetworkStream stream)
        {
            while (true)
            {
                var length = BitConverter.ToInt32(ReadExactly(stream, 4), 0);
                var packet = Packet.PacketFromBytes(ReadExactly(stream, length));
                // Any packet that is not a CommandPacket, or is a command other than Ping, is
                // returned; pings are read and discarded.
                if (!(packet is CommandPacket) || ((CommandPacket)packet).Command != Command.Ping) return packet;
            }
        }

        [Fact]
        public void ClientSendsConnectAndHoldsItsPacketsUntilConnectionEstablished()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var cacheFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), PacketSerialiser._file);
            // the cache is one file for every client: packets another test's client left unacknowledged would be sent first
            File.Delete(cacheFile);
            var client = new AnnotationClient("127.0.0.1", port, false, 42, "UserDocuments/plan.pdf", false);
            try
            {
                client.Connect();
                using (var server = listener.AcceptTcpClient())
                {
                    var stream = server.GetStream();
                    // A ten-second read timeout makes Read throw instead of hanging if the client
                    // sends nothing.
                    stream.ReadTimeout = 10000;

                    var connect = Assert.IsType<CommandPacket>(Read(stream));
                    Assert.Equal(Command.Connect, connect.Command);
                    Assert.Equal(42, connect.UserId);

                    // before the server accepts the connection the annotation is only queued
                    client.SendAnnotation(1001, 1, 0xFF0000FF, 1f, new[] { 10f, 20f, 30f, 40f }, 0f, 100f, 0f, 100f);
                    // Half a second gives the client time to send; DataAvailable must still be
                    // false because the annotation is held back.
                    Thread.Sleep(500);
                    Assert.False(stream.DataAvailable);

                    // The server's ConnectionEstablished for user 42 releases the queue: the
                    // annotation follows, then a playback packet.
                    Write(stream, new CommandPacket(DateTime.UtcNow.Ticks, Command.ConnectionEstablished, 42));

                    var annotation = Assert.IsType<AnnotationPacket>(Read(stream));
                    Assert.Equal(1001, annotation.PacketId);
                    // The packet carries the hash of the document name, not the name itself.
                    Assert.Equal(AnnotationClient.CalculateMD5Hash("UserDocuments/plan.pdf"), annotation.FilenameHash);
                    var playback = Assert.IsType<PlaybackAnnotationPacket2>(Read(stream));
                    Assert.Equal(500, playback.Count);

                    // acknowledged packets leave the resend queue and its cache file
                    Write(stream, new AckPacket(DateTime.UtcNow.Ticks, annotation.PacketId));
                    Write(stream, new AckPacket(DateTime.UtcNow.Ticks, playback.PacketId));
                    // Polls up to 50 times at 100 ms, five seconds in all, for the client to
                    // delete the cache once both acks have arrived.
                    for (var i = 0; i < 50 && File.Exists(cacheFile); i++) Thread.Sleep(100);
                    Assert.False(File.Exists(cacheFile));
                }
            }
            finally
            {
                client.Dispose();
                listener.Stop();
            }
        }

        [Fact]
        public void DocumentsWhoseNamesDifferOnlyInAccentsGetDifferentHashes()
        {
            // Pins the exact uppercase hexadecimal text for a plain ASCII input, so a change in
            // the hash format cannot go unnoticed.
            Assert.Equal("3858F62230AC3C915F300C664312C63F", AnnotationClient.CalculateMD5Hash("foobar"));
            // The two names differ only in the accent on the e, so their encoded bytes differ and
            // the hashes must differ too.
            Assert.NotEqual(AnnotationClient.CalculateMD5Hash("UserDocuments/café.pdf"), AnnotationClient.CalculateMD5Hash("UserDocuments/cafè.pdf"));
        }

        [Fact]
        public void ConnectionResetByTheServerRaisesDisconnected()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new SocketClient(new TcpClient(AddressFamily.InterNetwork), 8 * 1024);
            var connected = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            client.Connected += (s, e) => connected.Set();
            client.Disconnected += (s, e) => disconnected.Set();
            try
            {
                client.Connect((IPEndPoint)listener.LocalEndpoint);
                var server = listener.AcceptSocket();
                // Connected must have fired before the reset, so the Disconnected event below can
                // only come from the reset.
                Assert.True(connected.Wait(10000));
                // a zero linger time makes the close reset the connection
                server.LingerState = new LingerOption(true, 0);
                server.Close();

                // Disconnected must be raised within ten seconds of the server's reset.
                Assert.True(disconnected.Wait(10000));
            }
            finally
            {
                client.Close();
                listener.Stop();
            }
        }
    }
}
