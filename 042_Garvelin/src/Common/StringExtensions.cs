using System.Globalization;
using System.Text;

namespace Garvelin.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// The first maxLength characters; a shorter (or null) string is returned as it is.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength);
        }

        /// <summary>
        /// The string with accents and other combining marks taken off its letters, e.g. "Zürich"
        /// gives "Zurich".
        /// </summary>
        public static string RemoveDiacritics(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder(value.Length);
            foreach (char c in value.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    builder.Append(c);
                }
            }

            return builder.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
