/*
 * Tests discovery-based endpoint resolution and the network manager's request sending against a
 * LocalHttpServer on the loopback address. In the first test, a mocked ThunderCloud web client
 * returns a zipped XML document whose root attributes set ConfigDiscoveryUrl to the local server
 * and carry a token. DiscoveryService then fetches the service list from that URL, and the test
 * checks the filled-in endpoint URL, the bearer header, the OnReady callback and the legacy
 * interface views. The other tests call TalnotixNetworkManager directly, and each server handler
 * copies what it received into locals that the asserts read once the call returns.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice;
using Garvelin.Components.ThunderCloud.Client;
using ICSharpCode.SharpZipLib.Zip;
using Moq;
using Renmeza.ServiceInterface;
using Xunit;

namespace Garvelin.MissionControl.Tests.Microservice
{
    /// <summary>
    /// The ThunderCloud answer (zipped XML) names a discovery service on 127.0.0.1, which answers
    /// with the service list; endpoints resolve from it.
    /// </summary>
    [Collection(BlockingCallsCollection.Name)]
    public class DiscoveryServiceTests
    {
        /// <summary>
        /// Builds an in-memory archive with one entry named config.xml that holds the UTF-8 bytes
        /// of text, the form the mocked ThunderCloud reply carries in Data.
        /// </summary>
        private static byte[] Zip(string text)
        {
            var memory = new MemoryStream();
            using (var zip = new ZipOutputStream(memory))
            {
                zip.PutNextEntry(new ZipEntry("config.xml"));
                var bytes = Encoding.UTF8.GetBytes(text);
                zip.Write(bytes, 0, bytes.Length);
            }
            // ToArray runs after the using block because disposing the zip stream finishes the
            // archive, and a MemoryStream still returns its bytes after it is closed.
            return memory.ToArray();
        }

        [Fact]
        public async Task EndpointUrlIsResolvedFromTheDiscoveryReplyWithItsParameterFilledIn()
        {
            string auth = null;
            using (var server = new LocalHttpServer(context =>
            {
                auth = context.Request.Headers["Authorization"];
                // The service and endpoint names differ only in case from those passed at
                // resolution, so the asserts below also show the look-up ignores case.
                LocalHttpServer.Reply(context.Response, 200, "[{\"name\":\"Garvelin.Task.V3\",\"addresses\":[\"http://127.0.0.1:9/tasks/\"]," +
                    "\"endpoints\":[{\"name\":\"get task by id\",\"path\":\"api/task/{obbetixTaskId}\"}]}]");
            }))
            {
                // BaseServerUrl plus GetAuthenticationToken.ashx gives the exact URL set up below;
                // any other URL or argument makes the mock return Moq's default instead of ashx.
                var settings = Mock.Of<ITalnotixSettingsManager>(s => s.BaseServerUrl == "http://127.0.0.1:9/tc/" && s.HasInternetConnection);
                // ConfigDiscoveryUrl is server.Url plus discovery, so the discovery call reaches
                // the local handler, and Token is the value the handler must see as the bearer.
                var ashx = Mock.Of<IThunderCloudWebClientResponse>(r => r.Data == Zip($"<root ConfigDiscoveryUrl=\"{server.Url}discovery\" Token=\"legacy-token\" />"));
                var webClient = new Mock<IThunderCloudWebClient>();
                webClient.Setup(c => c.ObbetixDownloadData("http://127.0.0.1:9/tc/GetAuthenticationToken.ashx", null, null, false, default, null)).ReturnsAsync(ashx);
                var context = new TalnotixCoreContext();
                var logger = Mock.Of<ITalnotixLogManager>();
                var discovery = new DiscoveryService(settings, webClient.Object, new XmlSerialisationService(logger),
                    new TalnotixNetworkManager(context), logger, new TalnotixJsonNewton(context));
                // OnReady is assigned before the first resolve so that ready shows discovery
                // finished inside that call.
                var ready = false;
                discovery.OnReady = () => ready = true;

                var url = await discovery.ResolveEndpointUrl("garvelin.task.v3", "Get Task By Id",
                    new NameValueCollection { { "obbetixTaskId", "42" } }, CancellationToken.None);

                Assert.Equal("http://127.0.0.1:9/tasks/api/task/42", url);
                Assert.Equal("Bearer legacy-token", auth);
                Assert.True(ready);
                // The single-argument overload returns the service's first address alone, with no
                // endpoint path.
                Assert.Equal("http://127.0.0.1:9/tasks/", await ((IDiscoveryService)discovery).ResolveEndpointUrl("garvelin.task.v3"));
                var legacy = (ITalnotixDiscoveryManager)discovery;
                // The legacy view joins address and path in the same way but leaves the
                // placeholder unfilled.
                Assert.Equal("http://127.0.0.1:9/tasks/api/task/{obbetixTaskId}", legacy.GetAddress("garvelin.task.v3", "get task by id"));
                Assert.Equal(TalnotixAuthKind.Bearer, legacy.GetAuth().Kind);
            }
        }

        [Fact]
        public void APostTheServerAnswersWithCreatedIsSentOnce()
        {
            var posts = 0;
            using (var server = new LocalHttpServer(context =>
            {
                // Interlocked is used because the handler runs on the server's thread and not on
                // the test's.
                Interlocked.Increment(ref posts);
                LocalHttpServer.Reply(context.Response, 201, "{\"id\":\"42\"}");
            }))
            {
                var context = new TalnotixCoreContext();
                // A JSON manager is registered in the context because PostApi takes an object
                // body; the SendRequest tests pass text and register none.
                context.UseService<ITalnotixJsonManager>(new TalnotixJsonNewton(context));
                var response = new TalnotixNetworkManager(context).PostApi(server.Url + "assets", new { name = "Alpha" }, null, null, null, 5000);

                Assert.True(response.IsSuccess);
                // Exactly one request reached the server, so a 201 reply caused no second send.
                Assert.Equal(1, posts);
            }
        }

        [Fact]
        public void ASendRequestTheServerAnswersWithCreatedIsSentOnceAndReturnsTheReply()
        {
            var posts = 0;
            using (var server = new LocalHttpServer(context =>
            {
                Interlocked.Increment(ref posts);
                LocalHttpServer.Reply(context.Response, 201, "{\"id\":\"42\"}");
            }))
            {
                // A POST with bodyText; the return value is the raw reply body.
                var body = new TalnotixNetworkManager(new TalnotixCoreContext()).SendRequest(server.Url + "assets", null, HttpMethod.Post,
                    bodyText: "{\"name\":\"Alpha\"}");

                Assert.Equal("{\"id\":\"42\"}", body);
                Assert.Equal(1, posts);
            }
        }

        [Fact]
        public void ACallersTokenGoesOutOnItsOwnRequestOnlyNotOnALaterCallToTheSameHost()
        {
            var auths = new List<string>();
            using (var server = new LocalHttpServer(context =>
            {
                // The list keeps the headers in request order, with null where no Authorization
                // header was sent.
                auths.Add(context.Request.Headers["Authorization"]);
                LocalHttpServer.Reply(context.Response, 200, "{}");
            }))
            {
                var manager = new TalnotixNetworkManager(new TalnotixCoreContext());
                // The auth getter ignores its refresh argument and always yields a bearer a1.
                manager.SendRequest(server.Url + "assets", authGetter: refresh => new TalnotixAuthHolder(TalnotixAuthKind.Bearer, "a1"));
                // This call gives no auth getter, so it must go out with no Authorization header
                // even though it targets the same host.
                manager.SendRequest(server.Url + "news");

                Assert.Equal(new[] { "Bearer a1", null }, auths);
            }
        }

        [Fact]
        public void ARequestBodyGoesOutWithTheContentTypeTheCallerGives()
        {
            string contentType = null;
            using (var server = new LocalHttpServer(context =>
            {
                // ContentType is read from the request the server received, not from what the test
                // sent.
                contentType = context.Request.ContentType;
                LocalHttpServer.Reply(context.Response, 200, "{}");
            }))
            {
                var body = new TalnotixNetworkManager(new TalnotixCoreContext()).SendRequest(server.Url + "assets", null, HttpMethod.Post,
                    headers: new NameValueCollection { { "Content-Type", "application/json" } }, bodyText: "{\"name\":\"Alpha\"}");

                Assert.Equal("{}", body);
                Assert.Equal("application/json", contentType);
            }
        }
    }
}
