/*
 * Tests the audit client's persisted queue against a local HTTP server whose status code each test
 * controls. The first test checks that an entry the server refuses stays in the queue file and is
 * sent by a new client once the server accepts. The other two check that a queue of 10001 entries,
 * loaded from the file or enqueued, stops within ten seconds and loses no entry while every send
 * gets 503. Each test uses a fresh temp folder and deletes it at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Audit.Client.NetStandard;
using Garvelin.Audit.Contracts.Models;
using Xunit;

namespace Garvelin.MissionControl.Tests.Audit
{
    /// <summary>
    /// The audit client's queue against an audit server on 127.0.0.1, with its queue file in a
    /// folder of the test's own.
    /// </summary>
    [Collection(BlockingCallsCollection.Name)]
    public class AuditClientTests
    {
        /// <summary>
        /// Points the client at the test server's api/audit and at the test's folder; both log
        /// delegates do nothing, so the tests print nothing.
        /// </summary>
        private static AuditClientOptions Options(string serverUrl, string dir)
        {
            return new AuditClientOptions
            {
                AuditServerBaseAddress = serverUrl + "api/audit",
                BaseAuditDirectory = dir,
                LogInformation = message => { },
                LogError = (ex, message) => { }
            };
        }

        [Fact]
        public void EntryRefusedByTheServerIsPersistedAndSentAfterARestart()
        {
            // The server callback reads this on every request, so setting it to 200 later switches
            // the server from refusing to accepting without restarting it.
            var status = 503;
            string received = null, auth = null;
            var dir = Path.Combine(Path.GetTempPath(), "audit-" + Guid.NewGuid().ToString("N"));
            using (var server = new LocalHttpServer(context =>
            {
                // Only accepted requests are recorded, so received stays null until the restarted
                // client gets through.
                if (status == 200)
                {
                    auth = context.Request.Headers["Authorization"];
                    received = LocalHttpServer.ReadBody(context.Request);
                }
                LocalHttpServer.Reply(context.Response, status, "");
            }))
            {
                var options = Options(server.Url, dir);
                var fileId = Guid.NewGuid();
                var queueFile = Path.Combine(dir, "audit", "audit_queue.json");

                var client = AuditClientFactory.CreateAuditClient(options);
                client.EnqueueAuditEntryRequest(new CreateAuditEntryRequest
                {
                    EventSource = EventSource.MissionControl, ActionType = ActionType.ViewFileViaDocumentManager,
                    SubjectType = SubjectType.File, SubjectId = fileId, Value = "plans/route.pdf"
                });
                client.StartQueueProcessing();
                // Gives the first client a second of refused sends; after stopping, the entry must
                // still be in the queue file.
                Thread.Sleep(1000);
                client.StopQueueProcessing();
                Assert.Contains(fileId.ToString(), File.ReadAllText(queueFile));

                status = 200;
                // A new client with the same options reads the same queue file, standing in for an
                // application restart.
                var restarted = AuditClientFactory.CreateAuditClient(options);
                restarted.UpdateAccessToken("a1");
                restarted.StartQueueProcessing();
                // Polls up to 50 × 100 ms, which is five seconds, for the send to arrive.
                for (var i = 0; i < 50 && received == null; i++) Thread.Sleep(100);
                restarted.StopQueueProcessing();

                Assert.Contains(fileId.ToString(), received);
                Assert.Equal("Bearer a1", auth);
                Assert.DoesNotContain(fileId.ToString(), File.ReadAllText(queueFile));
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void QueueSavedOverTheLimitLoadsAndStopsWhileTheServerRefusesIt()
        {
            var dir = Path.Combine(Path.GetTempPath(), "audit-" + Guid.NewGuid().ToString("N"));
            using (var server = new LocalHttpServer(context => LocalHttpServer.Reply(context.Response, 503, "")))
            {
                var options = Options(server.Url, dir);
                Directory.CreateDirectory(Path.Combine(dir, "audit"));
                // Writes 10001 entries straight into the file, bypassing enqueueing, so the loaded
                // queue holds more than the test name's limit.
                File.WriteAllText(Path.Combine(dir, "audit", "audit_queue.json"),
                    "{\"Entries\":[" + string.Join(",", Enumerable.Repeat("{\"Value\":\"plans/route.pdf\"}", 10001)) + "],\"Events\":[]}");

                var client = AuditClientFactory.CreateAuditClient(options);
                client.StartQueueProcessing();
                Thread.Sleep(1000);
                // Stopping runs on its own task, so a hang fails the ten-second Wait instead of
                // blocking the test run.
                var stop = Task.Run(() => client.StopQueueProcessing());

                Assert.True(stop.Wait(TimeSpan.FromSeconds(10)));
                // Neither loading nor stopping may drop an entry: all 10001 come back.
                Assert.Equal(10001, stop.Result.Entries.Count);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FullQueueWithAWaitingProducerKeepsEveryEntryAndStopsWhileTheServerRefusesIt()
        {
            var dir = Path.Combine(Path.GetTempPath(), "audit-" + Guid.NewGuid().ToString("N"));
            using (var server = new LocalHttpServer(context => LocalHttpServer.Reply(context.Response, 503, "")))
            {
                var options = Options(server.Url, dir);

                var client = AuditClientFactory.CreateAuditClient(options);
                for (var i = 0; i < 10000; i++)
                    client.EnqueueAuditEntryRequest(new CreateAuditEntryRequest { Value = "plans/route.pdf" });
                // The 10001st enqueue runs on its own task because it may wait for room; the 200
                // ms sleep lets it start waiting before processing starts.
                var producer = Task.Run(() => client.EnqueueAuditEntryRequest(new CreateAuditEntryRequest { Value = "plans/route.pdf" }));
                Thread.Sleep(200);
                client.StartQueueProcessing();
                // Expects the producer to finish within ten seconds once processing starts, even
                // though the server refuses every send.
                Assert.True(producer.Wait(TimeSpan.FromSeconds(10)));
                Thread.Sleep(1000);
                var stop = Task.Run(() => client.StopQueueProcessing());

                Assert.True(stop.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(10001, stop.Result.Entries.Count);
                Directory.Delete(dir, true);
            }
        }
    }
}
