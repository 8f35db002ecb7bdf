/*
 * Shared regex that S3 key building uses to reject keys with characters like braces or line
 * breaks.
 */
using System.Text.RegularExpressions;
namespace Garvelin.ThunderCloud.Storage.Historical
{
    public static class RegexHelper
    {
        public static readonly Regex S3KeyValidatorRegex = new Regex(@"^(?!\.+\/)[^\\{}^%`\[\]""<>~#\|\r\n]+$", RegexOptions.IgnoreCase);
    }
}
