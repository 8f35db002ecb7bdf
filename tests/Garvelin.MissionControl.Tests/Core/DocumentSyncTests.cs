/*
 * Runs DocumentManager's sync against a local HTTP server and checks three cases. A full sync
 * downloads a file only the server lists, uploads a file only the disk holds, and sends a queued
 * delete; the test waits on the manager's completion events. A delete queued while network traffic
 * is disabled is still listed afterwards. Downloads and uploads started while logged out leave the
 * active lists. Every test works on the shared DocumentManager.Instance, so each restores flags,
 * unsubscribes its handlers or removes what it queued before it ends.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Storage.Queues;
using Garvelin.Core;
using Garvelin.MissionControl.Tests.Settings;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.Core
{
    /// <summary>
    /// The document library's sync with ThunderCloud, against a web API on 127.0.0.1.
    /// </summary>
    [Collection("Settings store")]
    public class DocumentSyncTests
    {
        /// <summary>
        /// The context is set here: Mono initialises DocumentManager when it compiles the test
        /// method, before the method's first line runs.
        /// </summary>
        public DocumentSyncTests(SettingsStoreFixture store)
        {
            // Set before ClientContext.Ensure is called, so the data folder is already in the
            // fixture's folder when the context is ensured.
            SystemSettings.Current.LocalUserDataDirectory = Path.Combine(store.Folder, "Data");
            ClientContext.Ensure();
        }

        [Fact]
        public void SyncDownloadsAServerFileUploadsALocalOneAndDeletesAQueuedOne()
        {
            // Holds the body of the latest request to each URL path; a second request to the same
            // path overwrites the first. The assertions search these bodies for file names.
            var requests = new ConcurrentDictionary<string, string>();
            // The file list the server returns. Its groupid and groupname equal the settings set
            // below. brief.txt exists only here, so the sync downloads it. old.txt also exists on
            // disk and is queued for deletion. notes.txt is absent, which makes it the file to
            // upload.
            var filesets = "<root groupid=\"3\" groupname=\"Crew\"><filesets><userfileset category=\"Documents\" destination=\"UserDocuments\"><files>" +
                           "<userfile name=\"brief.txt\" path=\"\" size=\"9\" md5=\"a\" updated=\"2026-05-01T10:00:00Z\" />" +
                           "<userfile name=\"old.txt\" path=\"\" size=\"3\" md5=\"b\" updated=\"2026-05-01T10:00:00Z\" />" +
                           "</files></userfileset></filesets></root>";
            using (var server = new LocalHttpServer(context =>
            {
                string body;
                // ISO-8859-1 maps each byte to one char, so any body, text or binary, becomes a
                // string that Contains can search.
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.GetEncoding("ISO-8859-1"))) body = reader.ReadToEnd();
                var path = context.Request.Url.AbsolutePath;
                requests[path] = body;
                // Reply by path: the file list as UTF-8, brief.txt zipped with the text "the
                // brief", a zipped empty XML root for the delete, and an empty body for any other
                // path, including the upload.
                byte[] reply = path == "/UserFilesHandler.ashx" ? Encoding.UTF8.GetBytes(filesets)
                    : path == "/GetUserFile.ashx" ? ZipUtility.ZipContent("the brief", "brief.txt")
                    : path == "/DeleteFile2.ashx" ? ZipUtility.ZipContent("<root />", "reply.xml")
                    : new byte[0];
                // The length is set before any bytes are written, so the response goes out with a
                // known length, even a zero one.
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
            }))
            {
                SettingsManager.ThunderCloudUserId = 15;
                SettingsManager.ThunderCloudGroupId = 3;
                SettingsManager.ThunderCloudGroupName = "Crew";
                SettingsManager.SyncDocuments = true;
                SettingsManager.SyncOn3g = true;
                ClientContext.ServerUrl = server.Url;
                var manager = DocumentManager.Instance;
                // CreateDirectory returns the existing folder if there is one; its name matches
                // the fileset's destination attribute.
                var documents = Directory.CreateDirectory(Path.Combine(manager.DataDirectory, "UserDocuments")).FullName;
                // notes.txt exists only on disk (the upload); old.txt exists on both sides (the
                // delete target).
                File.WriteAllText(Path.Combine(documents, "notes.txt"), "local notes");
                File.WriteAllText(Path.Combine(documents, "old.txt"), "old");

                // Each event completes one of these, turning the three events into tasks to wait
                // on; TrySetResult ignores a second event of the same kind instead of throwing.
                var downloaded = new TaskCompletionSource<Document>();
                var uploaded = new TaskCompletionSource<DocumentUpload>();
                var deleted = new TaskCompletionSource<Document>();
                EventHandler<DocumentDownloadEventArgs> onDownload = (s, e) => downloaded.TrySetResult(e.Download.Document);
                // The casts rely on the upload event's sender being the DocumentUpload and the
                // delete event's sender being the Document.
                EventHandler onUpload = (s, e) => uploaded.TrySetResult((DocumentUpload)s);
                EventHandler onDelete = (s, e) => deleted.TrySetResult((Document)s);
                // Subscribed before logging in and syncing, so an event raised early is not
                // missed.
                manager.DownloadCompleted += onDownload;
                manager.UploadCompleted += onUpload;
                manager.DocumentDeleted += onDelete;
                try
                {
                    manager.UserLoggedIn = true;
                    // The delete is queued before the sync starts, so the same sync sends it along
                    // with the download and the upload.
                    manager.EnqueueForDeletion(new Document("Documents", manager.DataDirectory, "UserDocuments", "", "old.txt", DocumentStatus.Available));

                    manager.SynchroniseDocuments();

                    // WaitAll returns false if any of the three tasks is still pending after 30
                    // seconds, which fails the test instead of letting it hang.
                    Assert.True(Task.WaitAll(new Task[] { downloaded.Task, uploaded.Task, deleted.Task }, 30000));
                    Assert.Equal("the brief", File.ReadAllText(Path.Combine(documents, "brief.txt")));
                    Assert.Equal(DocumentStatus.Available, downloaded.Task.Result.Status);
                    // The download request named brief.txt, the file the reply above zipped.
                    Assert.Contains("brief.txt", requests["/GetUserFile.ashx"]);

                    Assert.Equal("notes.txt", uploaded.Task.Result.Document.FileName);
                    Assert.Null(uploaded.Task.Result.Error);
                    Assert.Contains("notes.txt", requests["/Upload.ashx"]);

                    Assert.Equal("old.txt", deleted.Task.Result.FileName);
                    // The local copy is gone as well as the server's.
                    Assert.False(File.Exists(Path.Combine(documents, "old.txt")));
                    Assert.Contains("old.txt", requests["/DeleteFile2.ashx"]);
                }
                finally
                {
                    // The manager is a singleton shared with the other tests, so logging out and
                    // unsubscribing here keeps this test's handlers and state out of them.
                    manager.UserLoggedIn = false;
                    manager.DownloadCompleted -= onDownload;
                    manager.UploadCompleted -= onUpload;
                    manager.DocumentDeleted -= onDelete;
                }
            }
        }

        [Fact]
        public void ADeleteQueuedWhileNetworkTrafficIsDisabledStaysQueuedForLater()
        {
            var manager = DocumentManager.Instance;
            // Set by OnDeleteAllCompleted once DeleteAll has finished, whether or not the delete
            // was sent.
            var completed = new ManualResetEventSlim();
            EventHandler onCompleted = (s, e) => completed.Set();
            manager.OnDeleteAllCompleted += onCompleted;
            // Disabled before the delete is queued and DeleteAll runs.
            SettingsManager.DisableNetworkTraffic = true;
            try
            {
                manager.EnqueueForDeletion(new Document("Documents", manager.DataDirectory, "UserDocuments", "", "held.txt", DocumentStatus.Available));

                manager.DeleteAll();

                Assert.True(completed.Wait(10000));
                // With traffic disabled, held.txt is still listed in DeletedShares after DeleteAll
                // completes.
                Assert.Contains(manager.DeletedShares, d => d.FileName == "held.txt");
            }
            finally
            {
                SettingsManager.DisableNetworkTraffic = false;
                manager.OnDeleteAllCompleted -= onCompleted;
                // the delete is not sent by the other tests' syncs
                var queue = (IPersistentQueue<Document>)typeof(DocumentManager).GetField("_queuedDeletes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
                // Rotates the queue once under its SyncRoot. Count items are dequeued and every
                // one except held.txt is enqueued again, so the others keep their order. For
                // example, a, held.txt, b becomes a, b after three rounds.
                lock (queue.SyncRoot)
                    for (int i = queue.Count; i > 0; i--)
                    {
                        var doc = queue.Dequeue();
                        if (doc.FileName != "held.txt")
                            queue.Enqueue(doc);
                    }
            }
        }

        [Fact]
        public void ADownloadAndAnUploadStartedWhileLoggedOutGiveUpTheirSlots()
        {
            var manager = DocumentManager.Instance;
            // Logged out before either transfer is added.
            manager.UserLoggedIn = false;
            var documents = Directory.CreateDirectory(Path.Combine(manager.DataDirectory, "UserDocuments")).FullName;
            // The upload needs a real file on disk; plan.txt is never created, as it stands for a
            // server file not yet downloaded.
            File.WriteAllText(Path.Combine(documents, "draft.txt"), "draft");

            // started off the test thread, as a sync starts them, so their tasks resume on the pool
            var added = new ManualResetEventSlim();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                manager.AddDownload(new Document("Documents", manager.DataDirectory, "UserDocuments", "", "plan.txt", DocumentStatus.Unavailable));
                manager.AddUpload(new Document("Documents", manager.DataDirectory, "UserDocuments", "", "draft.txt", DocumentStatus.NotUploaded));
                added.Set();
            });
            // Both transfers have been added once this returns true; after 10 seconds it returns
            // false and the test fails.
            Assert.True(added.Wait(10000));

            // SpinUntil polls until both lists are empty, returning false after 10 seconds.
            Assert.True(SpinWait.SpinUntil(() => manager.ActiveDownloads.Count == 0 && manager.ActiveUploads.Count == 0, 10000));
            // Removes draft.txt from the shared documents folder, so no later sync finds it as a
            // local file to upload.
            File.Delete(Path.Combine(documents, "draft.txt"));
        }
    }
}
