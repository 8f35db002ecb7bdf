using System.Collections.Generic;
using System.Text;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Spells text in International Morse code, as navaid idents are keyed.
    /// </summary>
    public class MorseCodeGenerator
    {
        private static readonly Dictionary<char, string> s_codes = new Dictionary<char, string>
        {
            {'A', ".-"}, {'B', "-..."}, {'C', "-.-."}, {'D', "-.."}, {'E', "."}, {'F', "..-."},
            {'G', "--."}, {'H', "...."}, {'I', ".."}, {'J', ".---"}, {'K', "-.-"}, {'L', ".-.."},
            {'M', "--"}, {'N', "-."}, {'O', "---"}, {'P', ".--."}, {'Q', "--.-"}, {'R', ".-."},
            {'S', "..."}, {'T', "-"}, {'U', "..-"}, {'V', "...-"}, {'W', ".--"}, {'X', "-..-"},
            {'Y', "-.--"}, {'Z', "--.."},
            {'0', "-----"}, {'1', ".----"}, {'2', "..---"}, {'3', "...--"}, {'4', "....-"},
            {'5', "....."}, {'6', "-...."}, {'7', "--..."}, {'8', "---.."}, {'9', "----."}
        };

        /// <summary>
        /// Letters and figures as dots and dashes, one space between letters; other characters are
        /// left out. For example "PTH" gives ".--. - ....".
        /// </summary>
        public string StringToMorseCode(string text)
        {
            var morse = new StringBuilder();
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            foreach (char c in text.ToUpperInvariant())
            {
                string code;
                if (s_codes.TryGetValue(c, out code))
                {
                    if (morse.Length > 0)
                        morse.Append(' ');
                    morse.Append(code);
                }
            }
            return morse.ToString();
        }
    }
}
