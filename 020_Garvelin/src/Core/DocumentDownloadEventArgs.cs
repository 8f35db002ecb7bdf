/*
 * Event arguments that hand one DocumentDownload to handlers; the download is fixed at
 * construction.
 */
using System;

namespace Garvelin.Core
{
    public sealed class DocumentDownloadEventArgs : EventArgs
    {
        public DocumentDownload Download { get; private set; }

        public DocumentDownloadEventArgs(DocumentDownload download)
        {
            Download = download;
        }
    }
}
