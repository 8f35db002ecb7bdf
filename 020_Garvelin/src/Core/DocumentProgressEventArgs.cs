/*
 * Carries progress of a document transfer as a current value against a total, with optional
 * display text; Document.Progress raises TransferProgressed with these args.
 */
using System;

namespace Garvelin.Core
{
    public class DocumentProgressEventArgs : EventArgs
    {
        /// <summary>
        /// The value to show in the Progress. Default is the 
        /// percentage.
        /// </summary>
        public string DisplayText { get; private set; }

        /// <summary>
        /// CurrentProgress is measured against Total; for example 50 of 200 is 25 percent.
        /// </summary>
        public int CurrentProgress { get; private set; }
        public int Total { get; private set; }

        public Document Document { get; private set; }

        public DocumentProgressEventArgs(int currentProgress, int total, string displayText)
        {
            CurrentProgress = currentProgress;
            Total = total;
            DisplayText = displayText;
        }


        /// <summary>
        /// Leaves DisplayText null, with no text to show in its place.
        /// </summary>
        public DocumentProgressEventArgs(int currentProgress, int total)
            : this(currentProgress, total, null)
        {
        }
    }
}
