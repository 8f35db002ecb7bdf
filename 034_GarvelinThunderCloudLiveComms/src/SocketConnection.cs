/*
 * Implements a ConnectionWrapper over a raw Socket with a 4-byte length-prefixed framing protocol.
 * OnRecievedData copies each received chunk out of a shared 1024-byte buffer and hands it to
 * DataReceived. DataReceived fills either the length buffer or the current message buffer, and
 * ReadCompleted switches between the two and raises MessageArrived for each complete message.
 * Receiving re-arms after every non-empty chunk. Sending is either unframed fire-and-forget
 * through BeginSendData or a synchronous loop in SendData.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace Garvelin.ThunderCloud.LiveComms
{
    public class SocketConnection : ConnectionWrapper
    {
        #region Fields
        /// <summary>
        /// Shared by every receive. Only one receive is outstanding at a time, because the next is
        /// armed only after the previous chunk has been copied out.
        /// </summary>
        private readonly byte[] _buffer = new byte[1024];
        private Socket          _socket;
        private readonly byte[] _lengthBuffer;
        /// <summary>
        ///   Whether the incoming message length has been read in
        ///   Once this is read, this will be null until the full message has been read
        /// </summary>
        private byte[] _dataBuffer;
        /// <summary>
        ///   Number of bytes read into the current buffer (which might be the length or data)
        /// </summary>
        private int _bytesReceived;

        /// <summary>
        /// Zero or a negative value disables the size check in ReadCompleted.
        /// </summary>
        private readonly int _maxMessageSize;

        #endregion

        #region Construction
        public SocketConnection(Socket socket, int maxMessageSize)
        {
            _socket = socket;
            _lengthBuffer = new byte[4];
            _maxMessageSize = maxMessageSize;
            LastUsed = DateTime.UtcNow;
            // RemoteEndPoint is captured once here and is not refreshed after a later connect.
            if (_socket != null)
            {
                RemoteEndPoint = _socket.RemoteEndPoint;
            }
        }
        #endregion
        public override DateTime LastUsed { get; protected set; }
        public override bool IsConnected
        {
            get { return _socket != null && _socket.Connected; }
        }

        public override EndPoint RemoteEndPoint { get; protected set; }

        /// <summary>
        /// Puts the socket in non-blocking mode before connecting, which is why SendData has to
        /// handle WouldBlock.
        /// </summary>
        public override IAsyncResult BeginConnect(IPEndPoint epServer)
        {
            _socket.Blocking = false;
            return _socket.BeginConnect(epServer, OnConnect, _socket);
        }

        public override IAsyncResult BeginConnect(DnsEndPoint epServer)
        {
            _socket.Blocking = false;
            return _socket.BeginConnect(epServer.Host, epServer.Port, OnConnect, _socket);
        }

        /// <summary>
        /// On success, refreshes LastUsed and starts receiving. In every case it raises Connected
        /// with the socket's state and an error text that is empty on success.
        /// </summary>
        private void OnConnect(IAsyncResult ar)
        {
            var client = (Socket) ar.AsyncState;
            var error  = "";
            try
            {
                if (client.Connected)
                {
                    Console.WriteLine("Socket {0} connected", client.RemoteEndPoint);
                    LastUsed = DateTime.UtcNow;
                    SetupRecieveCallback(client);
                }
                else
                {
                    error = "Unable to connect to remote machine";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("SocketClient.OnConnect() {0}", ex);
                error = ex.Message;
            }

            OnConnected(new SocketConnectedEventArgs(client.Connected, error));
        }

        /// <summary>
        /// Tears down in stages: shutdown of both directions, a 10 ms pause, close, then dispose,
        /// swallowing every exception. _socket is nulled in the finally block, so IsConnected then
        /// reads false and a second call does nothing.
        /// </summary>
        public override void Close()
        {
            if (_socket != null)
            {
                if (_socket.Connected)
                {
                    try
                    {
                        _socket.Shutdown(SocketShutdown.Both);
                        System.Threading.Thread.Sleep(10);

                        // Can still be unset after sleep.
                        if(_socket != null)
                            _socket.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                try
                {
                    if (_socket != null)
                        _socket.Dispose();
                }
                catch (Exception)
                {
                }
                finally
                {
                    _socket = null;
                }
            }
        }

        /// <summary>
        /// Overloaded to allow suppression of disconnect events
        /// </summary>
        /// <param name="raiseEvent"></param>
        public override void Disconnect(bool raiseEvent = false)
        {
            Close();

            if (raiseEvent)
            {
                OnDisconnected(new EventArgs());
            }
        }

        public override IAsyncResult BeginReceive()
        {
            return SetupRecieveCallback(_socket);
        }

        /// <summary>
        /// Returns null when the socket is not connected or BeginReceive throws. In that case the
        /// receive chain stops.
        /// </summary>
        protected IAsyncResult SetupRecieveCallback(Socket socket)
        {
            try
            {
                if (socket.Connected)
                {
                    return socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, OnRecievedData, _socket);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Recieve callback setup failed! {0}", e);
            }

            return null;
        }

        /// <summary>
        ///   Called when we receive a chunk of data from a remote connection.
        /// </summary>
        private void OnRecievedData(IAsyncResult ar)
        {
            var socket = (Socket) ar.AsyncState;
            try
            {
                LastUsed = DateTime.UtcNow;
                // bytesRead stays 0 when the socket is already disconnected or EndReceive throws,
                // so those cases go down DataReceived's empty-chunk path.
                var bytesRead = 0;
                if (socket.Connected)
                {
                    try
                    {
                        LastUsed = DateTime.UtcNow;
                        bytesRead = socket.EndReceive(ar);
                    }
                    catch (Exception)
                    {
                    }
                }

                var receivedData = new byte[bytesRead];
                Array.Copy(_buffer, receivedData, bytesRead);
                DataReceived(receivedData);

                // An empty chunk has already disconnected in DataReceived, so receiving is not
                // re-armed.
                if (receivedData.Length == 0)
                    return;

                // As the server is keepng the client connected, 
                // we need to start receiving the data from the client asynchronously...

                SetupRecieveCallback(socket);


            }
            catch (Exception e)
            {
                Console.WriteLine("OnReceiveData threw {0}", e.Message);
                Disconnect(true);
            }
        }

        private void DataReceived(byte[] data)
        {
            try
            {
                // A zero-byte chunk gives handlers an empty payload, which looks the same as a
                // zero-length keep-alive, and then Disconnected follows.
                if (data.Length == 0)
                {
                    OnMessageArrived(new MessageArrivedEventArgs(data));
                    Disconnect(true);
                    return;
                }

                // Each pass fills whichever buffer is active, never past its end, so one chunk can
                // finish several messages and a prefix or payload can span chunks. For example, a
                // 10-byte chunk holding prefix 6 and then 6 payload bytes puts 4 bytes into
                // _lengthBuffer, which allocates a 6-byte _dataBuffer. The next 6 bytes fill that
                // buffer, and MessageArrived is raised.
                var offset = 0;
                while (offset != data.Length)
                {
                    var remaining = data.Length - offset;
                    if (_dataBuffer != null)
                    {
                        var toRead = Math.Min(_dataBuffer.Length - _bytesReceived, remaining);
                        Array.Copy(data, offset, _dataBuffer, _bytesReceived, toRead);
                        offset += toRead;
                        ReadCompleted(toRead);
                    }
                    else
                    {
                        var toRead = Math.Min(_lengthBuffer.Length - _bytesReceived, remaining);
                        Array.Copy(data, offset, _lengthBuffer, _bytesReceived, toRead);
                        offset += toRead;
                        ReadCompleted(toRead);
                    }
                }
            }
            catch (Exception e)
            {
                // ProtocolViolationException from ReadCompleted also lands here and drops the
                // connection with a Disconnected event.
                Console.WriteLine("DataReceived threw {0}", e);
                Disconnect(true);
            }
        }

        /// <summary>
        /// Once 4 prefix bytes are in, the length is decoded in machine byte order and checked
        /// against zero and _maxMessageSize. A zero length is reported as an empty keep-alive. Any
        /// other length allocates the payload buffer and resets the counter, which then counts
        /// payload bytes.
        /// </summary>
        private void ReadCompleted(int count)
        {
            _bytesReceived += count;

            if (_dataBuffer == null)
            {
                if (_bytesReceived == 4)
                {
                    var length = BitConverter.ToInt32(_lengthBuffer, 0);
                    if (length < 0)
                    {
                        throw new ProtocolViolationException("Message length is less than zero");
                    }
                    if (_maxMessageSize > 0 && length > _maxMessageSize)
                    {
                        throw new ProtocolViolationException("Message length " + length.ToString(CultureInfo.InvariantCulture) + " is larger than maximum message size " + (_maxMessageSize).ToString(CultureInfo.InvariantCulture));
                    }

                    if (length == 0)
                    {
                        // 0-length messages are allowed as keep-alive
                        _bytesReceived = 0;
                        OnMessageArrived(new MessageArrivedEventArgs(new byte[0]));
                        return;
                    }

                    _dataBuffer = new byte[length];
                    _bytesReceived = 0;
                }
            }
            else
            {
                if (_bytesReceived == _dataBuffer.Length)
                {
                    // Each message gets a fresh array because _dataBuffer is cleared here, so
                    // handlers can keep the one they receive.
                    OnMessageArrived(new MessageArrivedEventArgs(_dataBuffer));
                    _dataBuffer = null;
                    _bytesReceived = 0;
                }
            }

        }

        /// <summary>
        /// Sends the bytes as given with no framing. Its completion only logs, so unlike SendData
        /// it never raises MessageSent.
        /// </summary>
        public override IAsyncResult BeginSendData(byte[] data)
        {
            LastUsed = DateTime.UtcNow;
            Console.WriteLine("Sending {0} bytes", data.Length);
            return _socket.BeginSend(data, 0, data.Length, SocketFlags.None, OnSendCompleted, data);
        }

        private void OnSendCompleted(IAsyncResult ar)
        {
            try
            {
                var sent = _socket.EndSend(ar);
                Console.WriteLine("Sent {0} bytes", sent);
            }
            catch (Exception e)
            {
                Console.WriteLine("OnSendCompleted threw {0}", e.Message);
            }
        }

        /// <summary>
        /// Loops until every byte has been handed to the socket. On WouldBlock it waits with Poll
        /// and an infinite timeout until the socket is writable, then retries from the same offset.
        /// Any other error throws SocketException. MessageSent reports the full length only after
        /// the loop finishes.
        /// </summary>
        public override void SendData(byte[] data)
        {
            var offset = 0;
            while (offset < data.Length)
            {
                SocketError error;
                offset += _socket.Send(data, offset, data.Length - offset, SocketFlags.None, out error);
                if (error == SocketError.WouldBlock)
                {
                    _socket.Poll(-1, SelectMode.SelectWrite);
                }
                else if (error != SocketError.Success)
                {
                    throw new SocketException((int)error);
                }
            }
            OnMessageSent(new MessageSentEventArgs(data.Length));
        }
    }
}
