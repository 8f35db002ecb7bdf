/*
 * Sends an HTTP request to a service and returns the body of a 200 response as a string. An
 * IRESTSecurity supplies the Authorization header and refreshes credentials when the server
 * answers 401, 203 or 303. Every other status or exception ends in an empty string and a log entry
 * rather than a thrown error.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Interfaces;
using OBBETIX.Standard.RESTServices.Logging;
using OBBETIX.Standard.RESTServices.Security;

namespace OBBETIX.Standard.RESTServices
{
    public class RESTServiceBase
    {
        public string ServiceBaseURI { get; set; }

        public IRESTSecurity RESTSecurity { get; set; }

        public RESTServiceBase(string baseURI, IRESTSecurity security)
        {
            ServiceBaseURI = baseURI;
            // A null security becomes NoRESTSecurity, so RESTSecurity is not null after
            // construction.
            RESTSecurity = security ?? new NoRESTSecurity();
        }

        private HttpMethod GetHttpMethod(string method)
        {
            // Matching ignores case; any other verb, such as delete, falls back to GET.
            switch (method.ToLower())
            {
                case "get":
                    return HttpMethod.Get;

                case "put":
                    return HttpMethod.Put;

                case "post":
                    return HttpMethod.Post;

                default:
                    return HttpMethod.Get;
            }
        }

        /// <summary>
        /// At most two attempts. Example: the first reply is 401, the security object re-validates,
        /// the second attempt sends the new header, and a 200 returns its body; a second 401 ends
        /// the loop with an empty string. Success codes other than 200, such as 204, also return
        /// empty.
        /// </summary>
        public async Task<string> RESTServiceCall(string methodRequestType, string methodName, string bodyParam = "")
        {
            var result = string.Empty;
            try
            {
                bool loop = true;
                int retryCount = 0;

                while (loop && retryCount < 2)
                {
                    retryCount++;

                    // A fresh client and header on each attempt, so a token refreshed by Validate
                    // is used on the retry.
                    var httpClient = new HttpClient();
                    httpClient.DefaultRequestHeaders.Authorization = await RESTSecurity.GetHeader();
                    // The URI is plain concatenation; no slash is added between the base and the
                    // method name.
                    var request = new HttpRequestMessage(GetHttpMethod(methodRequestType), ServiceBaseURI + methodName);
                    if (!string.IsNullOrEmpty(bodyParam))
                    {
                        request.Content = new StringContent(bodyParam, Encoding.UTF8, "application/json");
                    }

                    var response = await httpClient.SendAsync(request);

                    switch (response.StatusCode)
                    {
                        case System.Net.HttpStatusCode.OK: // 200
                            result = await response.Content.ReadAsStringAsync();
                            loop = false;
                            break;

                        case System.Net.HttpStatusCode.Unauthorized:                   // 401
                        case System.Net.HttpStatusCode.NonAuthoritativeInformation:    // 203
                            await RESTSecurity.Validate(null, true);

                            break;

                        case System.Net.HttpStatusCode.RedirectMethod:                 // 303
                            // The 303 body is passed as the endpoint, which
                            // OAuth2TokenRESTSecurity stores as its token endpoint before
                            // requesting a token.
                            await RESTSecurity.Validate(await response.Content.ReadAsStringAsync(), false);
                            break;

                        default:
                            LogService.LogError(string.Format("RESTServiceBase.RESTServiceCall: response {0} - {1}", (int)response.StatusCode, response.ReasonPhrase));
                            loop = false;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.LogError("RESTServiceBase: RESTServiceCall:" + ex.ToString());
            }

            return result;
        }
    }
}
