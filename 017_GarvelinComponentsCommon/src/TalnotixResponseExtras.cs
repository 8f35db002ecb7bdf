/*
 * Output slots SendRequest fills on success: body bytes, decoding encoding, first-value headers.
 */
using System.Collections.Specialized;

namespace Garvelin.Components.Common
{
    public class TalnotixResponseExtras
    {
        public byte[] Data;
        public System.Text.Encoding Encoding;
        public NameValueCollection Headers;
    }
}
