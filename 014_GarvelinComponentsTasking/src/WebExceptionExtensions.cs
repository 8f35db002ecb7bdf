/*
 * Turns a WebException into an IObbetixHttpWebResponse, so callers can handle network failures
 * like HTTP error responses. ToErrorHttpWebResponse copies the status code and body of the
 * exception's HttpWebResponse into an ErrorHttpWebResponse, whose IsSuccessStatusCode is always
 * false. Even a failure during that conversion yields a response instead of an exception.
 */
using Garvelin.Components.Network;
using System;
using System.Net;
using System.Text;

namespace Garvelin.Components.Tasking
{
    public static class WebExceptionExtensions
    {
        public static ErrorHttpWebResponse ToErrorHttpWebResponse(this WebException exception)
        {
            try
            {
                // If the exception carries no HTTP response, as with a connection failure, the
                // exception thrown here is caught below and still becomes a response.
                var response = exception.Response as HttpWebResponse;
                if( response == null )
                {
                    throw new Exception("Unknown web exception. Error message: " + exception.Message);
                }

                var responseStream = response.GetResponseStream();
                var statusCode = (int)response.StatusCode;
                if (responseStream == null)
                {
                    return new ErrorHttpWebResponse(statusCode, default);
                }

                byte[] buffer;
                using (responseStream)
                {
                    // The buffer is sized from ContentLength and filled in a loop, because
                    // Stream.Read may return fewer bytes than requested. A read of zero ends the
                    // loop early and leaves the remaining bytes zeroed.
                    buffer = new byte[response.ContentLength];
                    int offset = 0;
                    while (offset < response.ContentLength)
                    {
                        var read = responseStream.Read(buffer, offset, buffer.Length - offset);
                        if (read == 0)
                        {
                            break;
                        }
                        offset += read;
                    }
                }

                return new ErrorHttpWebResponse(statusCode, buffer);
            }
            catch (Exception rex)
            {
                // Any failure while reading gives status int.MaxValue with the exception message
                // as a UTF-8 body, which GetTask maps to Unknown.
                return new ErrorHttpWebResponse(int.MaxValue, Encoding.UTF8.GetBytes(rex.Message));
            }
        }
    }

    public class ErrorHttpWebResponse : IObbetixHttpWebResponse
    {
        public ErrorHttpWebResponse(int statusCode, byte[] content)
        {
            StatusCode = statusCode;
            Content = content;
        }

        public int StatusCode { get; }

        /// <summary>
        /// Instances stand only for failures, so success is fixed at false; ContentLength is 0 when
        /// Content is null.
        /// </summary>
        public bool IsSuccessStatusCode => false;

        public long ContentLength => Content?.Length ?? 0;

        public byte[] Content { get; }
    }
}
