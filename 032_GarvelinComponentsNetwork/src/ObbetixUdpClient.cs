/*
 * Treats a UDP endpoint as connected once a first datagram arrives within the timeout, then keeps
 * receiving in a chain of handler calls. Each datagram raises Received and OnReceived before the
 * next receive starts, with a fresh timeout each time. _client and _isConnected are shared by the
 * connect, receive and disconnect paths. The receive chain compares its captured client with
 * _client so that a loop left over from an earlier connection stops quietly. Any connect or
 * receive error is logged and leads to Disconnect, and subclasses observe state changes through
 * the virtual On* hooks.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Network.Factories;

namespace Garvelin.Components.Network
{
    public class ObbetixUdpClient : IUdpClient
    {
        private readonly IUdpClientHandlerFactory _clientFactory;

        private readonly ITalnotixLogManager _logger;
        private IUdpClientHandler _client;

        public ObbetixUdpClient(IUdpClientHandlerFactory clientFactory, ITalnotixLogManager logger)
        {
            _clientFactory = clientFactory;
            _logger = logger;
        }

        public event EventHandler<UpdDataReceivedEventArgs> Received;

        private bool _isConnected;

        /// <summary>
        /// The text must be an IP literal, not a host name. Because this method is not async, a
        /// parse failure throws at the call rather than through the returned Task.
        /// </summary>
        public Task ConnectAsync(string ip, int port, TimeSpan timeout)
        {
            if (IPAddress.TryParse(ip, out IPAddress ipAddress))
            {
                IPEndPoint endPoint = new IPEndPoint(ipAddress, port);
                return ConnectAsync(endPoint, timeout);
            }
            else
            {
                throw new ArgumentException($"Unable to parse IP address: {ip}");
            }
        }

        /// <summary>
        /// Failures are not rethrown. They go to OnConnectError, which disconnects, so the returned
        /// Task completes normally whether or not the connection succeeded. A timeout of zero waits
        /// for the first datagram with no limit.
        /// </summary>
        public async Task ConnectAsync(IPEndPoint ipEndPoint, TimeSpan timeout)
        {
            LogInformation("connecting..");
            OnConnecting();

            try
            {
                _client = _clientFactory.Create(ipEndPoint);
                CancellationToken cancellationToken = CreateTimeoutToken(timeout);

                UdpReceiveResult initialResult = await _client.ReceiveAsync(cancellationToken);

                // An empty first datagram is treated like a timeout and logged as one.
                if (initialResult.Buffer.Length < 1)
                {
                    throw new TaskCanceledException("manual cancellation as no data received before timeout reached.");
                }

                _isConnected = true;

                // Not awaited. The handler raises Received for the first datagram before reaching
                // its first await, so subscribers see that data before OnConnected runs.
                UdpReceiveResult_Handler(initialResult, timeout);

                OnConnected();
            }
            catch (Exception e)
            {
                OnConnectError(e);
            }
        }

        /// <summary>
        /// State is cleared in finally even if Close throws. Setting _client to null makes any
        /// pending receive chain stop without reporting an error.
        /// </summary>
        public void Disconnect()
        {
            LogInformation("disconnecting..");

            try
            {
                LogInformation("closing UDP client..");
                _client?.Close();
                (_client as IDisposable)?.Dispose();

                LogInformation("setting status to disconnected..");
                OnDisconnected();
            }
            catch (Exception exception)
            {
                LogError($"error closing client: {exception.Message}.");
            }
            finally
            {
                _isConnected = false;
                _client = null;
            }
        }

        protected virtual void OnConnecting()
        {
        }

        protected virtual void OnConnected()
        {
        }

        protected virtual void OnConnectionFailed()
        {
        }

        protected virtual void OnDisconnected()
        {
        }

        protected virtual void OnReceived(IPEndPoint ipEndPoint, byte[] buffer)
        {
        }

        /// <summary>
        /// The method is async void, so every exception must be caught here. The client is captured
        /// at entry; after each await, a different _client means a disconnect or reconnect
        /// happened, and the chain ends silently. The catch reports errors only for the current
        /// client, so a socket closed by Disconnect does not trigger a second disconnect.
        /// </summary>
        private async void UdpReceiveResult_Handler(UdpReceiveResult result, TimeSpan timeout)
        {
            IUdpClientHandler client = _client;
            try
            {
                if (_client == null)
                {
                    if (_isConnected)
                    {
                        OnConnectionFailed();
                    }
                    return;
                }

                UpdDataReceivedEventArgs receivedEventArgs = new UpdDataReceivedEventArgs(result.Buffer, result.RemoteEndPoint);
                Received?.Invoke(this, receivedEventArgs);
                OnReceived(result.RemoteEndPoint, result.Buffer);

                // The timeout counts from this datagram, so the gap between datagrams must stay
                // under it or the receive ends through the error path.
                CancellationToken cancellationToken = CreateTimeoutToken(timeout);
                result = await client.ReceiveAsync(cancellationToken);

                if (!ReferenceEquals(client, _client))
                {
                    return;
                }

                // Continues the chain for the next datagram. The recursive call is not awaited.
                UdpReceiveResult_Handler(result, timeout);
            }
            catch (Exception exception)
            {
                if (ReferenceEquals(client, _client))
                {
                    OnReceiveError(exception);
                }
            }
        }

        /// <summary>
        /// A TaskCanceledException covers both the timeout token and the empty first datagram.
        /// </summary>
        private void OnConnectError(Exception exception)
        {
            OnConnectionFailed();

            if (exception is SocketException e)
            {
                LogError($"socket error: {e.Message}.", nameof(ConnectAsync));
            }
            else if (exception is TaskCanceledException)
            {
                LogError("connection timeout.", nameof(ConnectAsync));
            }
            else
            {
                LogError($"error {exception.Message}.", nameof(ConnectAsync));
            }

            Disconnect();
        }

        private void OnReceiveError(Exception exception)
        {
            LogError("receive callback error " + exception.Message, nameof(UdpReceiveResult_Handler));
            Disconnect();
        }

        /// <summary>
        /// CallerMemberName fills in the calling method's name when none is passed.
        /// </summary>
        private void LogInformation(string message, [CallerMemberName] string callMemberName = null)
        {
            _logger.Log(TalnotixLogLevel.Info, GetType().Name, callMemberName, message, null);
        }

        private void LogError(string message, [CallerMemberName] string callMemberName = null, Exception exception = null)
        {
            _logger.Log(TalnotixLogLevel.Error, GetType().Name, callMemberName, message, exception);
        }

        /// <summary>
        /// A zero TimeSpan means no timeout. Otherwise the token cancels once the timeout has
        /// elapsed from this call.
        /// </summary>
        private CancellationToken CreateTimeoutToken(TimeSpan timeout)
        {
            return timeout == default ? CancellationToken.None : new CancellationTokenSource(timeout).Token;
        }
    }
}
