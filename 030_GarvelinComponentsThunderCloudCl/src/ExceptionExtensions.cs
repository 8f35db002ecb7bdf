/*
 * Exception helpers: one turns an exception into an error response, and the others search its
 * inner-exception chain.
 */
using System;

namespace Garvelin.Components.ThunderCloud.Client
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Copies only the message, with ErrorCode fixed at 1.
        /// </summary>
        public static ThunderCloudResponse ToThunderCloudResponse(this Exception exception)
        {
            return new ThunderCloudResponse() {Error = exception.Message, ErrorCode = 1};
        }

        public static TException FindInnerException<TException>(this Exception exception) where TException : Exception
        {
            var innerException = FindInnerException(exception, typeof(TException));
            return innerException != null ? (TException) innerException : null;
        }

        /// <summary>
        /// Recurses down InnerException matching the exact runtime type, so subclasses never match
        /// and the outer exception itself is never tested; null arguments or the end of the chain
        /// give null.
        /// </summary>
        public static Exception FindInnerException(this Exception exception, Type innerExceptionType)
        {
            if (exception == null || exception.InnerException == null || innerExceptionType == null)
                return null;
            if (exception.InnerException.GetType().Equals(innerExceptionType))
                return exception.InnerException;
            return FindInnerException(exception.InnerException, innerExceptionType);
        }
    }
}
