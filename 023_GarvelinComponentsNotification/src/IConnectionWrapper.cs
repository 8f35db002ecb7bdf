/*
 * Abstracts a push hub connection: a caller builds it with a URL and token source, registers
 * handlers and Closed, then starts or stops it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Notification
{
    public interface IConnectionWrapper
    {
        void BuildConnection(string url, Func<Task<string>> accessTokenProvider);
        string Url { get;  }

        Func<Exception, Task> Closed { get; set; }

        void On<T>(string actionName, Action<T> handleAction);

        Task StartAsync();
        Task StartAsync(CancellationToken token);
        Task StopAsync();
    }
}
