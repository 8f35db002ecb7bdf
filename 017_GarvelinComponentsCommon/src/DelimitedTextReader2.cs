/*
 * Splits delimited text into rows of fields, either from a string or from the whole contents of a
 * file. Parse scans the text one character at a time, tracking whether it is inside double quotes,
 * so delimiters and line breaks inside quotes stay part of the field. The obsolete DataFromString
 * and DataFromFile path builds a private instance whose Read method repeats the same scan and then
 * copies the rows into a jagged array. Both scans use PeekNext to look one character ahead.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Garvelin.Components.Common
{
    public class DelimitedTextReader2
    {
        /// <summary>
        /// Set only by the obsolete private constructor and read only by Read.
        /// </summary>
        private readonly string m_text;
        private readonly char m_delimiter;
        public static List<List<string>> ParseFromFile(string path, char delimiter)
        {
            return DelimitedTextReader2.Parse(ReadAllText(path), delimiter);
        }
        private static string ReadAllText([NotNull] string filePath)
        {
            using (var fileStream = File.OpenRead(filePath))
            // ReSharper disable AssignNullToNotNullAttribute
            using (var sr = new StreamReader(fileStream))
            // ReSharper restore AssignNullToNotNullAttribute
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Example: a, "b,c" then CR LF then d gives [["a","b,c"],["d"]]; a blank line in the
        /// middle gives a row holding one empty string.
        /// </summary>
        public static List<List<string>> Parse(string text, char delimiter)
        {
            // Trailing line breaks are removed first so a final newline does not add an empty last
            // row.
            text = text.TrimEnd('\r', '\n');

            var retVal = new List<List<string>>(64);
            var curRow = new List<string>(4);

            // The first row is added before scanning, so empty text still returns one row with no
            // fields.
            retVal.Add(curRow);

            var field = new List<char>(255);

            var inQuotes = false;
            for (var i = 0; i < text.Length; i++)
            {
                var ch = text[i];

                if (ch == '\"')
                {
                    // Inside quotes, a doubled quote becomes one literal quote and both characters
                    // are consumed, so "a""b" yields a"b.
                    if ((PeekNext(text, i, '\"')) && (inQuotes) && (!PeekNext(text, i, delimiter)))
                    {
                        field.Add('\"');
                        i++;
                        continue;
                    }

                    // Any other quote only toggles quoted mode and is not copied into the field.
                    inQuotes = !inQuotes;
                    continue;
                }

                if ((!inQuotes) && (ch == delimiter))
                {
                    // Trim runs on the whole field, so spaces inside quotes are dropped too: " x "
                    // yields x.
                    curRow.Add(new string(field.ToArray()).Trim());
                    field.Clear();
                    continue;
                }

                if (!inQuotes && ((ch == '\r') || (ch == '\n')))
                {
                    curRow.Add(new string(field.ToArray()).Trim());
                    field.Clear();

                    // A CR followed by LF counts as one line break, not two rows.
                    if ((ch == '\r') && PeekNext(text, i, '\n'))
                    {
                        i++;
                    }

                    retVal.Add(curRow = new List<string>());
                    continue;
                }

                field.Add(text[i]);
            }
            // The last field is kept if it has text, if the row already has fields, or if the text
            // ends in a quote, so a trailing "" still adds an empty field.
            if (field.Count > 0 || curRow.Count > 0 || text.EndsWith("\"", StringComparison.Ordinal))
            {
                curRow.Add(new string(field.ToArray()).Trim());
            }

            return retVal;
        }

        /// <summary>
        /// Builds a throwaway instance and returns the rows of Read as arrays.
        /// </summary>
        [Obsolete]
        public static string[][] DataFromString(string str, char delimiter)
        {
            var reader = new DelimitedTextReader2(str, delimiter);

            return reader.Read();
        }

        [Obsolete]
        public static string[][] DataFromFile(string path, char delimiter)
        {
            using (var reader = File.OpenText(path))
            {
                return DataFromString(reader.ReadToEnd(), delimiter);
            }
        }

        [Obsolete]
        private DelimitedTextReader2(string text, char delimiter)
        {
            m_text = text;
            m_delimiter = delimiter;
        }

        [Obsolete]
        private string[][] Read()
        {
            var text = m_text.TrimEnd('\r', '\n');

            var retVal = new List<List<string>>();
            var curRow = new List<string>();

            retVal.Add(curRow);

            var field = new List<char>(255);

            var inQuotes = false;

            for (var i = 0; i < text.Length; i++)
            {
                var ch = text[i];

                if (ch == '\"')
                {
                    if ((PeekNext(text, i, '\"')) && (inQuotes) && (!PeekNext(text, i, m_delimiter)))
                    {
                        field.Add('\"');
                        i++;
                        continue;
                    }

                    inQuotes = !inQuotes;
                    continue;
                }

                if ((!inQuotes) && (ch == m_delimiter))
                {
                    curRow.Add(new string(field.ToArray()).Trim());
                    field.Clear();
                    continue;
                }

                if ((!inQuotes && ((ch == '\r') || (ch == '\n'))))
                {
                    curRow.Add(new string(field.ToArray()).Trim());
                    field.Clear();

                    if ((ch == '\r') && PeekNext(text, i, '\n'))
                    {
                        i++;
                    }

                    retVal.Add(curRow = new List<string>());
                    continue;
                }

                field.Add(text[i]);
            }

            if (field.Count > 0 || curRow.Count > 0 || text.EndsWith("\"", StringComparison.Ordinal))
            {
                curRow.Add(new string(field.ToArray()).Trim());
            }

            // Each row list is copied to its own array; rows can differ in length.
            var array = new string[retVal.Count][];

            for (var i = 0; i < retVal.Count; i++)
            {
                array[i] = retVal[i].ToArray();
            }

            return array;
        }



        /// <summary>
        /// Returns false when the position after index is outside the string, so callers can look
        /// ahead at the last character without a bounds check.
        /// </summary>
        private static bool PeekNext(string str, int index, char peekFor)
        {
            index++;
            if ((index >= str.Length) || (index < 0))
            {
                return false;
            }

            return str[index] == peekFor;
        }        
    }
}
