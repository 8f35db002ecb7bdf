/*
 * Implements IConnectionWrapper over a SignalR HubConnection. BuildConnection creates a
 * WebSockets-only connection and forwards its Closed event to the settable Closed delegate. On,
 * StartAsync and StopAsync pass straight through, and throw ArgumentNullException while no
 * connection exists.
 */
using Garvelin.Components.Common;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Notification
{
    public class RealConnectionWrapper : IConnectionWrapper
    {
        public string Tag { get; }
        public bool DebugModule { get; set; } = false;

        private readonly ITalnotixContext _actx;
        /// <summary>
        /// Null until BuildConnection runs, and null again after StopAsync.
        /// </summary>
        private HubConnection _connection;

        public string Url { get; private set; }

        public Func<Exception, Task> Closed { get; set; }

        public RealConnectionWrapper(ITalnotixContext actx, string tag)
        {
            _actx = actx ?? throw new ArgumentException();
            Tag = tag;
        }

        public void BuildConnection(string url, Func<Task<string>> accessTokenProvider)
        {
            _connection = new HubConnectionBuilder()
                .WithUrl(url, options =>
                {
                    options.Transports = HttpTransportType.WebSockets;
                    // The client calls this provider to get the bearer token when it connects.
                    options.AccessTokenProvider = accessTokenProvider;
                })
           .Build();

            // Closed is read when the connection actually closes, so a handler attached after
            // BuildConnection still runs.
            _connection.Closed += (e) =>
            {
                return Closed?.Invoke(e);
            };
            Url = url;
        }

        public void On<T>(string actionName, Action<T> handleAction)
        {
            if (_connection == null)
            {
                throw new ArgumentNullException();
            }
            _connection.On<T>(actionName, handleAction);
        }

        public Task StartAsync()
        {
            if(_connection == null)
            {
                throw new ArgumentNullException();
            }
            return _connection.StartAsync();
        }

        public Task StopAsync()
        {
            if (_connection == null)
            {
                throw new ArgumentNullException();
            }
            // The reference is cleared before the stop completes, so a later StartAsync or On
            // throws until BuildConnection runs again.
            var task = _connection.StopAsync();
            _connection = null;
            return task;
        }
    }
}
