/*
 * Declares an asynchronous check that takes an endpoint configuration and access token and returns
 * an MsGraphResult.
 */
using Garvelin.Components.Microservice.TokenExchange.Models;
using System.Threading.Tasks;

namespace Garvelin.Components.Microservice.TokenExchange.Services
{
    public interface IMsGraphService
    {
        Task<MsGraphResult> GetClaimsChallenge(EndpointInfo graphUserInfoEndpointConfig, string accessToken);
    }
}
