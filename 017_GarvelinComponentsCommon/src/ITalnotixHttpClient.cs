using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// HTTP transport used by the network layer. Auth is set on each request, the cache setting
    /// once on the client.
    /// </summary>
    public interface ITalnotixHttpClient
    {
        /// <summary>
        /// Send an Http Request
        /// </summary>
        /// <param name="request">The Http Request</param>
        /// <param name="completionOption">The HttpCompletionOption to use for the call</param>
        /// <param name="cancellationToken">The token for cancelling the task if need.</param>
        /// <returns>The task for Sending Async.</returns>
        Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            HttpCompletionOption completionOption,
            CancellationToken cancellationToken);

        /// <summary>
        /// Process an Http Request using the auth holder
        /// </summary>
        /// <param name="request">The Http Request to send the credentials with</param>
        /// <param name="auth">The auth holder with credentials or token</param>
        void ProcessAuth(HttpRequestMessage request, TalnotixAuthHolder auth);

        /// <summary>
        /// Sets cache header.
        /// </summary>
        /// <param name="noCache">Whether to cache or not.</param>
        void SetCacheHeader(bool noCache);
    }
}
