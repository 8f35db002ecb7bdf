/*
 * Shared regexes, each matching any one character from its bracketed set; they are unanchored, so
 * IsMatch finds such a character anywhere.
 */
using System.Text.RegularExpressions;

namespace Garvelin.IO 
{
    public static class RegexHelper
    {
        public static readonly Regex IllegalCharsWindows = new Regex(@"[\\/:*?""<>|]");
        public static readonly Regex IllegalCharsS3 = new Regex("[\\\\{}^%`\\[\\]\"<>~#\\|\\r\\n]");
    }
}
