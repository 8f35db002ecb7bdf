using System;

namespace Garvelin.ThunderCloud.Storage.Exceptions
{
    /// <summary>
    /// Thrown when a file name, key or content fails the storage checks, or a file is not where it should be.
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {
        }

        public ValidationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
