using System;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Models;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice;
using Garvelin.MissionControl.Analytics;
using Moq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garvelin.MissionControl.Tests.Analytics
{
    /// <summary>
    /// Analytics through the program's factory: the analytics service address comes from
    /// discovery (a service on 127.0.0.1), the token from the OAuth controller.
    /// </summary>
    [Collection(BlockingCallsCollection.Name)]
    public class AnalyticsTests
    {
        /// <summary>
        /// Every GetOAuthCredentials call returns credentials whose AccessToken is "a1", so a sent
        /// request must carry the header "Bearer a1".
        /// </summary>
        private static IOAuthController SignedIn() =>
            Mock.Of<IOAuthController>(c => c.GetOAuthCredentials(It.IsAny<CancellationToken>()) == Task.FromResult(Mock.Of<IOAuthCredentials>(o => o.AccessToken == "a1")));

        [Fact]
        public async Task AppClosedEventIsPostedWithOriginProductAndType()
        {
            // These are set by the handler on the listener's thread and are read only after the
            // awaited send has finished.
            string path = null, auth = null, body = null;
            using (var server = new LocalHttpServer(context =>
            {
                path = context.Request.Url.AbsolutePath;
                auth = context.Request.Headers["Authorization"];
                body = LocalHttpServer.ReadBody(context.Request);
                LocalHttpServer.Reply(context.Response, 200, "");
            }))
            {
                // The mock answers only this exact call, so the factory must ask with this service
                // name, a null second argument and CancellationToken.None.
                var discovery = Mock.Of<IDiscoveryService>(d => d.ResolveEndpointUrl("garvelin.productanalytics", null, CancellationToken.None) == Task.FromResult(server.Url));
                var factory = MissionControlAnalyticsFactory.Default("MissionControl", SignedIn(), Mock.Of<ITalnotixLogManager>(), discovery);

                await factory.CreateAppAnalytics("MainForm").SendAppClosed(new AppDetails { Id = "d1", AppName = "MissionControl", AppVersion = "9.1" });

                Assert.Equal("/api/Event", path);
                Assert.Equal("Bearer a1", auth);
                var sent = JObject.Parse(body);
                Assert.Equal("windows", (string)sent["origin"]);
                Assert.Equal("MissionControl", (string)sent["product"]);
                Assert.Equal("app.closed", (string)sent["type"]);
                // The details field holds JSON as a string inside the body, so it is parsed a
                // second time to reach appVersion.
                Assert.Equal("9.1", (string)JObject.Parse((string)sent["details"])["appVersion"]);
            }
        }

        [Fact]
        public async Task DisabledAnalyticsLogInsteadOfSending()
        {
            var logger = new Mock<ITalnotixLogManager>();
            var discovery = new Mock<IDiscoveryService>();
            // Passing true as the last argument makes the factory hand out the disabled
            // implementations, whose method names the log lines below show as DisabledAnalytics.
            var factory = new MissionControlAnalyticsFactory("MissionControl", SignedIn(), logger.Object, discovery.Object, true);

            await factory.CreateAppAnalytics("MainForm").SendAppClosed(new AppDetails());
            factory.CreateUserAnalytics("Users").SendUserCreatedAnalytics(Guid.NewGuid());

            logger.Verify(l => l.Log(TalnotixLogLevel.Info, It.Is<string>(m => m.Contains("Analytics are disabled. Method=DisabledAnalytics.SendAppClosed"))));
            logger.Verify(l => l.Log(TalnotixLogLevel.Info, It.Is<string>(m => m.Contains("Method=DisabledAnalytics.SendUserCreatedAnalytics"))));
            // No call of any kind reached discovery, so the disabled analytics never look up an
            // endpoint.
            Assert.Empty(discovery.Invocations);
        }
    }
}
