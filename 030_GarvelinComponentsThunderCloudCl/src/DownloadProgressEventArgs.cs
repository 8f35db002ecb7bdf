/*
 * Progress event data: the current count, total and optional display text are fixed at
 * construction, while Path and Feed stay settable so the sender can attach them afterwards.
 */
using System;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public string DisplayText { get; private set; }
        public int CurrentProgress { get; private set; }
        public int Total { get; private set; }
        public string Path { get; set; }

        public SubscriptionInfo.Feed Feed { get; set; }

        public DownloadProgressEventArgs(int currentProgress, int total, string displayText)
        {
            CurrentProgress = currentProgress;
            Total = total;
            DisplayText = displayText;
        }

        public DownloadProgressEventArgs(int currentProgress, int total) : this(currentProgress, total, null)
        {
            
        }

        /// <summary>
        /// Long counts are narrowed with an explicit int cast before reaching the int overload,
        /// which leaves DisplayText null.
        /// </summary>
        public DownloadProgressEventArgs(long currentProgress, long total) : this((int) currentProgress, (int) total)
        {
            
        }
    }

}
