/*
 * Defines an exception that carries an AuthenticationError code with an optional message and inner
 * exception, plus static helpers that build one for each of four error kinds.
 */
using System;

namespace Garvelin.Components.Authentication
{
    public class AuthenticationException : Exception
    {
        /// <summary>
        /// The shorter constructors chain into the three-argument one, passing null for omitted
        /// parts, so Error is assigned in one place.
        /// </summary>
        public AuthenticationException(AuthenticationError error) : this(error, null)
        {
        }

        public AuthenticationException(AuthenticationError error, string details) : this(error, details, null)
        {
        }

        /// <summary>
        /// Details becomes the base Exception message, while the code is kept separately in Error.
        /// </summary>
        public AuthenticationException(AuthenticationError error, string details, Exception innerException)
            : base(details, innerException)
        {
            Error = error;
        }

        public AuthenticationError Error { get; }

        /// <summary>
        /// Both parameters default to null, so UnknownError() matches new
        /// AuthenticationException(AuthenticationError.Unknown).
        /// </summary>
        public static AuthenticationException UnknownError(string details = null, Exception innerException = null) =>
            new AuthenticationException(AuthenticationError.Unknown, details, innerException);

        public static AuthenticationException CancelledError(string details = null,
            Exception innerException = null) =>
            new AuthenticationException(AuthenticationError.Cancelled, details, innerException);

        public static AuthenticationException TimeoutError(string details = null, Exception innerException = null) =>
            new AuthenticationException(AuthenticationError.Timeout, details, innerException);

        public static AuthenticationException UnavailableError(string details = null,
            Exception innerException = null) =>
            new AuthenticationException(AuthenticationError.Unavailable, details, innerException);
    }
}
