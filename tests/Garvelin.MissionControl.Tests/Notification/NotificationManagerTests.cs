/*
 * Tests NotificationManagerV1 using a fake hub connection, so a test can read the URL and token
 * provider the manager builds, push a message into its handler, and control when each start
 * finishes. Context() fills a Unity container with the manager's collaborators: a reachable
 * network, a discovery service that yields the inform endpoint, and an OAuth controller whose
 * credentials carry access token t1. The first test checks the connection URL, the token, the
 * state sequence, and that a pushed asset-added message becomes an event and a toast. The other
 * two check that a start still pending at shutdown, or a retry waiting out its back-off, does not
 * report Ready or start another connection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.IoC.Unity;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Microservice;
using Garvelin.Components.Network;
using Garvelin.Components.Notification;
using Moq;
using Unity;
using Xunit;

namespace Garvelin.MissionControl.Tests.Notification
{
    public class NotificationManagerTests
    {
        /// <summary>
        /// Stands in for the SignalR hub connection (the manager's own seam for it).
        /// </summary>
        private class HubConnection : IConnectionWrapper
        {
            public string Url { get; private set; }
            /// <summary>
            /// Kept so the test can call it as the hub would and see which token the manager
            /// supplies.
            /// </summary>
            public Func<Task<string>> TokenProvider;
            /// <summary>
            /// Set only when On is called with the name PushNotification, so pushing before
            /// EnsureInit would hit a null delegate.
            /// </summary>
            public Action<string> PushNotification;
            public Func<Exception, Task> Closed { get; set; }

            public void BuildConnection(string url, Func<Task<string>> accessTokenProvider)
            {
                Url = url;
                TokenProvider = accessTokenProvider;
            }

            public void On<T>(string actionName, Action<T> handleAction)
            {
                // The cast goes through object because Action<T> for an open T cannot be cast
                // straight to Action<string>; it throws if T is not string.
                if (actionName == "PushNotification") PushNotification = (Action<string>)(object)handleAction;
            }

            public Task StartAsync() => Task.CompletedTask;
            /// <summary>
            /// The task the counting StartAsync returns, which tests swap out to hold a start open,
            /// fail it, or finish it at once.
            /// </summary>
            public Task Start = Task.CompletedTask;
            /// <summary>
            /// Counts only calls to the token-taking StartAsync, incremented with Interlocked
            /// because starts can come from different threads.
            /// </summary>
            public int Starts;
            public Task StartAsync(CancellationToken token) { Interlocked.Increment(ref Starts); return Start; }
            public Task StopAsync() => Task.CompletedTask;
        }

        private static TalnotixUnityContext Context()
        {
            // Each test gets a new context, so no registrations are shared between tests.
            var context = new TalnotixUnityContext();
            var container = context.IoCProvider;
            container.RegisterInstance(Mock.Of<ITalnotixLogManager>());
            container.RegisterInstance(Mock.Of<ITalnotixNetworkManager>(n => n.IsReachable()));
            container.RegisterInstance<ITalnotixJsonManager>(new TalnotixJsonNewton(context));
            container.RegisterInstance<ITaskLauncherService>(new TaskLauncherService(Mock.Of<IMainThreadDispatcher>(), null));
            container.RegisterInstance<IAppLifecycleEventsSource>(new NullAppLifecycleEventsSource());
            // The mock matches only this service name, endpoint name and CancellationToken.None; a
            // call with any other token gets Moq's default.
            container.RegisterInstance(Mock.Of<IDiscoveryService>(d =>
                d.ResolveEndpointUrl("garvelin.notificationmanager", "inform", CancellationToken.None) == Task.FromResult("https://127.0.0.1:9/inform/inform")));
            container.RegisterInstance(Mock.Of<IOAuthController>(c =>
                c.GetOAuthCredentials(CancellationToken.None) == Task.FromResult(Mock.Of<IOAuthCredentials>(o => o.AccessToken == "t1"))));
            return context;
        }

        [Fact]
        public async Task PushedAssetAddedMessageBecomesToastAndAssetAddedEvent()
        {
            var context = Context();
            var hub = new HubConnection();
            var toast = new Mock<IToastProvider>();
            // The fake hub is passed in, so the manager builds and starts it instead of a real
            // connection.
            var manager = new NotificationManagerV1(context, hub);
            var states = new List<State>();
            // Hooked up before EnsureInit so that every state change is recorded.
            manager.OnStateChange = states.Add;
            object added = null;
            // The event's sender carries the model, so sender is captured rather than e.
            manager.OnAssetAddedToOperation += (sender, e) => added = sender;

            manager.EnsureInit("user-1", "org-1", "op-1", toast.Object);
            hub.PushNotification("{\"NotificationType\":\"AssetAddedToOperation\",\"Timestamp\":\"2026-12-13T10:00:00Z\",\"ChangedBy\":\"ops\"," +
                "\"OperationId\":\"op-1\",\"AssetId\":\"a-7\",\"AssetName\":\"van7\",\"AssetDisplayName\":\"Van 7\"}");

            Assert.Equal("https://127.0.0.1:9/inform?userId=user-1&operationId=op-1&organisationId=org-1", hub.Url);
            Assert.Equal("t1", await hub.TokenProvider());
            Assert.Equal(new List<State> { State.GettingReady, State.Connecting, State.Ready }, states);
            var model = Assert.IsType<AssetAddedToOperationModel>(added);
            Assert.Equal("a-7", model.AssetId);
            Assert.Equal("op-1", model.OperationId);
            Assert.Equal("ops", model.ChangedBy);
            // The toast uses AssetDisplayName (Van 7), not AssetName (van7).
            toast.Verify(t => t.ShowToastShort("Asset 'Van 7' has been added to your Operation"));
        }

        [Fact]
        public async Task StartThatSucceedsAfterShutdownLeavesTheManagerShutAndAbleToConnectAgain()
        {
            var hub = new HubConnection();
            var start = new TaskCompletionSource<bool>();
            // This start stays pending until the test completes it, so it is still running when
            // the manager shuts down.
            hub.Start = start.Task;
            var manager = new NotificationManagerV1(Context(), hub);
            var states = new List<State>();
            manager.OnStateChange = states.Add;

            // No synchronization context here, so the connect loop resumes inside SetResult.
            await Task.Run(() =>
            {
                manager.EnsureInit("user-1", "org-1", "op-1", Mock.Of<IToastProvider>());
                // Shutdown while the first start is pending records NotReady.
                manager.EnsureShutdown();
                start.SetResult(true);
                // The second EnsureInit then gets a start that is already complete.
                hub.Start = Task.CompletedTask;
                manager.EnsureInit("user-1", "org-1", "op-1", Mock.Of<IToastProvider>());
            });

            // No Ready appears between NotReady and the second GettingReady, so the start that
            // finished after shutdown reported nothing; only the new connection reaches Ready.
            Assert.Equal(new List<State> { State.GettingReady, State.Connecting, State.NotReady, State.GettingReady, State.Connecting, State.Ready }, states);
        }

        [Fact]
        public async Task ARetryWaitingOutItsBackOffAcrossShutdownAndANewEnsureInitEndsWithoutStartingTheNewConnection()
        {
            // RunContinuationsAsynchronously keeps the manager's loop from running inside
            // SetException, so the test continues right away.
            var refused = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var hub = new HubConnection { Start = refused.Task };
            var manager = new NotificationManagerV1(Context(), hub);

            await Task.Run(async () =>
            {
                manager.EnsureInit("user-1", "org-1", "op-1", Mock.Of<IToastProvider>());
                // The first start fails, so its loop waits 2–4 s before it tries again.
                refused.SetException(new Exception("Connection refused"));
                // 500 ms falls well inside the 2–4 s back-off, so shutdown arrives while the old
                // loop is waiting.
                await Task.Delay(500);
                manager.EnsureShutdown();
                // The new connection's start never completes, so it counts once and stays pending.
                hub.Start = new TaskCompletionSource<bool>().Task;
                manager.EnsureInit("user-1", "org-1", "op-1", Mock.Of<IToastProvider>());
                // 5 s is longer than the longest back-off, so the old loop has woken up before the
                // assert.
                await Task.Delay(5000);
            });

            // One failed first start plus the second EnsureInit's start makes 2; the old loop,
            // once awake, did not start the new connection again.
            Assert.Equal(2, hub.Starts);
        }
    }
}
