/*
 * Contract for deciding whether an extension, or a file's name, is accepted.
 */
using NLog;

namespace Garvelin.ThunderCloud.Storage.Utilities
{
    public interface IFileExtensionValidator
    {
        bool ValidateExtension(string ext);
        bool ValidateFile(string filename);
    }
}
