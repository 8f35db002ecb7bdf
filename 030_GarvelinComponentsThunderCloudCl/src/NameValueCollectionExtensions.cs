/*
 * Builds a query string from a name/value collection, URL-encoding each value but appending each
 * key as given; a null or empty collection yields an empty string.
 */
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace Garvelin.Components.ThunderCloud.Client
{
    public static class NameValueCollectionExtensions
    {
        public static string ToQueryString(this NameValueCollection requestParams)
        {
            var requestQueryStringParams = string.Empty;

            if (requestParams != null && requestParams.Count > 0)
            {
                var stringBuilder = new StringBuilder();
                var isFirst = true;

                foreach (var requestParamKey in requestParams.AllKeys)
                {
                    // isFirst puts "&" only between pairs, so {a: "x y", b: "1"} gives
                    // "a=x+y&b=1".
                    if (!isFirst)
                        stringBuilder.Append("&");

                    stringBuilder.Append(requestParamKey);
                    stringBuilder.Append("=");
                    stringBuilder.Append(HttpUtility.UrlEncode(requestParams[requestParamKey]));

                    isFirst = false;
                }

                requestQueryStringParams = stringBuilder.ToString();
            }

            return requestQueryStringParams;
        }
    }
}
