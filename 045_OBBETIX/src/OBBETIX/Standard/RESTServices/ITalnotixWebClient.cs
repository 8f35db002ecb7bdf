/*
 * Disposable web client: callers add request headers, then upload a string to an address and await
 * the string reply.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace OBBETIX.Standard.RESTServices
{
    public interface ITalnotixWebClient : IDisposable
    {
        void AddHeader(HttpRequestHeader key, string value);
        Task<string> UploadStringTaskAsync(string address, string data);
    }
}
