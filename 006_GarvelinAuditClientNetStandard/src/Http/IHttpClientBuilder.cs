/*
 * Abstraction for creating HttpClient instances so the construction can be swapped.
 */
using System.Net;
using System.Net.Http;

namespace Garvelin.Audit.Client.NetStandard.Http;

public interface IHttpClientBuilder
{
    HttpClient Build(IWebProxy proxy);
}
