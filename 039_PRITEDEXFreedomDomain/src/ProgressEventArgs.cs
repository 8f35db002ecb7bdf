using System;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// Args for either completed or update progress event
    /// </summary>
    public class ProgressEventArgs
    {
        /// <summary>
        /// Progress is stored as double even when built from ints, so the percentage and the raw
        /// values always share one precision.
        /// </summary>
        private readonly double _currentProgress;
        private readonly string _currentWorkItem;
        private readonly double _maxProgress;
        private readonly int _progressPercentage;
        private readonly ProgressType _status;
        private readonly ProgressUnits _units;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="percentComplete">Percentage complete</param>
        /// <param name="status">Current progress status</param>
        public ProgressEventArgs(int percentComplete, ProgressType status)
            : this(percentComplete, status, String.Empty)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="percentComplete">Percentage complete</param>
        /// <param name="status">Current progress status</param>
        /// <param name="currentWorkItem">Name of the current work items being processed</param>
        public ProgressEventArgs(int percentComplete, ProgressType status, string currentWorkItem)
            : this(percentComplete, 100, status, ProgressUnits.Percentage, currentWorkItem)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentProgress">Current progress of the operation</param>
        /// <param name="maxProgress">The overall progress of the operation</param>
        /// <param name="status">Current progress status</param>
        /// <param name="units">The units the progress is expressed in</param>
        /// <remarks>Assumes no current work item</remarks>
        public ProgressEventArgs(double currentProgress, double maxProgress, ProgressType status, ProgressUnits units)
            : this(currentProgress, maxProgress, status, units, String.Empty)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentProgress">Current progress of the operation</param>
        /// <param name="maxProgress">The overall progress of the operation</param>
        /// <param name="status">Current progress status</param>
        /// <param name="units">The units the progress is expressed in</param>
        /// <param name="currentWorkItem">Name of the current work items being processed</param>
        public ProgressEventArgs(int currentProgress, int maxProgress, ProgressType status, ProgressUnits units, string currentWorkItem)
            : this((double)currentProgress, (double)maxProgress, status, units, currentWorkItem)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="currentProgress">Current progress of the operation</param>
        /// <param name="maxProgress">The overall progress of the operation</param>
        /// <param name="status">Current progress status</param>
        /// <param name="units">The units the progress is expressed in</param>
        /// <param name="currentWorkItem">Name of the current work items being processed</param>
        public ProgressEventArgs(double currentProgress, double maxProgress, ProgressType status, ProgressUnits units, string currentWorkItem)
        {
            // All values are fixed at construction; these args are immutable, so a handler cannot
            // change what later handlers of the same event see.
            _currentProgress = currentProgress;
            _maxProgress = maxProgress;
            _status = status;
            _units = units;
            // Null and empty work item names both become "..." so CurrentWorkItem never returns
            // null or an empty string, and display code can show it without a check.
            if (string.IsNullOrEmpty(currentWorkItem))
            {
                _currentWorkItem = "...";
            }
            else
            {
                _currentWorkItem = currentWorkItem;
            }
            // Integer division is avoided by multiplying the double progress first, then
            // truncating toward zero: 37 of 150 gives 3700 / 150 = 24.67, stored as 24. A
            // maxProgress of zero yields infinity or NaN, and casting that to int gives an
            // unspecified value in unchecked code, so callers must pass a positive maximum.
            _progressPercentage = (int)((currentProgress * 100) / maxProgress);
        }

        /// <summary>
        /// Current progress
        /// </summary>
        public double CurrentProgress
        {
            get { return _currentProgress; }
        }

        /// <summary>
        /// Maximum progress
        /// </summary>
        public double MaxProgress
        {
            get { return _maxProgress; }
        }

        /// <summary>
        /// Progress status
        /// </summary>
        public ProgressType ProgressStatus
        {
            get { return _status; }
        }

        /// <summary>
        /// Units of progress
        /// </summary>
        public ProgressUnits Units
        {
            get { return _units; }
        }

        /// <summary>
        /// Current work item
        /// </summary>
        public string CurrentWorkItem
        {
            get { return _currentWorkItem; }
        }

        /// <summary>
        /// Percent progress
        /// </summary>
        public int ProgressPercentage
        {
            get { return _progressPercentage; }
        }
    }
}
