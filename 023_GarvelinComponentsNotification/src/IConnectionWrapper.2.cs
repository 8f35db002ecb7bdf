/*
 * Wraps a hub connection so the manager can be given another implementation. RealConnectionWrapper
 * throws from On, StartAsync and StopAsync until BuildConnection has run.
 */
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Notification
{
    public interface IConnectionWrapper
    {
        void BuildConnection(string url, Func<Task<string>> accessTokenProvider);

        string Url { get; }

        Func<Exception, Task> Closed { get; set; }


        void On<T>(string actionName, Action<T> handleAction);

        Task StartAsync();

        Task StopAsync();
    }
}
