/*
 * Converts a user file's '/' separators to the platform separator; a null file or empty path
 * yields an empty string.
 */
using System.IO;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Core
{
    public static class UserFileExtensions
    {
        public static string NormalizedPath(this UserFile userFile)
        {
            if (string.IsNullOrEmpty(userFile?.Path))
            {
                return "";
            }

            return userFile.Path.Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
