/*
 * Exposes the SignalR HubConnection members used here as an interface, so code can work against a
 * wrapper or a substitute: state, start and stop, Closed notifications, handler registration and
 * async disposal.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.SignalR.Client.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.AspNetCore.SignalR.Client.Abstractions
{
    public interface IHubConnection
    {
        event Func<Exception, Task> Closed;
        HubConnectionState State { get; }

        Task StartAsync(CancellationToken cancellationToken = default);
        Task StopAsync(CancellationToken cancellationToken = default);
        /// <summary>
        /// Each On registration returns an IDisposable that removes that handler when disposed.
        /// </summary>
        IDisposable On<TResult>(string methodName, Action<TResult> handler);
        IDisposable On(string methodName, Type[] parameterTypes, Func<object[], object, Task<object>> handler,
            object state);
        IDisposable On(string methodName, Type[] parameterTypes, Func<object[], object, Task> handler, object state);
        ValueTask DisposeAsync();
    }
}
