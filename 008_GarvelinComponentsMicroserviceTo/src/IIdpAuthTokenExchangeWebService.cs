/*
 * Declares an asynchronous token exchange returning a TokenExchangeResponse; the cancellation
 * token defaults to none, so callers may omit it.
 */
using Garvelin.Components.Microservice.TokenExchange.Models;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Microservice.TokenExchange
{
    public interface IIdpAuthTokenExchangeWebService
    {
        Task<TokenExchangeResponse> ExchangeToken(CancellationToken cancellationToken = default);
    }
}
