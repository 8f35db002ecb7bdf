/*
 * Adapts a concrete SignalR HubConnection to IHubConnection by forwarding each member, so callers
 * depend only on the interface. The wrapper's own Closed event is fed from the inner connection's
 * Closed through Connection_OnClosed. That handler is subscribed in the constructor and removed in
 * DisposeAsync before the inner connection is disposed.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.SignalR.Client.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Network.SignalR
{
    public sealed class HubConnectionWrapper : IHubConnection
    {
        private readonly HubConnection _connection;

        public HubConnectionWrapper(HubConnection connection)
        {
            // A null connection is rejected here, so every forwarding member can assume a live
            // inner connection.
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _connection.Closed += Connection_OnClosed;
        }

        public event Func<Exception, Task> Closed;

        public HubConnectionState State => _connection.State;

        public Task StartAsync(CancellationToken cancellationToken) => _connection.StartAsync(cancellationToken);

        public Task StopAsync(CancellationToken cancellationToken) => _connection.StopAsync(cancellationToken);

        public IDisposable On<TResult>(string methodName, Action<TResult> handler) => _connection.On(methodName, handler);

        public IDisposable On(string methodName, Type[] parameterTypes, Func<object[], object, Task<object>> handler, object state) =>
            _connection.On(methodName, parameterTypes, handler, state);

        public IDisposable On(string methodName, Type[] parameterTypes, Func<object[], object, Task> handler, object state) =>
            _connection.On(methodName, parameterTypes, handler, state);

        public ValueTask DisposeAsync()
        {
            // Once detached, Closed notifications from the inner connection are no longer
            // forwarded to this wrapper's subscribers.
            _connection.Closed -= Connection_OnClosed;
            return _connection.DisposeAsync();
        }

        /// <summary>
        /// With no subscribers this returns a completed task, so the inner connection never awaits
        /// null. With several subscribers, Invoke returns only the last handler's task.
        /// </summary>
        private Task Connection_OnClosed(Exception arg) => Closed?.Invoke(arg) ?? Task.CompletedTask;
    }
}
