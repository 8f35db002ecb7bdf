/*
 * Wraps a Document queued for upload with its outcome: a cancellation flag, any captured error,
 * whether to share it and a callback to run after upload.
 */
using System;
using System.Threading;

namespace Garvelin.Core
{
    public class DocumentUpload
    {
        public Document Document { get; private set; }
        public bool Cancelled { get; set; }
        public Exception Error { get; set; }
        public bool ShareOnUpload { get; set; }
        public Action UploadedAction { get; set; }

        /// <summary>
        /// Starts unsignalled, so Wait blocks until Set; it then stays signalled for every waiter
        /// until Reset re-arms it.
        /// </summary>
        private readonly ManualResetEvent _mre = new ManualResetEvent(false);

        public DocumentUpload(Document doc, bool shareOnUpload)
        {
            Document = doc;
            ShareOnUpload = shareOnUpload;
        }

        public override string ToString()
        {
            return Document?.FileName;
        }

        public bool Set()
        {
            return _mre.Set();
        }

        public bool Reset()
        {
            return _mre.Reset();
        }

        public bool Wait()
        {
            return _mre.WaitOne();
        }
    }
}
