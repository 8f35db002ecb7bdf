/*
 * Holds a task as parsed from JSON; ToTaskDefinition folds Summary, Description and the serialized
 * AdditionalInfo text into key-value pairs.
 */
using System;

namespace Garvelin.Components.Tasking
{
    public class TaskDefinitionDTO
    {
        public string ExternalTaskId { get; set; }

        public DateTimeOffset? TaskTimestamp { get; set; }

        public string Summary { get; set; }

        public string Description { get; set; }

        public string AdditionalInfo { get; set; }
    }
}
