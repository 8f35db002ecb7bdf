/*
 * Runs token refresh and login through OAuthController against a local HTTP server, and separately
 * checks how EntraOidcService refreshes from an MSAL token cache. The Refresh helper starts the
 * server, wires OAuthController to a partly mocked OIDC service and an in-memory credential store,
 * and returns the outcome. The store is seeded with expired tokens first. The controller then has
 * to post the stored refresh token to the server's token endpoint, and the store is read back
 * afterwards to see what was kept. Whenever a new interactive login is started, the browser throws
 * as if the user had closed it.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Authentication.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Network;
using IdentityModel.OidcClient.Browser;
using Microsoft.Identity.Client;
using Moq;
using Moq.Protected;
using Xunit;

namespace Garvelin.MissionControl.Tests.Authentication
{
    /// <summary>
    /// Token refresh through OAuthController and the OIDC identity service, against an identity
    /// server on 127.0.0.1 whose token endpoint gives the answer under test. The login window is a
    /// fake that the user closes.
    /// </summary>
    public class OAuthControllerTests
    {
        /// <summary>
        /// Returns what GetOAuthCredentials produced or threw, the credentials left in the store
        /// after the call, and the refresh token that reached the token endpoint. status and
        /// tokenAnswer are the token endpoint's HTTP status and JSON body.
        /// </summary>
        private static async Task<(IOAuthCredentials result, Exception error, IOidcCredentials stored, string refreshSent)> Refresh(int status, string tokenAnswer)
        {
            string authority = null, refreshSent = null;
            // The handler closes over authority. That value is set only once the server's URL is
            // known, which is before any request arrives, so the discovery document it writes
            // points back at this same server.
            using (var server = new LocalHttpServer(context =>
            {
                var path = context.Request.Url.AbsolutePath;
                if (path.EndsWith("/.well-known/openid-configuration"))
                    LocalHttpServer.Reply(context.Response, 200, $"{{\"issuer\":\"{authority}\",\"authorization_endpoint\":\"{authority}/auth\",\"token_endpoint\":\"{authority}/token\",\"jwks_uri\":\"{authority}/certs\"}}");
                else if (path.EndsWith("/certs"))
                    LocalHttpServer.Reply(context.Response, 200, "{\"keys\":[]}");
                else
                {
                    // Every request that is neither discovery nor keys is taken as the token
                    // request. Its form body is searched for the refresh_token field, and a later
                    // request overwrites an earlier capture.
                    refreshSent = System.Text.RegularExpressions.Regex.Match(LocalHttpServer.ReadBody(context.Request), "refresh_token=([^&]*)").Groups[1].Value;
                    LocalHttpServer.Reply(context.Response, status, tokenAnswer);
                }
            }))
            {
                authority = server.Url + "realms/test";
                var logger = Mock.Of<ITalnotixLogManager>();
                var profile = Mock.Of<IOAuthServiceProfile>(p => p.AuthorityUrl == authority && p.ClientId == "mission-control"
                    && p.Scope == "openid offline_access" && p.RedirectUrl == "panda:/authenticated");
                var profiles = Mock.Of<IOAuthServiceProfileManager>(m => m.GetProfile() == profile);
                var closedWindow = new Mock<IBrowser>();
                // Each InvokeAsync throws TaskCanceledException, as a closed login window does, so
                // any interactive login started here ends cancelled.
                closedWindow.Setup(b => b.InvokeAsync(It.IsAny<BrowserOptions>(), It.IsAny<CancellationToken>())).ThrowsAsync(new TaskCanceledException());
                // CallBase keeps the real OIDC service behaviour, such as discovery and refresh,
                // over HTTP. Only the protected GetBrowser is replaced, so that logins get the
                // closed window.
                var service = new Mock<OpenIDConnectIdentityService>(profile) { CallBase = true };
                service.Protected().Setup<IBrowser>("GetBrowser", ItExpr.IsAny<string>()).Returns(closedWindow.Object);
                var factory = Mock.Of<IOidcServiceFactory>(f => f.CreateService(profile, It.IsAny<LoginMode>()) == service.Object);
                var loginModes = Mock.Of<ILoginModeStorage>(s => s.GetLoginMode(It.IsAny<CancellationToken>()) == Task.FromResult(new LoginMode()));
                var storage = new MemoryCredentialsStorage();
                // The expiry one minute in the past makes GetOAuthCredentials refresh with r1
                // instead of returning a1.
                await storage.PutCredentials(new OidcCredentials { AccessToken = "a1", RefreshToken = "r1", AccessTokenExpiration = DateTimeOffset.UtcNow.AddMinutes(-1) }, CancellationToken.None);
                var controller = new OAuthController(factory, profiles, storage, logger, Mock.Of<ITaskLauncherService>(), loginModes,
                    new LoginModeService(loginModes, Mock.Of<IObbetixWebClient>(), profiles, logger));

                IOAuthCredentials result = null;
                Exception error = null;
                // The exception is caught and returned rather than asserted, so one helper serves
                // both the success and refusal tests.
                try { result = await controller.GetOAuthCredentials(CancellationToken.None); }
                catch (Exception ex) { error = ex; }
                return (result, error, await storage.GetCredentials(CancellationToken.None), refreshSent);
            }
        }

        [Fact]
        public async Task ExpiredAccessTokenIsRefreshedAndStored()
        {
            var (result, error, stored, refreshSent) = await Refresh(200,
                "{\"access_token\":\"a2\",\"refresh_token\":\"r2\",\"token_type\":\"Bearer\",\"expires_in\":300}");

            Assert.Null(error);
            Assert.Equal("r1", refreshSent);
            Assert.Equal("a2", result.AccessToken);
            Assert.Equal("r2", stored.RefreshToken);
            // With expires_in 300, the lifespan is at most 5 minutes. The 4-minute lower bound
            // leaves room for the time the call itself takes.
            Assert.InRange(result.AccessTokenLifespan, TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(5));
        }

        /// <summary>
        /// invalid_grant drops the stored tokens and starts a new login (here the user closes the
        /// window); any other refusal keeps them and reports the failure.
        /// </summary>
        [Theory]
        [InlineData("invalid_grant", AuthenticationError.Cancelled, false)]
        [InlineData("invalid_request", AuthenticationError.Unknown, true)]
        public async Task RefusedRefresh(string refusal, AuthenticationError expected, bool tokensKept)
        {
            var (result, error, stored, refreshSent) = await Refresh(400, $"{{\"error\":\"{refusal}\"}}");

            Assert.Equal("r1", refreshSent);
            Assert.Equal(expected, Assert.IsType<AuthenticationException>(error).Error);
            // stored is null exactly when the controller removed the credentials from the store.
            Assert.Equal(tokensKept, stored != null);
        }

        /// <summary>
        /// The caller gives up while the login is under way; its next request starts a login again.
        /// </summary>
        [Fact]
        public async Task LoginGivenUpByTheCallerCanStartAgain()
        {
            var logger = Mock.Of<ITalnotixLogManager>();
            var profile = Mock.Of<IOAuthServiceProfile>();
            var profiles = Mock.Of<IOAuthServiceProfileManager>(m => m.GetProfile() == profile);
            var service = new Mock<IOpenIDConnectIdentityService>();
            // Task.Delay with -1 waits without end and finishes only when the token is cancelled,
            // so each login hangs until its caller gives up.
            service.Setup(s => s.Authenticate(It.IsAny<CancellationToken>()))
                .Returns(async (CancellationToken ct) => { await Task.Delay(-1, ct); return (IOidcCredentials)null; });
            var factory = Mock.Of<IOidcServiceFactory>(f => f.CreateService(profile, It.IsAny<LoginMode>()) == service.Object);
            var loginModes = Mock.Of<ILoginModeStorage>(s => s.GetLoginMode(It.IsAny<CancellationToken>()) == Task.FromResult(new LoginMode()));
            var controller = new OAuthController(factory, profiles, new MemoryCredentialsStorage(), logger, Mock.Of<ITaskLauncherService>(), loginModes,
                new LoginModeService(loginModes, Mock.Of<IObbetixWebClient>(), profiles, logger)) { OnUserCancelled = () => Task.CompletedTask };

            for (var attempt = 0; attempt < 2; attempt++)
            {
                // Each attempt gets its own token, which cancels after 200 ms and makes
                // GetOAuthCredentials throw AuthenticationException.
                await Assert.ThrowsAsync<AuthenticationException>(() => controller.GetOAuthCredentials(new CancellationTokenSource(200).Token));
            }
            // Exactly two calls show that the second request started a fresh login instead of
            // waiting on the first, abandoned one.
            service.Verify(s => s.Authenticate(It.IsAny<CancellationToken>()), Times.Exactly(2));
        }

        /// <summary>
        /// The directory's cached ID token has 10 s left and no old credentials are given, so the
        /// refresh asks the user to sign in (here the user closes the window).
        /// </summary>
        [Fact]
        public async Task EntraRefreshWithoutOldCredentialsAndAnIdTokenAboutToExpireAsksTheUserToSignIn()
        {
            // Base64url without padding, the encoding of JWT segments: trailing '=' is dropped,
            // '+' becomes '-' and '/' becomes '_'.
            Func<string, string> b64 = text => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string tenant = "11111111-2222-3333-4444-555555555555", account = $"\"home_account_id\":\"u1.{tenant}\",\"environment\":\"login.microsoftonline.com\",\"realm\":\"{tenant}\"";
            // An unsigned ID token with an empty third segment. Its exp is the current time plus
            // 10 seconds, while the access token cached below lasts 3600 seconds.
            string idToken = b64("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + b64($"{{\"aud\":\"app-1\",\"oid\":\"u1\",\"tid\":\"{tenant}\",\"preferred_username\":\"pilot@example.org\",\"exp\":{now + 10}}}") + ".";
            // MSAL's token cache: the signed-in account, its ID token and a valid access token.
            string cache = $"{{\"Account\":{{\"a\":{{{account},\"local_account_id\":\"u1\",\"username\":\"pilot@example.org\",\"authority_type\":\"MSSTS\"}}}}," +
                $"\"IdToken\":{{\"i\":{{{account},\"credential_type\":\"IdToken\",\"client_id\":\"app-1\",\"secret\":\"{idToken}\"}}}}," +
                $"\"RefreshToken\":{{\"r\":{{{account},\"credential_type\":\"RefreshToken\",\"client_id\":\"app-1\",\"secret\":\"rt1\"}}}}," +
                $"\"AccessToken\":{{\"t\":{{{account},\"credential_type\":\"AccessToken\",\"client_id\":\"app-1\",\"secret\":\"at1\",\"target\":\"user.read\"," +
                $"\"cached_at\":\"{now}\",\"expires_on\":\"{now + 3600}\",\"extended_expires_on\":\"{now + 3600}\"}}}}}}";
            // Instance discovery is switched off so that MSAL does not look the authority up over
            // the network before using the cache.
            var msal = PublicClientApplicationBuilder.Create("app-1").WithAuthority(AzureCloudInstance.AzurePublic, tenant).WithInstanceDiscovery(false).Build();
            // Before every access to the user token cache, the JSON above is loaded into it, so
            // every lookup sees the same account and tokens.
            msal.UserTokenCache.SetBeforeAccess(args => args.TokenCache.DeserializeMsalV3(Encoding.UTF8.GetBytes(cache)));
            var closedWindow = new Mock<IWebBrowserParent>();
            // Asking for the parent window throws the error code MSAL uses for a login the user
            // cancelled. The interactive sign-in therefore ends as soon as it starts.
            closedWindow.Setup(w => w.GetParentActivityOrWindowFunction()).Throws(new MsalClientException(MsalError.AuthenticationCanceledError, "closed"));
            var service = new EntraOidcService(Mock.Of<IOAuthServiceProfile>(p => p.Scope == "User.Read"), new LoginMode(), Mock.Of<IObbetixWebClient>(),
                Mock.Of<ITalnotixLogManager>(), closedWindow.Object) { MsalClient = msal };

            // The MSAL cancellation comes out of RefreshToken unchanged, rather than wrapped in
            // another exception type.
            var error = await Assert.ThrowsAsync<MsalClientException>(() => service.RefreshToken("r1", CancellationToken.None));

            Assert.Equal(MsalError.AuthenticationCanceledError, error.ErrorCode);
        }
    }
}
