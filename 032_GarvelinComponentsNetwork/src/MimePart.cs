using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Garvelin.Components.Network
{
    /// <summary>
    /// One part of a multipart/form-data body: its headers, its data and the header block written
    /// before the data.
    /// </summary>
    public class MimePart
    {
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public Stream Data { get; set; }

        /// <summary>
        /// Set by GenerateHeaderFooterData.
        /// </summary>
        public byte[] Header { get; private set; }

        /// <summary>
        /// Builds Header ("--boundary", one "Name: value" line per header, then an empty line) and
        /// returns the length of the whole part: header, data and the CRLF that follows the data.
        /// </summary>
        public long GenerateHeaderFooterData(string boundary)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("--").Append(boundary).Append("\r\n");

            foreach (KeyValuePair<string, string> header in Headers)
            {
                builder.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }

            builder.Append("\r\n");
            Header = Encoding.UTF8.GetBytes(builder.ToString());

            return Header.Length + Data.Length + 2;
        }
    }
}
