/*
 * Posts any request object to a URL without returning a response body.
 */
using System.Threading.Tasks;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard;

public interface IHttpClientManager
{
    Task Post<TRequest>(string url, TRequest request);
}
