/*
 * Tests how SecretsService loads secrets, retries and serves them from its cache. In the first
 * test, discovery points the get app secrets endpoint at a local server that answers 503 once and
 * then returns a JSON list of key and value pairs; the test calls Prepare repeatedly until
 * IsPrepared and then reads the values from the cache. In the second test, the network always
 * reports offline and each check of IsConnected is counted, showing that a look-up during the wait
 * after a failed load starts a new load, and that only the latest load is retried after the wait.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Microservice;
using Garvelin.Components.Network;
using Garvelin.Components.Network.Factories;
using Garvelin.Components.Secrets;
using Moq;
using Xunit;

namespace Garvelin.MissionControl.Tests.Secrets
{
    /// <summary>
    /// The secrets service on 127.0.0.1 (found through discovery) fails once, then answers.
    /// </summary>
    public class SecretsServiceTests
    {
        [Fact]
        public async Task FailedLoadIsRetriedAndSecretsAreThenServedFromTheCache()
        {
            var hits = 0;
            string auth = null;
            using (var server = new LocalHttpServer(context =>
            {
                auth = context.Request.Headers["Authorization"];
                // Increment returns the new count, so only the first request gets the 503.
                if (Interlocked.Increment(ref hits) == 1)
                {
                    LocalHttpServer.Reply(context.Response, 503, "busy", "text/plain");
                }
                else
                {
                    // The value 'k-1' is expected back as k-1, so the single quotes around it are
                    // stripped, and an empty value reads back as an empty string.
                    LocalHttpServer.Reply(context.Response, 200, "[{\"key\":\"AES_EncryptionKey\",\"value\":\"'k-1'\"},{\"key\":\"W3W_ApiKey\",\"value\":\"\"}]");
                }
            }))
            {
                var logger = Mock.Of<ITalnotixLogManager>();
                var discovery = Mock.Of<IDiscoveryService>(d =>
                    d.ResolveEndpointUrl("garvelin.appsecret", "get app secrets", It.IsAny<CancellationToken>()) == Task.FromResult(server.Url + "secrets"));
                var storage = Mock.Of<IOidcCredentialsStorage>(s =>
                    s.GetCredentials(It.IsAny<CancellationToken>()) == Task.FromResult<IOidcCredentials>(new OidcCredentials { AccessToken = "t1" }));
                var secrets = new SecretsService(logger, new NullAppLifecycleEventsSource(), discovery,
                    Mock.Of<INetworkStatusService>(n => n.IsConnected), new ObbetixHttpClient(new HttpClientFactory(logger), logger, true),
                    storage, new TaskLauncherService(Mock.Of<IMainThreadDispatcher>(), null), new TalnotixJsonNewton(new TalnotixCoreContext()));

                // The first look-up only starts the load and finds nothing yet.
                Assert.Equal("", secrets.GetSecret("AES_EncryptionKey"));

                // Polls for up to 10 s, calling Prepare every 50 ms to keep pushing the retry
                // along.
                var clock = Stopwatch.StartNew();
                while (!secrets.IsPrepared && clock.Elapsed.TotalSeconds < 10)
                {
                    secrets.Prepare();
                    await Task.Delay(50);
                }

                Assert.True(secrets.IsPrepared);
                Assert.Equal("k-1", secrets.GetSecret("AES_EncryptionKey"));
                Assert.Equal("", secrets.GetSecret("W3W_ApiKey"));
                // A second read still gives k-1 and hits stays at 2, so it is served from the
                // cache without another request.
                Assert.Equal("k-1", secrets.GetSecret("AES_EncryptionKey"));
                Assert.Equal(2, hits);
                // The bearer header carries the access token from the credentials storage.
                Assert.Equal("Bearer t1", auth);
            }
        }

        [Fact]
        public async Task LookUpsWhileOfflineLeaveOneRetryGoing()
        {
            var loads = 0;
            var network = new Mock<INetworkStatusService>();
            // The lambda runs on every read of IsConnected, and Increment < 0 is false each time,
            // so the service always sees offline and loads counts those reads.
            network.Setup(n => n.IsConnected).Returns(() => Interlocked.Increment(ref loads) < 0);
            var logger = Mock.Of<ITalnotixLogManager>();
            var secrets = new SecretsService(logger, new NullAppLifecycleEventsSource(), Mock.Of<IDiscoveryService>(), network.Object,
                Mock.Of<IObbetixWebClient>(), Mock.Of<IOidcCredentialsStorage>(), new TaskLauncherService(Mock.Of<IMainThreadDispatcher>(), null),
                new TalnotixJsonNewton(new TalnotixCoreContext()));

            // Each look-up in the wait after a failed load starts a fresh load at once.
            Assert.Equal("", secrets.GetSecret("AES_EncryptionKey"));
            await Task.Delay(500);
            Assert.Equal("", secrets.GetSecret("AES_EncryptionKey"));
            // Two look-ups 500 ms apart give two loads, one each.
            Assert.Equal(2, loads);

            // Only the latest load is retried after the 30 s wait.
            await Task.Delay(31000);
            // Only one more load after 31 s, not one for each earlier look-up.
            Assert.Equal(3, loads);
        }
    }
}
