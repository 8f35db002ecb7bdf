using System;

namespace Garvelin.Audit.Contracts.Models
{
    /// <summary>
    /// Request to record one event on a document (file); the move, rename and system requests add
    /// their own fields to it.
    /// </summary>
    public class CreateDocumentEventRequest
    {
        public string EventSource { get; set; }
        public Guid FileRefId { get; set; }
        public Guid FileId { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public DateTimeOffset EventSourceTimestamp { get; set; }
    }
}
