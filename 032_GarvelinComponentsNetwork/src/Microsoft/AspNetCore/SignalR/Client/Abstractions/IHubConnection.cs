/*
 * Abstracts the part of the SignalR HubConnection surface used here: start and stop, the current
 * state, a Closed event, handler registration by method name, and async disposal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common.Extensions;
using System.Diagnostics.Contracts;
using Microsoft.AspNetCore.SignalR.Client;

namespace Microsoft.AspNetCore.SignalR.Client.Abstractions
{
    public interface IHubConnection
    {
        event Func<Exception, Task> Closed;

        HubConnectionState State { get; }

        Task StartAsync(CancellationToken cancellationToken = default);

        Task StopAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Each On overload mirrors HubConnection.On, whose returned IDisposable removes that
        /// handler registration when it is disposed.
        /// </summary>
        IDisposable On<TResult>(string methodName, Action<TResult> handler);

        IDisposable On(string methodName, Type[] parameterTypes, Func<object[], object, Task<object>> handler, object state);

        IDisposable On(string methodName, Type[] parameterTypes, Func<object[], object, Task> handler, object state);

        ValueTask DisposeAsync();
    }
}
