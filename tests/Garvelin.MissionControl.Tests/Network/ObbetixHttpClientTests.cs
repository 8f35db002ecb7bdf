/*
 * Tests the HTTP web client against a local HTTP server that records what arrives and sends a
 * canned reply. Every test builds the client the same way through Client, then checks two things:
 * what the server saw on the wire, and what the client returned or wrote to disk. The upload test
 * compares the exact multipart body. The download test runs twice: once against a server that
 * answers 206 with a Content-Range, and once against one that ignores the range and answers 200.
 * Both runs must end with the same complete file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Network;
using Garvelin.Components.Network.Factories;
using Moq;
using Xunit;

namespace Garvelin.MissionControl.Tests.Network
{
    public class ObbetixHttpClientTests
    {
        // As the program builds it: POST always.
        private static IObbetixWebClient Client()
        {
            var logger = Mock.Of<ITalnotixLogManager>();
            return new ObbetixHttpClient(new HttpClientFactory(logger), logger, true);
        }

        [Fact]
        public async Task UploadSendsParametersAndDataAsMultipartForm()
        {
            // Set inside the server's handler before it writes its reply, so both values are
            // filled in by the time the awaited Send returns.
            string contentType = null, body = null;
            using (var server = new LocalHttpServer(context =>
            {
                contentType = context.Request.ContentType;
                body = LocalHttpServer.ReadBody(context.Request);
                LocalHttpServer.Reply(context.Response, 200, "stored", "text/plain");
            }))
            {
                var client = Client();
                var request = client.CreateRequest(server.Url + "upload", Encoding.UTF8.GetBytes("route data"),
                    new Dictionary<string, string> { ["name"] = "Route 1" });

                var response = await client.Send(request);

                Assert.Equal("stored", Encoding.UTF8.GetString(response.Content));
                // The boundary changes with each request, so it is read back from the Content-Type
                // header and the expected body is built around it. The text parameter comes first,
                // then the data under field name dat with filename data.
                var boundary = contentType.Substring("multipart/form-data; boundary=".Length);
                Assert.Equal(
                    $"--{boundary}\r\nContent-Disposition: form-data; name=\"name\"\r\n\r\nRoute 1\r\n" +
                    $"--{boundary}\r\nContent-Disposition: form-data; name=\"dat\"; filename=\"data\"\r\nContent-Type: application/octet-stream\r\n\r\nroute data\r\n" +
                    $"--{boundary}--\r\n", body);
            }
        }

        /// <summary>
        /// The request asks for the rest of a partly downloaded file. A server that honours the
        /// range (206) gets its bytes appended; one that ignores it (200) rewrites the file.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task DownloadResumesFromThePartAlreadyOnDisk(bool serverHonoursRange)
        {
            // 20000 bytes of the pattern i*7 cut to a byte, so a chunk appended at the wrong
            // offset or written twice changes the content.
            var file = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray();
            string range = null;
            using (var server = new LocalHttpServer(context =>
            {
                range = context.Request.Headers["Range"];
                // With the range honoured, "bytes=12000-" gives from = 12000 and only the last
                // 8000 bytes are sent. Otherwise from is 0 and all 20000 bytes go out with the
                // default status 200.
                var from = serverHonoursRange ? int.Parse(range.Substring("bytes=".Length).TrimEnd('-')) : 0;
                if (serverHonoursRange)
                {
                    context.Response.StatusCode = 206;
                    context.Response.AddHeader("Content-Range", $"bytes {from}-{file.Length - 1}/{file.Length}");
                }
                context.Response.ContentLength64 = file.Length - from;
                context.Response.OutputStream.Write(file, from, file.Length - from);
            }))
            {
                var path = Path.GetTempFileName();
                // 12000 bytes are already on disk, so the range requested below starts at the
                // file's length.
                File.WriteAllBytes(path, file.Take(12000).ToArray());
                var progress = new List<Tuple<long, long>>();
                var client = Client();
                var request = client.CreateRequest(server.Url + "tiles.zip");
                request.FilePath = path;
                request.AddRange(new FileInfo(path).Length);

                // Progress arrives as (total, done) pairs. The last pair must be 20000 of 20000 in
                // both runs, so when resuming, the total also counts the part already on disk.
                await client.Send(request, CancellationToken.None, (total, done) => progress.Add(Tuple.Create(total, done)));

                Assert.Equal("bytes=12000-", range);
                Assert.Equal(file, File.ReadAllBytes(path));
                Assert.Equal(Tuple.Create(20000L, 20000L), progress.Last());
                File.Delete(path);
            }
        }
    }
}
