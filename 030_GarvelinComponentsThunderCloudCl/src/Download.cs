/*
 * Describes one download. The source URL and request parameters are fixed at construction, while
 * the target file and feed can be set later. An abort flag announces its changes, and a progress
 * event is forwarded from elsewhere in the assembly.
 */
using System;
using System.Collections.Specialized;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class Download
    {
        private readonly NameValueCollection _requestParams;
        private bool _abort;

        public Download(string url, NameValueCollection requestParams)
        {
            Url = url;
            _requestParams = requestParams;
        }

        public event EventHandler<DownloadProgressEventArgs> Progressed;
        public event EventHandler AbortChanged;

        public string Url { get; }
        public NameValueCollection RequestParams => _requestParams;
        public string FileName { get; set; }
        public string FilePath { get; set; }

        public SubscriptionInfo.Feed Feed { get; set; }

        public bool Abort
        {
            get => _abort;
            set
            {
                // AbortChanged is raised only on a real change, so setting true twice fires it
                // once.
                if (_abort == value)
                {
                    return;
                }

                _abort = value;

                AbortChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void OnDownloadProgressed(object sender, DownloadProgressEventArgs args)
        {
            // Re-raises the event with this Download as sender, so listeners see the download
            // rather than the original source.
            Progressed?.Invoke(this, args);
        }
    }
}
