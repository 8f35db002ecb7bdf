using System;

namespace Garvelin.Components.ThunderCloud.Client
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// ErrorCode is always set to 1, so callers can treat any non-zero code as a failure
        /// whatever the exception.
        /// </summary>
        public static ThunderCloudResponse ToThunderCloudResponse(this Exception exception)
        {
            return new ThunderCloudResponse
            {
                Error = exception.Message,
                ErrorCode = 1
            };
        }

        /// <summary>
        /// Finds an exception within the exceptions inner exceptions which is of the exception type specified
        /// </summary>
        /// <typeparam name="TException">The type of inner exception to find</typeparam>
        /// <param name="exception">The exception to locate in</param>
        /// <returns>The exception if found, or null</returns>
        public static TException FindInnerException<TException>(this Exception exception) where TException : Exception
        {
            // Returns null when nothing matches; the cast only runs on a result whose runtime type
            // equals TException exactly.
            var result = exception.FindInnerException(typeof (TException));
            return result != null
                ? (TException) result
                : default(TException);
        }

        /// <summary>
        /// Finds an exception within the exceptions inner exceptions which is of the exception type specified
        /// </summary>
        /// <param name="exception">The exception to locate in</param>
        /// <param name="innerExceptionType">The type of inner exception to find</param>
        /// <returns>The exception if found, or null</returns>
        public static Exception FindInnerException(this Exception exception, Type innerExceptionType)
        {
            // Returns null for a null exception, a null type or the end of the chain. The
            // exception passed in is never tested itself, only its inner exceptions.
            if (exception == null || exception.InnerException == null || innerExceptionType == null)
            {
                return null;
            }

            // Only an exact type match counts; a subclass of the requested type is not matched.
            if (exception.InnerException.GetType().Equals(innerExceptionType))
            {
                return exception.InnerException;
            }
            // Follows only InnerException, so exceptions inside an AggregateException's other
            // InnerExceptions are not searched.
            return FindInnerException(exception.InnerException, innerExceptionType);
        }
    }
}
