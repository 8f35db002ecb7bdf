/*
 * Reads delimited text into lists of rows of string fields, and writes such rows back out.
 * DelimitedTextReader.Parse walks the text one character at a time and tracks whether it is inside
 * double quotes. The file-based and obsolete array-based entry points all pass through Parse.
 * DelimitedTextWriter wraps any field containing the delimiter, a quote or a line break in quotes,
 * doubles embedded quotes, and ends each row with CRLF. Its output therefore parses back through
 * Parse, except for spaces at field edges, which Parse trims.
 */
namespace Garvelin.IO {

    public class DelimitedTextReader {
  private readonly string m_text;
  private readonly char m_delimiter;
  public static System.Collections.Generic.List<System.Collections.Generic.List<string>> ParseFromFile(string path, char delimiter)
        {
            return Parse(FileHelper.ReadAllText(path), delimiter);
        }

        /// <summary>
        /// Fields are trimmed after their quotes are removed, so spaces at the edges of a quoted
        /// field are lost as well. Empty text gives one row with no fields. Example: a,"b""c" then
        /// CRLF then d gives the rows [a, b"c] and [d].
        /// </summary>
        public static System.Collections.Generic.List<System.Collections.Generic.List<string>> Parse(string text, char delimiter)
        {
            // Trailing line breaks are dropped so that the text does not end with an extra empty
            // row.
            text = text.TrimEnd('\r', '\n');
            var rows = new System.Collections.Generic.List<System.Collections.Generic.List<string>>(64);
            var row = new System.Collections.Generic.List<string>(4);
            rows.Add(row);
            bool inQuotes = false;
            var field = new System.Collections.Generic.List<char>(255);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"')
                {
                    // Inside quotes, a doubled quote stands for one literal quote: the first is
                    // kept and i skips the second. Any other quote toggles quoted mode and is not
                    // added to the field.
                    if (PeekNext(text, i, '"') & inQuotes && !PeekNext(text, i, delimiter))
                    {
                        field.Add('"');
                        i++;
                    }
                    else
                        inQuotes = !inQuotes;
                }
                else if (!inQuotes && c == delimiter)
                {
                    row.Add(new string(field.ToArray()).Trim());
                    field.Clear();
                }
                else if (!inQuotes && (c == '\r' || c == '\n'))
                {
                    row.Add(new string(field.ToArray()).Trim());
                    field.Clear();
                    // A CRLF pair counts as one line break, and a lone CR or LF also ends a row.
                    if (c == '\r' && PeekNext(text, i, '\n'))
                        i++;
                    // row is reassigned here, so the following fields go into the new row.
                    rows.Add(row = new System.Collections.Generic.List<string>());
                }
                else
                    field.Add(c);
            }
            // The last field is added when it has characters or follows a delimiter, so a line
            // ending in a delimiter keeps its empty last field. This field is trimmed like the others.
            if (field.Count > 0 || row.Count > 0)
                row.Add(new string(field.ToArray()).Trim());
            return rows;
        }

        [System.Obsolete]
        public static string[][] DataFromString(string str, char delimiter)
        {
            // Rows keep their own field counts, so the jagged arrays may have inner arrays of
            // different lengths.
            var reader = new DelimitedTextReader(str, delimiter);
            return reader.Read();
        }

        [System.Obsolete]
        public static string[][] DataFromFile(string path, char delimiter)
        {
            // File.OpenText decodes the file as UTF-8 unless a byte order mark indicates another
            // encoding.
            using (var reader = System.IO.File.OpenText(path))
                return DataFromString(reader.ReadToEnd(), delimiter);
        }

        [System.Obsolete]
        private DelimitedTextReader(string text, char delimiter)
        {
            m_text = text;
            m_delimiter = delimiter;
        }

        [System.Obsolete]
        private string[][] Read()
        {
            var rows = Parse(m_text, m_delimiter);
            var result = new string[rows.Count][];
            for (int i = 0; i < rows.Count; i++)
                result[i] = rows[i].ToArray();
            return result;
        }

        /// <summary>
        /// Returns whether the character after index equals peekFor, and returns false past the end
        /// of the string.
        /// </summary>
        private static bool PeekNext(string str, int index, char peekFor)
        {
            index++;
            if (index >= str.Length || index < 0)
                return false;
            return str[index] == peekFor;
        }
}

public class DelimitedTextWriter {
  private System.Collections.Generic.IList<System.Collections.Generic.List<string>> _data;
  private readonly char _delimiter;
  /// <summary>
  /// The initializer gives each writer its own array, which matters because the constructor
  /// overwrites the first slot.
  /// </summary>
  private readonly char[] _illegalchars = new char[] { ',', '\r', '\n', '"' };

  public static void WriteToFile(string path, System.Collections.Generic.IList<System.Collections.Generic.List<string>> data, char delimiter)
        {
            // File.Create overwrites any existing file at path.
            using (var stream = System.IO.File.Create(path))
                new DelimitedTextWriter(data, delimiter).Write(stream);
        }

        public static string WriteToString(System.Collections.Generic.IList<System.Collections.Generic.List<string>> data, char delimiter)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                new DelimitedTextWriter(data, delimiter).Write(stream);
                // The writer emits a UTF-8 byte order mark, which is removed from the returned
                // string.
                string text = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
            }
        }

        public static void WriteToFile(string path, System.Collections.IDictionary data, char delimiter)
        {
            var rows = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
            // Each entry becomes a two-field row of key text and value text, in the dictionary's
            // enumeration order.
            foreach (object key in data.Keys)
            {
                var row = new System.Collections.Generic.List<string>();
                row.Add(key.ToString());
                row.Add(data[key].ToString());
                rows.Add(row);
            }
            using (var stream = System.IO.File.Create(path))
                new DelimitedTextWriter(rows, delimiter).Write(stream);
        }

        private DelimitedTextWriter(System.Collections.Generic.IList<System.Collections.Generic.List<string>> data, char delimiter)
        {
            // The comma is replaced by the actual delimiter. With a tab delimiter, for example,
            // commas no longer force quoting.
            _illegalchars[0] = delimiter;
            _delimiter = delimiter;
            _data = data;
        }

        private void Write(System.IO.Stream stream)
        {
            // Disposing the StreamWriter also closes the stream. MemoryStream.ToArray still works
            // after that, which WriteToString relies on.
            using (var writer = new System.IO.StreamWriter(stream, System.Text.Encoding.UTF8))
            {
                for (int row = 0; row < _data.Count; row++)
                {
                    for (int column = 0; column < _data[row].Count; column++)
                    {
                        if (column != 0)
                            writer.Write(_delimiter);
                        // Quotes are doubled before the test, so any value containing a quote is
                        // wrapped. Example: say "hi" is written as "say ""hi""".
                        string value = _data[row][column].Replace("\"", "\"\"");
                        bool needsQuotes = value.IndexOfAny(_illegalchars) != -1;
                        if (needsQuotes)
                            writer.Write("\"");
                        writer.Write(value);
                        if (needsQuotes)
                            writer.Write("\"");
                    }
                    // Every row, including the last, ends with CRLF, and a row with no columns
                    // produces an empty line.
                    writer.Write("\r\n");
                }
            }
        }
}
}
