/*
 * Builds a URL query string from a collection and returns an empty string when the collection is
 * null or has no entries.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;

namespace Garvelin.Components.ThunderCloud.Client
{
    public static class NameValueCollectionExtensions
    {
        public static string ToQueryString(this NameValueCollection requestParams)
        {
            var data = string.Empty;
            if (requestParams != null && requestParams.Count > 0)
            {
                var sb = new StringBuilder();
                var first = true;
                // Values are URL-encoded but keys are appended as they are. A key holding several
                // values yields them joined by commas before encoding. For example, key "a" with
                // value "x y" gives "a=x+y".
                foreach (var key in requestParams.AllKeys)
                {
                    if (!first)
                    {
                        sb.Append("&");
                    }
                    sb.Append(key);
                    sb.Append("=");
                    sb.Append(HttpUtility.UrlEncode(requestParams[key]));
                    first = false;
                }
                data = sb.ToString();
            }
            return data;
        }
    }
}
