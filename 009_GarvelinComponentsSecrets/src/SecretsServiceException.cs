/*
 * Raised for expected loading failures; LoadCache logs only its message, without stack trace.
 */
using System;

namespace Garvelin.Components.Secrets
{
    public class SecretsServiceException : Exception
    {
        public SecretsServiceException(string message) : base(message) {}
    }
}
