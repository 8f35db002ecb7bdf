/*
 * Checks program start-up. The container that ClientContext.Ensure builds must resolve every
 * registration, and WindowsMainThreadDispatcher must bring work queued from a pool thread back to
 * the thread running the message loop.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Authentication.Windows.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Common.IoC.Unity;
using Moq;
using Unity;
using Xunit;

namespace Garvelin.MissionControl.Tests.Start
{
    /// <summary>
    /// The program's container as the start builds it, and the dispatcher that brings background
    /// work back to the UI thread.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void EveryServiceTheContainerRegistersResolves()
        {
            ClientContext.Ensure();
            // The container is reached through the context that Ensure set up, cast to its Unity
            // type.
            var container = ((TalnotixUnityContext)UIContext.Actx).IoCProvider;
            var registrations = container.Registrations.ToList();

            // This check shows the registrations really came from start-up and that the loop below
            // has work to do.
            Assert.Contains(registrations, r => r.RegisteredType == typeof(IKeepNetworkAliveService));
            // Each registration is resolved with its name, so named registrations are covered too.
            foreach (var registration in registrations)
                Assert.NotNull(container.Resolve(registration.RegisteredType, registration.Name));
        }

        [Fact]
        public void WorkATaskQueuesForTheUiThreadRunsThereInsideTheMessageLoop()
        {
            // The dispatcher wraps the test thread's own dispatcher, which is the thread that runs
            // the dialog's loop.
            var dispatcher = new WindowsMainThreadDispatcher(Dispatcher.CurrentDispatcher, Mock.Of<ITalnotixLogManager>());
            int uiThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
            using (var form = new Form())
            using (var timeout = new System.Windows.Forms.Timer { Interval = 10000 })
            {
                // If the work never runs, the timer closes the form after 10 s. ranOn then stays 0
                // and the assertion fails.
                timeout.Tick += (s, e) => form.Close();
                form.Shown += (s, e) =>
                {
                    timeout.Start();
                    // Task.Run queues the call from a pool thread, so the work has to cross back
                    // to the UI thread.
                    Task.Run(() => dispatcher.ExecuteOnMainThread(() =>
                    {
                        ranOn = Thread.CurrentThread.ManagedThreadId;
                        form.Close();
                    }));
                };
                // ShowDialog runs a modal message loop on this thread until the form closes.
                form.ShowDialog();
            }

            Assert.Equal(uiThread, ranOn);
        }
    }
}
