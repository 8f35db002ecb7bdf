using System;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Represents the data produced when a progress change occurs during a download operation
    /// </summary>
    public class DownloadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs
        /// </summary>
        /// <param name="currentProgress">The current progress value</param>
        /// <param name="total">The total value of progress</param>
        /// <param name="displayText">Some text representing the current progress state for display purposes</param>
        public DownloadProgressEventArgs(int currentProgress, int total, string displayText)
        {
            // There is no range check, so CurrentProgress may be larger than Total, and Total may
            // be zero; guard any percentage against dividing by zero.
            CurrentProgress = currentProgress;
            Total = total;
            DisplayText = displayText;
        }

        /// <summary>
        /// Constructs
        /// </summary>
        /// <param name="currentProgress">The current progress value</param>
        /// <param name="total">The total value of progress</param>
        public DownloadProgressEventArgs(int currentProgress, int total)
            : this(currentProgress, total, null)
        {
        }

        /// <summary>
        /// Gets some text representing the current progress state for display purposes
        /// </summary>
        public string DisplayText { get; private set; }

        /// <summary>
        /// Gets the current progress value
        /// </summary>
        public int CurrentProgress { get; private set; }

        /// <summary>
        /// Gets the total progress value
        /// </summary>
        public int Total { get; private set; }

        /// <summary>
        /// Gets / sets the path
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets / sets the feed
        /// </summary>
        public SubscriptionInfo.Feed Feed { get; set; }
    }
}
