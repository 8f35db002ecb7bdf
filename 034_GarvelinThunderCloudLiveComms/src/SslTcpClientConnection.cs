/*
 * Implements a ConnectionWrapper over a TcpClient whose traffic goes through a supplied SslStream,
 * using the same 4-byte length-prefixed framing as SocketConnection. Reads are chained:
 * BeginReceive starts one SslStream read with its own state buffer, and OnReceivedData feeds the
 * bytes to DataReceived and ReadCompleted, then re-arms. SendData writes go through a queue that
 * keeps at most one SslStream write in flight, with each write's callback starting the next.
 * BeginSendData writes directly instead.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;

namespace Garvelin.ThunderCloud.LiveComms
{
    public class SslTcpClientConnection : ConnectionWrapper
    {
        #region Fields
        /// <summary>
        /// The constructor reads RemoteEndPoint from this client's socket, so that socket must
        /// exist when the connection is built.
        /// </summary>
        private TcpClient _client;

        private readonly int    _maxMessageSize;
        private readonly byte[] _lengthBuffer;

        private SslStream _sslStream;

        /// <summary>
        ///   Whether the incoming message length has been read in
        ///   Once this is read, this will be null until the full message has been read
        /// </summary>
        private byte[] _dataBuffer;
        /// <summary>
        ///   Number of bytes read into the current buffer (which might be the length or data)
        /// </summary>
        private int _bytesReceived;

        #endregion

        #region Construction
        public SslTcpClientConnection(TcpClient client, SslStream sslStream, int maxMessageSize)
        {
            _client         = client;
            _lengthBuffer   = new byte[4];
            _maxMessageSize = maxMessageSize;
            LastUsed        = DateTime.UtcNow;
            RemoteEndPoint  = _client.Client.RemoteEndPoint;
            _sslStream      = sslStream;
        }
        #endregion

        public override DateTime LastUsed { get; protected set; }

        public override bool IsConnected
        {
            get { return _client != null && _client.Client != null && _client.Client.Connected; }
        }

        public override EndPoint RemoteEndPoint { get; protected set; }

        /// <summary>
        /// Both overloads connect the TcpClient asynchronously and continue in OnClientConnected.
        /// The SslStream given to the constructor is used as is for all later reads and writes.
        /// </summary>
        public override IAsyncResult BeginConnect(IPEndPoint epServer)
        {
            // connect to the server
            Log("Waiting for a client to connect...");
            return _client.BeginConnect(epServer.Address, epServer.Port, new AsyncCallback(OnClientConnected), null);
        }

        public override IAsyncResult BeginConnect(DnsEndPoint epServer)
        {
            // connect to the server
            Log("Waiting for a client to connect...");
            return _client.BeginConnect(epServer.Host, epServer.Port, new AsyncCallback(OnClientConnected), null);
        }

        /// <summary>
        /// On success, refreshes LastUsed and starts the read chain. A connect exception's message
        /// becomes the Connected event's Error, which is empty on success.
        /// </summary>
        private void OnClientConnected(IAsyncResult ar)
        {
            var error = "";
            try
            {
                _client.EndConnect(ar);
                if (_client.Client.Connected)
                {
                    Log($"Client {RemoteEndPoint} connected");
                    LastUsed = DateTime.UtcNow;
                    BeginReceive();
                }
                else
                {
                    error = "Unable to connect to remote machine";
                }
            }
            catch (Exception ex)
            {
                Log("Error connecting client " + ex.Message);
                error = ex.Message;
            }

            OnConnected(new SocketConnectedEventArgs(_client.Client.Connected, error));
        }

        /// <summary>
        /// A new state object per read gives each pending read its own buffer.
        /// </summary>
        public override IAsyncResult BeginReceive()
        {
            var state = new ClientStateObject();
            return _sslStream.BeginRead(state.buffer, 0, ClientStateObject.BUFFER_SIZE, OnReceivedData, state);
        }

        /// <summary>
        /// Closes the TcpClient and raises no event; Disconnect adds the optional Disconnected
        /// event.
        /// </summary>
        public override void Close()
        {
            if (_client != null)
            {
                _client.Close();
            }
        }

        /// <summary>
        /// Overloaded to allow suppression of disconnect events
        /// </summary>
        /// <param name="raiseEvent"></param>
        public override void Disconnect(bool raiseEvent = false)
        {
            Close();

            if(raiseEvent)
            {
                OnDisconnected(new EventArgs());
            }
        }

        /// <summary>
        /// Data is read only while the socket is connected. Receiving is re-armed after non-empty
        /// reads, and zero bytes take DataReceived's close path. A read that ends after the socket
        /// dropped, or any exception here, disconnects the client and raises Disconnected.
        /// </summary>
        private void OnReceivedData(IAsyncResult ar)
        {
            var state = ar.AsyncState as ClientStateObject;
            if (state == null)
            {
                Log("OnReceivedData: State object is null");
                return;
            }
            try
            {
                var bytesRead = 0;
                LastUsed = DateTime.UtcNow;
                if (_client.Client != null && _client.Client.Connected) // Can now be null here
                {
                    bytesRead = _sslStream.EndRead(ar);
                    var data = new byte[bytesRead];
                    Array.Copy(state.buffer, data, bytesRead);
                    DataReceived(data);

                    if (data.Length != 0)
                    {
                        BeginReceive();
                    }
                }
                else
                {
                    // The pending read is still completed before disconnecting. If EndRead throws,
                    // the catch below disconnects instead.
                    _sslStream.EndRead(ar);
                    Disconnect(true);
                }

                // After a disconnect the socket can be gone; the TcpClient is then closed as well.
                if (_client.Client == null)
                {
                    _client.Close();
                }
            }
            catch (Exception ex)
            {
                Log($"Client {RemoteEndPoint} disconnected: ");
                Log($"Exception type: {ex.GetType()}");
                Log($"Exception message: {ex.Message}");
                Disconnect(true);
            }
        }

        /// <summary>
        /// Bytes fill the 4-byte prefix and then a payload buffer of the decoded length. One chunk
        /// can finish several messages, and a message can span reads. Failures, including protocol
        /// violations from ReadCompleted, are logged and disconnect the client.
        /// </summary>
        private void DataReceived(byte[] data)
        {
            try
            {
                if (data.Length == 0)
                {
                    OnMessageArrived(new MessageArrivedEventArgs(data));
                    Disconnect(true);
                    return;
                }

                var offset = 0;
                while (offset != data.Length)
                {
                    // For example, if the last read delivered only 2 prefix bytes, _bytesReceived
                    // is 2 and toRead is min(4 - 2, remaining), so the next 2 bytes complete the
                    // prefix.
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
                Log(string.Format("DataReceived threw {0}",e));
                Disconnect(true);
            }
        }

        /// <summary>
        /// Negative lengths throw, as do lengths above _maxMessageSize when that limit is positive.
        /// Zero is reported as an empty keep-alive. Any other length allocates the payload buffer
        /// and resets the counter.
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
                    OnMessageArrived(new MessageArrivedEventArgs(_dataBuffer));
                    _dataBuffer = null;
                    _bytesReceived = 0;
                }
            }

        }

        /// <summary>
        /// Writes unframed and outside the write queue. The array is passed as state so
        /// OnSendCompleted can report its length.
        /// </summary>
        public override IAsyncResult BeginSendData(byte[] data)
        {
            return _sslStream.BeginWrite(data, 0, data.Length, OnSendCompleted, data);
        }

        /// <summary>
        /// Errors are only logged, and then no MessageSent is raised.
        /// </summary>
        private void OnSendCompleted(IAsyncResult ar)
        {
            try
            {
                var data = ar.AsyncState as byte[];
                _sslStream.EndWrite(ar);
                _sslStream.Flush();

                OnMessageSent(new MessageSentEventArgs(data.Length));
            }
            catch (Exception ex)
            {
                Log("OnSendCompleted: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes queued here go out in FIFO order and raise no MessageSent, unlike BeginSendData.
        /// </summary>
        public override void SendData(byte[] data)
        {
            EnqueueDataForWrite(_sslStream, data);
        }

        #region Write queue logic

        private object _sendLock = new object();

        /// <summary>
        /// The same queue object is also the lock that guards _sendingData.
        /// </summary>
        private ConcurrentQueue<byte[]> _writePendingData = new ConcurrentQueue<byte[]>();

        /// <summary>
        /// True while a Write/WriteCallback chain is running; only that chain drains the queue.
        /// </summary>
        private bool _sendingData;

        /// <summary>
        /// Every caller enqueues first. Only the caller that flips _sendingData from false to true
        /// starts Write; the others return at once and rely on the running chain to send their
        /// buffer. A null buffer is ignored.
        /// </summary>
        private void EnqueueDataForWrite(SslStream sslStream, byte[] buffer)
        {
            if(buffer == null)
                return;

            _writePendingData.Enqueue(buffer);

            lock (_writePendingData)
            {
                if (_sendingData)
                    return;

                _sendingData = true;
            }

            Write(sslStream);
        }

        /// <summary>
        /// Sends one dequeued buffer per call and continues from WriteCallback. When the queue
        /// looks empty, the lock re-checks it, so a buffer enqueued just before the flag is cleared
        /// is still sent by the recursive call. On a BeginWrite exception the flag is cleared and
        /// the exception rethrown, reaching either the SendData caller or WriteCallback's catch.
        /// </summary>
        private void Write(SslStream sslStream)
        {
            byte[] buffer = null;

            try
            {
                if (_writePendingData.Count > 0 && _writePendingData.TryDequeue(out buffer))
                {
                    sslStream.BeginWrite(buffer, 0, buffer.Length, WriteCallback, sslStream);
                }
                else
                {
                    var more = false;
                    lock (_writePendingData)
                    {
                        more = !_writePendingData.IsEmpty;
                        _sendingData = more;
                    }

                    if (more)
                    {
                        Write(sslStream);
                    }
                }
            }
            catch (Exception ex)
            {
                Log($"SSL client BeginWrite error {ex.Message}");

                if (ex.InnerException != null)
                {
                    Log($" - Inner exception: {ex.InnerException.Message}");
                }

                lock (_writePendingData)
                {
                    _sendingData = false;
                }

                throw;
            }
        }


        /// <summary>
        /// An EndWrite failure is logged and the chain still moves on to the next queued buffer.
        /// Errors from that next Write are logged here rather than escaping the callback.
        /// </summary>
        private void WriteCallback(IAsyncResult ar)
        {
            var sslStream = (SslStream)ar.AsyncState;
 
            try
            {
                sslStream.EndWrite(ar);
            }
            catch (Exception ex)
            {
                Log($"SSL client EndWrite error {ex.Message}");

                if (ex.InnerException != null)
                {
                    Log($" - Inner exception: {ex.InnerException.Message}");
                }
            }

            try
            {
                Write(sslStream);
            }
            catch (Exception ex)
            {
                Log($"SSL client WriteCallback Write error {ex.Message}");

                if (ex.InnerException != null)
                {
                    Log($" - Inner exception: {ex.InnerException.Message}");
                }
            }
        }

        #endregion
        /// <summary>
        ///   Client buffer & Client Connection object
        /// </summary>
        private class ClientStateObject
        {
            /// <summary>
            /// Size of each read request passed to SslStream.BeginRead.
            /// </summary>
            public const int BUFFER_SIZE = 1024;
            public byte[] buffer = new byte[BUFFER_SIZE];
        }
    }
}
