using System;

namespace Garvelin.ThunderCloud.Storage.Exceptions
{
    /// <summary>
    /// Thrown when a file's extension is not one the storage accepts.
    /// </summary>
    public class InvalidFileExtensionException : Exception
    {
        public InvalidFileExtensionException(string message) : base(message)
        {
        }
    }
}
