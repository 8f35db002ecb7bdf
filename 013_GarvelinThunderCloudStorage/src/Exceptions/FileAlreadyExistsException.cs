using System;

namespace Garvelin.ThunderCloud.Storage.Exceptions
{
    /// <summary>
    /// Thrown when a move or rename would overwrite a file that already exists.
    /// </summary>
    public class FileAlreadyExistsException : Exception
    {
        public FileAlreadyExistsException(string message) : base(message)
        {
        }
    }
}
