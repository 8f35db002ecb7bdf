/*
 * Runs a single poll of ContinuousAccessEvaluationService against one local HTTP server, which
 * answers both the exchange request and the Graph request. Poll wires the service to mocks for
 * discovery, OAuth, stored OIDC credentials, login mode and network status. It captures the
 * callback handed to the timer, fires it once, and returns what the server recorded. The two facts
 * differ only in the roles claim of the stored token: "SSO User" leads to both calls, "Pilot" to
 * none.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Authentication.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Timers;
using Garvelin.Components.Microservice;
using Garvelin.Components.Microservice.TokenExchange;
using Garvelin.Components.Microservice.TokenExchange.Services;
using Garvelin.Components.Network;
using Garvelin.Components.Network.Factories;
using Moq;
using Xunit;

namespace Garvelin.MissionControl.Tests.TokenExchange
{
    /// <summary>
    /// One CAE poll: the token exchange service (found through discovery) and the Graph user-info
    /// endpoint it names both answer on 127.0.0.1.
    /// </summary>
    [Collection(BlockingCallsCollection.Name)]
    public class ContinuousAccessEvaluationTests
    {
        /// <summary>
        /// Builds an unsigned JWT that carries only the given claims, so each test decides exactly
        /// which claims the token holds.
        /// </summary>
        private static string Jwt(params Claim[] claims) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: claims));

        private static async Task<List<string>> Poll(string role)
        {
            // Each entry is "path Authorization-header". The lock is there because the handler may
            // run on a server thread while the test thread reads the list.
            var requests = new List<string>();
            var upstream = Jwt(new Claim("xms_cc", "cp1"));
            // The variable is declared before it is assigned so the handler lambda can read
            // server.Url; by the time a request arrives, the assignment has completed.
            LocalHttpServer server = null;
            using (server = new LocalHttpServer(context =>
            {
                lock (requests) requests.Add(context.Request.Url.AbsolutePath + " " + context.Request.Headers["Authorization"]);
                // "/exchange" answers with the upstream token and a Graph URL on this same server,
                // so the second call also lands here; every other path gets an empty JSON object.
                var body = context.Request.Url.AbsolutePath == "/exchange"
                    ? "{\"UpstreamToken\":\"" + upstream + "\",\"MSGraphUserInfo\":{\"Url\":\"" + server.Url + "graph\"}}"
                    : "{}";
                LocalHttpServer.Reply(context.Response, 200, body);
            }))
            {
                var logger = Mock.Of<ITalnotixLogManager>();
                var discovery = new Mock<IDiscoveryService>();
                // Only this exact service name and version text is set up to resolve to the local
                // "/exchange" path.
                discovery.Setup(d => d.ResolveEndpointUrl("garvelin.keycloakwrapper", "token exchange 3", It.IsAny<CancellationToken>()))
                    .ReturnsAsync(server.Url + "exchange");
                // "keycloak-token" is the value the first fact expects in the Authorization header
                // of the exchange request.
                var auth = Mock.Of<IOAuthController>(c =>
                    c.GetOAuthCredentials(It.IsAny<CancellationToken>()) == Task.FromResult(Mock.Of<IOAuthCredentials>(o => o.AccessToken == "keycloak-token")));
                var exchange = new IdpAuthTokenExchangeWebService(new ObbetixHttpClient(new HttpClientFactory(logger), logger, true), auth, discovery.Object, logger);
                var storage = Mock.Of<IOidcCredentialsStorage>(s =>
                    s.GetCredentials(It.IsAny<CancellationToken>()) == Task.FromResult<IOidcCredentials>(new OidcCredentials { AccessToken = Jwt(new Claim("roles", role)) }));
                var loginMode = Mock.Of<ILoginModeService>(l => l.GetLoginMode(It.IsAny<CancellationToken>()) == Task.FromResult(new LoginMode(false)));
                var timer = new Mock<ITimerWrapper>();
                // The timer never really runs; Start just hands over its callback, so the test
                // fires exactly one poll, when it chooses to.
                System.Threading.TimerCallback tick = null;
                timer.Setup(t => t.Start(It.IsAny<System.Threading.TimerCallback>(), null, It.IsAny<TimeSpan>(), It.IsAny<TimeSpan>()))
                    .Callback<System.Threading.TimerCallback, object, TimeSpan, TimeSpan>((callback, state, due, period) => tick = callback);
                var cae = new ContinuousAccessEvaluationService(timer.Object, Mock.Of<ITalnotixSettingsManager>(), Mock.Of<INetworkStatusService>(n => n.IsConnected),
                    storage, exchange, logger, new MsGraphService(logger, new HttpClientFactory(logger)), auth, loginMode);

                cae.StartPolling();
                // Awaiting Task.Run waits until the callback returns before the timer restart is
                // verified.
                await Task.Run(() => tick(null));

                // Every poll, whatever it decided, ends by setting the timer going again.
                timer.Verify(t => t.Change(TimeSpan.FromSeconds(300), TimeSpan.FromSeconds(300)));
                // The server is disposed on leaving the using block, after the list has been
                // returned.
                return requests;
            }
        }

        [Fact]
        public async Task TokenOfAnSsoUserIsExchangedAndCheckedWithGraph()
        {
            var requests = await Poll("SSO User");

            // Exactly two calls, in order: first the exchange, authorised with the OAuth token;
            // then Graph, with a bearer token starting "ey", the base64url form of a JSON header
            // such as Jwt writes.
            Assert.Equal(2, requests.Count);
            Assert.Equal("/exchange Bearer keycloak-token", requests[0]);
            Assert.StartsWith("/graph Bearer ey", requests[1]);
        }

        [Fact]
        public async Task TokenWithoutTheSsoUserRoleIsNotChecked()
        {
            // With the "Pilot" role, no request reaches the server, yet Poll has still verified
            // that the timer was restarted.
            Assert.Empty(await Poll("Pilot"));
        }
    }
}
