/*
 * Runs a UDP receive loop that counts as connected only once a first datagram arrives before the
 * timeout. ConnectAsync creates a handler through the factory and waits for that datagram. It then
 * starts UdpReceiveResult_Handler, which raises Received and OnReceived and awaits the next
 * datagram with a fresh timeout before calling itself again. Connect and receive failures are
 * logged and end in Disconnect, which closes the handler, raises OnDisconnected and clears _client
 * and _isConnected. Protected virtual hooks let subclasses react to each stage.
 */
using Garvelin.Components.Network.Factories;
using System;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices;
using OBBETIX.Standard.RESTServices.Extensions;
using Talnotix.Core;

namespace Garvelin.Components.Network
{
    public class ObbetixUdpClient : IUdpClient
    {
        private readonly IUdpClientHandlerFactory _clientFactory;
        private readonly ITalnotixLogManager _logger;
        private IUdpClientHandler _client;
        private bool _isConnected;        

        public ObbetixUdpClient(IUdpClientHandlerFactory clientFactory, ITalnotixLogManager logger)
        {
            _clientFactory = clientFactory;
            _logger = logger;
        }

        /// <summary>
        /// Only IP literals parse; a host name throws ArgumentException at the call itself, not
        /// inside the returned task.
        /// </summary>
        public Task ConnectAsync(string ip, int port, TimeSpan timeout)
        {
            if (IPAddress.TryParse(ip, out IPAddress ipAddress))
            {
                var ipEndPoint = new IPEndPoint(ipAddress, port);
                return ConnectAsync(ipEndPoint, timeout);
            }
            else
            {
                throw new ArgumentException("Unable to parse IP address: " + ip);
            }
        }

        public async Task ConnectAsync(IPEndPoint ipEndPoint, TimeSpan timeout)
        {
            LogInformation("connecting..");
            OnConnecting();

            try
            {
                _client = _clientFactory.Create(ipEndPoint);
                
                // A zero timeout means no limit, so the first receive can wait indefinitely.
                var timeoutToken = CreateTimeoutToken(timeout);                
                var result = await _client.ReceiveAsync(timeoutToken);
                // An empty datagram is handled as a timeout, so it is logged as one.
                if (result.Buffer.Length < 1)
                {
                    throw new TaskCanceledException("manual cancellation as no data received before timeout reached.");
                }

                _isConnected = true;
                // Not awaited: the handler runs until its first await, so Received fires for the
                // first datagram before OnConnected.
                UdpReceiveResult_Handler(result, timeout);
                OnConnected();
            }
            catch (Exception exception)
            {
                // Exceptions are not rethrown; the caller's task completes normally, and failure
                // shows only through OnConnectionFailed and the log.
                OnConnectError(exception);                
            }
        }

        private async void UdpReceiveResult_Handler(UdpReceiveResult result, TimeSpan timeout)
        {
            // The handler in use is captured so that after the await the chain can tell whether
            // Disconnect or a new ConnectAsync has replaced _client. A replaced chain stops
            // quietly, and its errors are ignored.
            var client = _client;
            try
            {
                //client was closed                
                if (_client == null)
                {
                    //but we are still connected - this means we were connected and then
                    //client was closed outside of our control
                    if(_isConnected)
                    {
                        OnConnectionFailed();
                    }                    
                    return;
                }
                
                var e = new UpdDataReceivedEventArgs(result.Buffer, result.RemoteEndPoint);
                Received?.Invoke(this, e);
                OnReceived(result.RemoteEndPoint, result.Buffer);

                var timeoutToken = CreateTimeoutToken(timeout);
                // Each datagram restarts the timeout, so silence longer than the timeout cancels
                // the receive; that lands in the catch and disconnects.
                result = await client.ReceiveAsync(timeoutToken);

                if (!ReferenceEquals(client, _client))
                {
                    return;
                }

                UdpReceiveResult_Handler(result, timeout);
            }
            catch(Exception exception)
            {
                if (ReferenceEquals(client, _client))
                {
                    OnReceiveError(exception);
                }
            }
            
        }

        private void OnConnectError(Exception exception)
        {   
            OnConnectionFailed();

            if (exception is SocketException)
            {
                LogError("socket error: " + exception.Message + ".", nameof(ConnectAsync));
            }
            else if (exception is TaskCanceledException)
            {
                LogError("connection timeout.", nameof(ConnectAsync));
            }
            else
            {
                LogError("error " + exception.Message + ".", nameof(ConnectAsync));
            }

            // OnConnectionFailed runs before Disconnect, so a failed connect raises both it and
            // OnDisconnected.
            Disconnect();
        }

        private void OnReceiveError(Exception exception)
        {                
            LogError("receive callback error " + exception.Message, nameof(UdpReceiveResult_Handler));
            Disconnect();
        }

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
                LogError("error closing client: " + exception.Message + ".");
            }
            finally
            {
                // Runs even when closing throws, so the state is reset although OnDisconnected is
                // then skipped.
                _isConnected = false;
                _client = null;
            }
        }

        public event EventHandler<UpdDataReceivedEventArgs> Received;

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

        private void LogInformation(string message, [CallerMemberName] string callMemberName = null)
        {
            // GetType().Name gives the runtime type, so a subclass logs under its own name;
            // CallerMemberName supplies the calling method unless a name is passed.
            _logger.Log(TalnotixLogLevel.Info, GetType().Name, callMemberName, message, null);
        }

        private void LogError(string message, [CallerMemberName] string callMemberName = null, Exception exception = null)
        {
            _logger.Log(TalnotixLogLevel.Error, GetType().Name, callMemberName, message, exception);
        }

        private CancellationToken CreateTimeoutToken(TimeSpan timeout)
        {
            if (timeout != default(TimeSpan))
            {
                return new CancellationTokenSource(timeout).Token;
            }
            else
            {
                return CancellationToken.None;
            }
        }
    }
}
