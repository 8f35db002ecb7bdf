/*
 * Exception for a failed audit API call; it carries the HTTP status code the server returned next
 * to the message.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Garvelin.Audit.Client.NetStandard.Exceptions;

#pragma warning disable CA1032 // Implement standard exception constructors

public class AuditClientApiException : Exception
{
    public AuditClientApiException(string message, HttpStatusCode statusCode): base(message)
    {
        StatusCode = statusCode;
    }

    /// <summary>
    /// Serialization constructor; StatusCode is not restored from the serialized data here.
    /// </summary>
    protected AuditClientApiException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public HttpStatusCode StatusCode { get; }
}
