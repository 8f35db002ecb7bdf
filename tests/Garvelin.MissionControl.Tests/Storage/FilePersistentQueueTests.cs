/*
 * Checks that FilePersistentQueue keeps its items in a file in its folder. A new queue over the
 * same folder and name sees them in the order they were enqueued, and a dequeue is written back to
 * the file.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Components.Storage.Queues;
using Xunit;

namespace Garvelin.MissionControl.Tests.Storage
{
    public class FilePersistentQueueTests
    {
        public class QueuedDocument
        {
            public string FullPath { get; set; }
        }

        [Fact]
        public void QueuedItemsSurviveReopeningTheQueueInTheirOrder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "queue-" + Guid.NewGuid().ToString("N"));
            var json = new TalnotixJsonNewton(new TalnotixCoreContext());
            try
            {
                var queue = new FilePersistentQueue<QueuedDocument>(folder, "documents", json, new FileSystem());
                queue.Enqueue(new QueuedDocument { FullPath = "a.pdf" });
                queue.Enqueue(new QueuedDocument { FullPath = "b.pdf" });

                // A second queue is opened over the same folder and name while the first is still
                // open, reading what the first wrote.
                var reopened = new FilePersistentQueue<QueuedDocument>(folder, "documents", json, new FileSystem());

                Assert.True(File.Exists(Path.Combine(folder, "documents.queue")));
                Assert.Equal(2, reopened.Count);
                Assert.Equal("a.pdf", reopened.Dequeue().FullPath);
                // A third queue sees only b.pdf, so the dequeue from the second was saved to the
                // file.
                Assert.Equal(new[] { "b.pdf" },
                    new FilePersistentQueue<QueuedDocument>(folder, "documents", json, new FileSystem()).Select(d => d.FullPath));
            }
            finally
            {
                // The folder is removed whether or not the assertions pass.
                Directory.Delete(folder, true);
            }
        }
    }
}
