/*
 * Declares a disposable service controlled by Start and Stop. It reports errors, warnings and
 * messages through optional callbacks, and it also holds an asynchronous logout callback and a
 * flag for resuming after errors.
 */
using Garvelin.Components.Authentication.Services;

using System;
using System.Threading.Tasks;


namespace Garvelin.Components.Authentication
{
    public interface IKeepNetworkAliveService : IDisposable
    {
        Action<Exception>? OnError { get; set; }
        Action<string>? OnWarning { get; set; }
        Action<string>? OnMessage { get; set; }

        Func<Task>? OnLogout { get; set; }

        bool ResumeOnError { get; set; }

        void Start();

        void Stop();
    }
}
