using Garvelin.Components.Common;
using System;
using System.Collections.Generic;

namespace Garvelin.Components.Tasking
{
    public interface ITaskDefinition
    {
        /// <summary>
        /// Unique identificator of the task.
        /// </summary>
        string ExternalTaskId { get; }

        /// <summary>
        /// Timestamp helps create right sequence of tasks.
        /// </summary>
        DateTimeOffset? TaskTimestamp { get; }

        /// <summary>
        /// Ordered label/value pairs; labels may repeat.
        /// </summary>
        IEnumerable<Tuple<string, string>> AdditionalInfo { get; }
    }

    public class TaskDefinition : ITaskDefinition
    {
        public TaskDefinition()
        {
            // Starts empty, not null, so callers can enumerate without a null check.
            AdditionalInfo = new List<Tuple<string, string>>();
        }

        /// <inheritdoc />
        public string ExternalTaskId { get; set; }

        /// <inheritdoc />
        public DateTimeOffset? TaskTimestamp { get; set; }

        /// <inheritdoc />
        public IEnumerable<Tuple<string, string>> AdditionalInfo { get; set; }
    }
}
