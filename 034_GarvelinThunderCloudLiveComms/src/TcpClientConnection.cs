namespace Garvelin.ThunderCloud.LiveComms
{
	using System;
	using System.Net;
	using System.Net.Sockets;

	/// <summary>
	/// Wraps a TcpClient and reassembles messages sent as a 4-byte length followed by that many
	/// payload bytes. Only one message is assembled at a time.
	/// </summary>
	public class TcpClientConnection : ConnectionWrapper
	{
		#region Class variables

		private TcpClient _client;
		private readonly int _maxMessageSize;
		/// <summary>
		/// Holds the 4-byte length prefix. _bytesReceived counts into this buffer while _dataBuffer
		/// is null, and into _dataBuffer otherwise.
		/// </summary>
		private readonly byte[] _lengthBuffer;
		/// <summary>
		/// Null while the length prefix is being read, and non-null while payload bytes are still
		/// pending.
		/// </summary>
		private byte[] _dataBuffer;
		private int _bytesReceived;
		private string _endpointString;

		#endregion

		#region ConnectionWrapper overrides

		public override DateTime LastUsed { get; protected set; }

		public override bool IsConnected
		{
			get { return _client != null && _client.Client != null && _client.Client.Connected; }
		}

		public override EndPoint RemoteEndPoint { get; protected set; }

		#endregion

		#region Public methods

		/// <summary>
		/// A maxMessageSize of zero or less turns off the size check in ReadCompleted. The client
		/// must already have a socket, because the remote end point is read here.
		/// </summary>
		public TcpClientConnection(TcpClient client, int maxMessageSize)
		{
			_client = client;
			_lengthBuffer = new byte[4];
			_maxMessageSize = maxMessageSize;
			LastUsed = DateTime.UtcNow;
			RemoteEndPoint = _client.Client.RemoteEndPoint;
		}

		public override IAsyncResult BeginConnect(IPEndPoint epServer)
		{
			Console.WriteLine("Waiting for a client to connect...");
			_endpointString = epServer.ToString();
			return _client.BeginConnect(epServer.Address, epServer.Port, OnClientConnected, null);
		}

		public override IAsyncResult BeginConnect(DnsEndPoint epServer)
		{
			Log("Waiting for a client to connect...");
			_endpointString = epServer.ToString();
			return _client.BeginConnect(epServer.Host, epServer.Port, OnClientConnected, null);
		}

		private void OnClientConnected(IAsyncResult ar)
		{
			string message = "";
			bool connected = false;

			try
			{
				_client.EndConnect(ar);
				connected = _client.Client.Connected;

				if (_client.Client.Connected)
				{
					Console.WriteLine("Client {0} connected", RemoteEndPoint);
					LastUsed = DateTime.UtcNow;
					BeginReceive();
				}
				else
				{
					message = "Unable to connect to remote machine";
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Error connecting client {0} on {1}", e.Message, _endpointString);
				message = e.Message;
			}

			// Raised on success and on failure. On failure, connected is false and message holds
			// the reason.
			OnConnected(new SocketConnectedEventArgs(connected, message));
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Each read gets a new 8192-byte state buffer. The next read is started from
		/// OnReceivedData, so reads never overlap.
		/// </summary>
		public override IAsyncResult BeginReceive()
		{
			ClientStateObject state = new ClientStateObject();
			NetworkStream networkStream = _client.GetStream();
			state.stream = networkStream;

			return state.stream.BeginRead(state.buffer, 0, ClientStateObject.BUFFER_SIZE, OnReceivedData, state);
		}

		/// <summary>
		/// This simply closes the client connection without raising any event.
		/// Use <see cref="Disconnect(bool)"/> to also raise the disconnected event.
		/// </summary>
		public override void Close()
		{
			if (_client != null)
				_client.Close();
		}

		/// <summary>
		/// Closes the client connection and raises the OnDisconnect
		/// event if raiseEvent is true. 
		/// </summary>
		/// <param name="raiseEvent">[OPTIONAL] Defaults to false</param>
		public override void Disconnect(bool raiseEvent = false)
		{
			Close();

			if (raiseEvent)
				OnDisconnected(new EventArgs());
		}

		private void OnReceivedData(IAsyncResult ar)
		{
			ClientStateObject state = ar.AsyncState as ClientStateObject;

			try
			{
				Int32 bytesRead = 0;
				LastUsed = DateTime.UtcNow;

				if (_client.Client.Connected)
				{
					bytesRead = state.stream.EndRead(ar);
					// Only the bytes actually read are passed on, not the whole 8192-byte
					// buffer.
					Byte[] newReceivedBuffer = new byte[bytesRead];

					Array.Copy(state.buffer, newReceivedBuffer, bytesRead);
					DataReceived(newReceivedBuffer);

					// A zero-byte read means the peer closed the connection. DataReceived has
					// already disconnected, so no new read is started.
					if (newReceivedBuffer.Length > 0)
						BeginReceive();
				}
				else
				{
					state.stream.EndRead(ar);
					Disconnect(true);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("Client {0} has disconnected", RemoteEndPoint);
				Console.WriteLine(e.Message);
				Console.WriteLine(e.GetType());
				Disconnect(true);
			}
		}

		private void DataReceived(byte[] data)
		{
			try
			{
				if (data.Length > 0)
				{
					int currentIndex = 0;

					// Packets are buffered and prefixed with a 32-bit length (the first four bytes). Since
					// TCP does not respect message boundaries, it is possible that we receive a partial
					// packet or groups of packets that contain a partial packet. So we need to keep track 
					// of where we are in the buffer and how much has been received so far.
					// Extract as many packets as possible from the data that's arrived
					while (currentIndex != data.Length)
					{
						int remaining = data.Length - currentIndex;

						// If we're a part way through reading a data buffer, we just copy
						// as much as we can into the data buffer.
						if (_dataBuffer != null)
						{
							int blockCopySize = Math.Min(_dataBuffer.Length - _bytesReceived, remaining);
							Array.Copy(data, currentIndex, _dataBuffer, _bytesReceived, blockCopySize);
							currentIndex += blockCopySize;
							ReadCompleted(blockCopySize);
						}
						else // Copy as much of the length prefix into the length field
						{
							int blockCopySize = Math.Min(_lengthBuffer.Length - _bytesReceived, remaining);
							Array.Copy(data, currentIndex, _lengthBuffer, _bytesReceived, blockCopySize);
							currentIndex += blockCopySize;
							ReadCompleted(blockCopySize);
						}
					}
				}
				else
				{
					// An empty chunk is reported as an empty message before the disconnect.
					// Listeners cannot tell it apart from a zero-length payload by its data alone.
					OnMessageArrived(new MessageArrivedEventArgs(data));
					Disconnect(true);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("DataReceived threw {0}", e);
				Disconnect(true);
			}
		}

		private void ReadCompleted(int count)
		{
			_bytesReceived += count;

			// If we're not reading a data block yet, we're still reading the length prefix
			if (_dataBuffer == null)
			{
				// See if we've got all the length bytes and calculate the payload length
				if (_bytesReceived == 4)
				{
					// Uses host byte order. On a little-endian host, the prefix bytes 10 00 00 00
					// give a length of 16.
					int length = BitConverter.ToInt32(_lengthBuffer, 0);

					if (length < 0)
						throw new ProtocolViolationException("Message length is less than zero");

					// A throw here is caught in DataReceived, which then disconnects and raises
					// the event.
					if (_maxMessageSize > 0 && length > _maxMessageSize)
						throw new ProtocolViolationException(
							"Message length " + length.ToString(System.Globalization.CultureInfo.InvariantCulture) +
							" is larger than maximum message size " + _maxMessageSize.ToString(
								System.Globalization.CultureInfo.InvariantCulture));

					// Empty payload
					if (length == 0)
					{
						// reset the buffers and raise the event
						_bytesReceived = 0;
						OnMessageArrived(new MessageArrivedEventArgs(new Byte[0]));
						return;
					}

					// Setup to start reading the payload
					_dataBuffer = new byte[length];
					// From here _bytesReceived counts payload bytes rather than prefix bytes.
					_bytesReceived = 0;
				}
			}
			else if (_bytesReceived == _dataBuffer.Length)
			{
				OnMessageArrived(new MessageArrivedEventArgs(_dataBuffer));

				// All done - reset temporaries and await the next message.
				_dataBuffer = null;
				_bytesReceived = 0;
			}
		}
		#endregion

		/// <summary>
		/// Writes the bytes exactly as given, with no length prefix added. Returns null if the
		/// stream cannot be written or BeginWrite throws.
		/// </summary>
		public override IAsyncResult BeginSendData(byte[] data)
		{
			NetworkStream networkStream = _client.GetStream();
			IAsyncResult asyncResult;

			if (networkStream.CanWrite)
			{
				ClientStateObject state = new ClientStateObject();
				state.buffer = data;
				state.stream = networkStream;

				try
				{
					asyncResult = networkStream.BeginWrite(data, 0, data.Length, OnSendCompleted, state);
				}
				catch (Exception e)
				{
					Log(string.Format("BeginSendData1 on {0} - {1}", _client.Client.RemoteEndPoint, e.Message));
					asyncResult = null;
				}
			}
			else
			{
				try
				{
					networkStream.Close();
				}
				catch (Exception e)
				{
					Log(string.Format("BeginSendData1 on {0}", e.Message));
				}

				return null;
			}

			return asyncResult;
		}

		private void OnSendCompleted(IAsyncResult ar)
		{
			try
			{
				ClientStateObject state = ar.AsyncState as ClientStateObject;
				byte[] sentData = state.buffer;

				if (_client.Connected)
				{
					NetworkStream stream = state.stream;
					stream.EndWrite(ar);
					stream.Flush();
					// Reports the byte count of the buffer that was passed to BeginSendData.
					OnMessageSent(new MessageSentEventArgs(sentData.Length));
				}
			}
			catch (Exception e)
			{
				string remoteEpString = "undefined";

				try
				{
					remoteEpString = _client.Client.RemoteEndPoint.ToString();
				}
				catch (Exception e2)
				{
					remoteEpString = "undefined: " + e2.Message;
				}

				Log(string.Format("OnSendComplete on {0} - {1} ", remoteEpString, e));
			}
		}

		/// <summary>
		/// Fire-and-forget: a failure is only logged, or shows as a null result that is discarded
		/// here.
		/// </summary>
		public override void SendData(byte[] data)
		{
			BeginSendData(data);
		}

		#region Nested type: ClientStateObject

		private class ClientStateObject
		{
			public const int BUFFER_SIZE = 8192;
			public byte[] buffer = new byte[BUFFER_SIZE];
			public NetworkStream stream;
		}

		#endregion
	}
}
