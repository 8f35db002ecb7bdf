/*
 * Exception carrying a TokenExchangeServiceError code, exposed through the read-only Error
 * property, alongside the usual message and inner exception.
 */
using System;

namespace Garvelin.Components.Microservice.TokenExchange.Exceptions {
    public class TokenExchangeServiceException : Exception {
        /// <summary>
        /// Both shorter constructors chain to the three-argument one and pass null for whatever
        /// they omit.
        /// </summary>
        public TokenExchangeServiceException(TokenExchangeServiceError error) : this(error, null) { }
        public TokenExchangeServiceException(TokenExchangeServiceError error, string message) : this(error, message, null) { }
        public TokenExchangeServiceException(TokenExchangeServiceError error, string message, Exception innerException) : base(message, innerException) {
            this.Error = error;
        }

        public TokenExchangeServiceError Error { get; }
    }
}
