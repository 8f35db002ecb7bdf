using System;
using System.Collections.Specialized;
using System.Net.Http;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Provides network service for the .Net and Java versions
    /// </summary>
    public interface ITalnotixNetworkManager
    {

        /// <summary>
        /// Check if the host the is network reachable.
        /// </summary>
        /// <returns>If the host is reachable if network connection is available.</returns>
        bool IsReachable();

        /// <summary>
        /// Main method for building up a HTTP request and sending it to a server.
        /// </summary>
        /// <param name="url">The URL the request is being sent to</param>
        /// <param name="requestParams">dictionary of request parameters used for building up the query string for GET method, or the body string for POST
        /// method according to whether "paramsInBody" below is true</param>
        /// <param name="verb">method to use</param>
        /// <param name="authGetter">get the type of auth for the request.</param>

        /// <param name="timeoutMs">timeout for the send request</param>
        /// <param name="headers">Additional headers to use instead of the default - Headers Content Type is required (NameValueCollection type format)</param>
        /// <param name="paramsInBody">indicates whether we should use URL format parameters (x=a&amp;y=b for POST method) in the body OR just plain text data.</param>
        /// <param name="extras">Extra responses that can be captured and returned from the method call. Response is the only one supported.</param>
        /// <param name="bodyText">The body text</param>
        /// <param name="retry">Whether to retry if request fails.</param>

        /// <returns>HTTP response as a string if the request could get through to the server</returns>
        string SendRequest(string url, NameValueCollection requestParams = null, HttpMethod verb = null, Func<bool, TalnotixAuthHolder> authGetter = null, int timeoutMs = -1, NameValueCollection headers = null, bool paramsInBody = false, TalnotixResponseExtras extras = null, string bodyText = null, bool retry = true);

        /// <summary>
        /// Post an API call with the provided URL, API details, body and header.
        /// </summary>
        /// <param name="url">the URL</param>
        /// <param name="body">the message body</param>
        /// <param name="requestParams">the request parameters</param>
        /// <param name="headers">additional headers for HTTP request</param>
        /// <param name="authGetter">the authtication holder for authentications</param>
        /// <returns>the response body as string.</returns>
        ITalnotixResponse PostApi(string url, object body, NameValueCollection requestParams = null, NameValueCollection headers = null, Func<bool, TalnotixAuthHolder> authGetter = null, int timeoutMs = -1);

        /// <summary>
        /// Delete an API call with the provided URL, API details, body and header.
        /// </summary>
        /// <param name="url">The URL</param>
        /// <param name="body">The message body</param>
        /// <param name="requestParams">The request parameters</param>
        /// <param name="headers">Additional headers for HTTP request</param>
        /// <param name="authGetter">The auth holder for authentication</param>
        /// <param name="timeoutMs">The timeout in ms</param>
        /// <returns>the response body as string.</returns>
        ITalnotixResponse DeleteApi(string url, object body, NameValueCollection requestParams = null, NameValueCollection headers = null, Func<bool, TalnotixAuthHolder> authGetter = null, int timeoutMs = -1);

        /// <summary>
        /// Patch an API call with the provided URL, API details, body and header.
        /// </summary>
        /// <param name="url">The URL</param>
        /// <param name="body">The message body</param>
        /// <param name="requestParams">The request parameters</param>
        /// <param name="headers">Additional headers for HTTP request</param>
        /// <param name="authGetter">The auth holder for authentication</param>
        /// <param name="timeoutMs">The timeout in ms</param>
        /// <returns>the response body as string.</returns>
        ITalnotixResponse PatchApi(string url, object body, NameValueCollection requestParams = null, NameValueCollection headers = null, Func<bool, TalnotixAuthHolder> authGetter = null, int timeoutMs = -1);
    }
}
