/*
 * Enumerates token exchange service error kinds; only Authorization is defined.
 */
namespace Garvelin.Components.Microservice.TokenExchange.Exceptions
{
    public enum TokenExchangeServiceError
    {
        Authorization,
    }
}
