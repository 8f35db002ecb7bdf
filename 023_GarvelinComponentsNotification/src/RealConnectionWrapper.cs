/*
 * Implements the connection abstraction over a SignalR HubConnection. BuildConnection creates the
 * hub connection and forwards its Closed event to the settable Closed callback; On, StartAsync and
 * StopAsync then act on that connection. Each of those three throws ArgumentNullException while no
 * connection exists, that is before BuildConnection or after StopAsync, so BuildConnection must
 * run first and again after every stop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;

namespace Garvelin.Components.Notification
{
    public class RealConnectionWrapper : IConnectionWrapper
    {
        private readonly ITalnotixContext _actx;
        private HubConnection _connection;

        public string Tag { get; }
        public bool DebugModule { get; set; }

        public Func<Exception, Task> Closed { get; set; }
        public string Url { get; private set; }

        public RealConnectionWrapper(ITalnotixContext actx, string tag)
        {
            _actx = actx ?? throw new ArgumentException();
            Tag = tag;
        }

        public void BuildConnection(string url, Func<Task<string>> accessTokenProvider)
        {
            _connection = new HubConnectionBuilder()
                .WithUrl(url, (options) =>
                {
                    // Only WebSockets is allowed, so the client has no fallback transport.
                    options.Transports = HttpTransportType.WebSockets;
                    options.AccessTokenProvider = accessTokenProvider;
                })
                .Build();

            _connection.Reconnecting += (exception) =>
            {
                _actx.Error("Reconnecting to {Url}");

                return Task.CompletedTask;
            };

            // Closed is read when the event fires, so a callback assigned after BuildConnection is
            // still called.
            _connection.Closed += (exception) => Closed?.Invoke(exception);

            Url = url;
        }

        public void On<T>(string actionName, Action<T> handleAction)
        {
            if (_connection == null)
            {
                throw new ArgumentNullException();
            }

            _connection.On(actionName, handleAction);
        }
        
        public Task StartAsync()
        {
            if (_connection == null)
            {
                throw new ArgumentNullException();
            }

            return _connection.StartAsync();
        }
        
        public Task StartAsync(CancellationToken cancellationToken)
        {
            if (_connection == null)
            {
                throw new ArgumentNullException();
            }

            return _connection.StartAsync(cancellationToken);
        }

        public Task StopAsync()
        {
            if (_connection == null)
            {
                throw new ArgumentNullException();
            }

            Task task = _connection.StopAsync();
            // The field is cleared as soon as the stop begins, so later calls throw until the next
            // BuildConnection; the returned task still tracks the stop.
            _connection = null;

            return task;
        }
    }
}
