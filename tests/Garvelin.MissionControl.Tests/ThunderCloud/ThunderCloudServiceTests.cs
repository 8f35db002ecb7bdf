/*
 * Drives ThunderCloudService and its OidcThunderCloudWebClient transport against a LocalHttpServer
 * on loopback, so requests really go out through ObbetixHttpClient and replies are parsed by
 * XmlSerialisationService. Service builds this chain for each test with a fixed access token and
 * the server's address. Each test starts its own server, calls one service method, then checks
 * what the server captured and what was parsed. Replies come either as plain XML or, through
 * ZippedReplyServer, as XML zipped into a single entry. The last test calls the web client
 * directly, with a Moq-configured transport, to check where a download over 2 GiB resumes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Network;
using Garvelin.Components.Network.Factories;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.ThunderCloud.Client.Extensions;
using Moq;
using Xunit;

namespace Garvelin.MissionControl.Tests.ThunderCloud
{
    /// <summary>
    /// ThunderCloudService on the transport the program registers (OidcThunderCloudWebClient over
    /// ObbetixHttpClient), against a web API on 127.0.0.1.
    /// </summary>
    public class ThunderCloudServiceTests
    {
        /// <summary>
        /// Fixed, so the first test can look for its text in the posted body.
        /// </summary>
        private static readonly Guid InstallationId = new Guid("6f1c2a3b-0000-4000-8000-000000000042");

        /// <summary>
        /// Wires the client the way the program does: the OAuth controller always answers with the
        /// access token "token-1", which the first test expects to reach the server as "Bearer
        /// token-1". The settings give the local server as BaseServerUrl and report an internet
        /// connection.
        /// </summary>
        private static ThunderCloudService Service(string baseUrl)
        {
            var logger = Mock.Of<ITalnotixLogManager>();
            var auth = new Mock<IOAuthController>();
            auth.Setup(a => a.GetOAuthCredentials(It.IsAny<CancellationToken>()))
                .ReturnsAsync(new OAuthCredentials { AccessToken = "token-1" });
            var settings = Mock.Of<ITalnotixSettingsManager>(s => s.BaseServerUrl == baseUrl && s.HasInternetConnection);

            var webClient = new OidcThunderCloudWebClient(auth.Object, new ObbetixHttpClient(new HttpClientFactory(logger), logger, true), logger);
            return new ThunderCloudService(InstallationId, webClient, new XmlSerialisationService(logger), settings, logger);
        }

        /// <summary>
        /// Answers every request with the given XML zipped into an entry named reply.xml.
        /// ContentLength64 is set to the zipped size before the body is written, so the reply goes
        /// out with a fixed length.
        /// </summary>
        private static LocalHttpServer ZippedReplyServer(string xml)
        {
            return new LocalHttpServer(context =>
            {
                var zipped = ZipUtility.ZipContent(xml, "reply.xml");
                context.Response.ContentLength64 = zipped.Length;
                context.Response.OutputStream.Write(zipped, 0, zipped.Length);
            });
        }

        [Fact]
        public void UserFilesListIsPostedWithTokenAndRead()
        {
            // Filled in by the handler on the server's thread and read only after GetUserFilesets
            // has returned.
            string path = null, authorization = null, body = null;
            using (var server = new LocalHttpServer(context =>
            {
                path = context.Request.Url.AbsolutePath;
                authorization = context.Request.Headers["Authorization"];
                body = LocalHttpServer.ReadBody(context.Request);
                LocalHttpServer.Reply(context.Response, 200,
                    "<root groupid=\"3\" groupname=\"Crew\"><filesets><userfileset category=\"Routes\" destination=\"Routes\">" +
                    "<files><userfile name=\"north.rte\" path=\"\" size=\"120\" md5=\"abc\" /></files></userfileset></filesets></root>",
                    "text/xml");
            }))
            {
                // GetUserFilesets returns the parsed result directly, so the captured request is
                // complete by the time the asserts run.
                var filesets = Service(server.Url).GetUserFilesets(false, "Routes");

                Assert.Equal("/UserFilesHandler.ashx", path);
                Assert.Equal("Bearer token-1", authorization);
                Assert.Contains("Routes", body);
                Assert.Contains(InstallationId.ToString(), body);
                Assert.Equal("Crew", filesets.GroupName);
                // The nested Assert.Single calls check that exactly one fileset with exactly one
                // file was parsed, and return that file.
                var file = Assert.Single(Assert.Single(filesets.Filesets).Files);
                Assert.Equal("north.rte", file.Name);
                Assert.Equal(120, file.Size);
            }
        }

        [Fact]
        public async Task GroupMembersComeFromAZippedRootReply()
        {
            // The three users match the three expected strings below in document order: an alias
            // with userpiactive, no alias with userpiactive, and an alias without it.
            var xml = "<root><groups><group id=\"10\" type=\"Location\"><users>" +
                      "<user id=\"1\" name=\"alice\" alias=\"Eagle\" userpiactive=\"true\" />" +
                      "<user id=\"2\" name=\"carol\" userpiactive=\"true\" />" +
                      "<user id=\"3\" name=\"bob\" alias=\"Ace\" /></users></group></groups></root>";
            using (var server = ZippedReplyServer(xml))
            {
                // The result arrives through a callback, so a TaskCompletionSource turns it into
                // an awaitable task. A second callback would make SetResult throw.
                var done = new TaskCompletionSource<GroupMembership>();
                Service(server.Url).GetGroupMembershipAsync("10", done.SetResult);
                var membership = await done.Task;

                Assert.Null(membership.Error);
                var group = Assert.Single(membership.Groups);
                Assert.Equal("Location", group.Type);
                // members who hide their personal information are shown by alias or as protected
                Assert.Equal(new[] { "Eagle", "Protected user", "Ace (bob)" },
                    group.GroupMembers.ConvertAll(m => m.FormattedAliasWithName()));
            }
        }

        [Fact]
        public async Task TheUsersOfAGroupCollectionAreReadWithTheirIdsAndNames()
        {
            var xml = "<root><group id=\"4\" name=\"Crew\"><users>" +
                      "<user id=\"7\" uid=\"0c9d3a1e-5b2f-4c6d-8e7f-123456789abc\" username=\"alice\" /></users></group></root>";
            using (var server = ZippedReplyServer(xml))
            {
                var done = new TaskCompletionSource<UserGroupCollection>();
                Service(server.Url).GetUserGroupCollectionAsync(null, done.SetResult);
                var groups = await done.Task;

                var user = Assert.IsType<User>(Assert.Single(groups.RootGroup.Users));
                Assert.Equal(7, user.Id);
                Assert.Equal("0c9d3a1e-5b2f-4c6d-8e7f-123456789abc", user.Uid);
                Assert.Equal("alice", user.UserName);
            }
        }

        [Fact]
        public async Task ADownloadOfAFileLargerThanTwoGigabytesResumesWhereItsPartialFileEnds()
        {
            // 3L << 30 is 3221225472 bytes and 5L << 29 is 2684354560 bytes. Both are above
            // int.MaxValue (2147483647), so the resume offset survives only if it is carried as a
            // long.
            const long fullSize = 3L << 30, onDisk = 5L << 29;
            var logger = Mock.Of<ITalnotixLogManager>();
            var probe = Mock.Of<IObbetixHttpWebRequest>();
            var rangedProbe = Mock.Of<IObbetixHttpWebRequest>();
            var download = new Mock<IObbetixHttpWebRequest>();
            var transport = new Mock<IObbetixWebClient>();
            // CreateRequest hands out the download request first, then the size probe, then the
            // ranged probe. Each GetContentSize setup below answers for one of these objects by
            // reference.
            transport.SetupSequence(t => t.CreateRequest(It.IsAny<string>(), It.IsAny<IDictionary<string, string>>()))
                .Returns(download.Object).Returns(probe).Returns(rangedProbe);
            transport.Setup(t => t.GetContentSize(probe, It.IsAny<CancellationToken>())).ReturnsAsync(fullSize);
            transport.Setup(t => t.GetContentSize(rangedProbe, It.IsAny<CancellationToken>())).ReturnsAsync(fullSize - 8);
            // The download returns no bytes, so the test checks only the range set on the request
            // and not any file content.
            transport.Setup(t => t.SendRequest(download.Object, It.IsAny<CancellationToken>(), It.IsAny<Action<long, long>>())).ReturnsAsync(new byte[0]);
            // the part downloaded before, as a sparse file
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".part");
            using (var partial = File.Create(path)) partial.SetLength(onDisk);
            try
            {
                var response = await new OidcThunderCloudWebClient(Mock.Of<IOAuthController>(), transport.Object, logger)
                    .ObbetixAnonymousDownloadFile("http://127.0.0.1/feed.zip", path, new NameValueCollection(), null, false, true, CancellationToken.None, null);

                Assert.Null(response.Exception);
                Assert.True(File.Exists(path));
                // The range has to start at the partial file's length, 2684354560, so only the
                // remaining 0.5 GiB of the 3 GiB file is asked for.
                download.Verify(r => r.AddRange(onDisk));
            }
            finally
            {
                // Runs in finally so that a failed assert does not leave a 2.5 GiB-long file in
                // the temp folder.
                File.Delete(path);
            }
        }
    }
}
