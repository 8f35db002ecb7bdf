/*
 * Exception that carries a TaskingServiceError code together with the message and inner exception.
 * The shorter constructors chain to the three-argument one and pass null for any missing message
 * or inner exception.
 */
using System;

namespace Garvelin.Components.Tasking
{
    public class TaskingServiceException : Exception
    {
        public TaskingServiceException(TaskingServiceError error) : this(error, default)
        { }

        public TaskingServiceException(TaskingServiceError error, string message) : this(error, message, default)
        { }

        public TaskingServiceException(TaskingServiceError error, string message, Exception innerException) : base(message, innerException)
        {
            Error = error;
        }

        public TaskingServiceError Error { get; }
    }
}
