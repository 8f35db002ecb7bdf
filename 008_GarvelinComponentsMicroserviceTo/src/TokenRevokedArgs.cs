/*
 * Event data; a TokenRevoked handler sets Result to true to resume polling.
 */
using Garvelin.Components.Microservice.TokenExchange.Services;
using System;

namespace Garvelin.Components.Microservice.TokenExchange
{
    public class TokenRevokedArgs : EventArgs
    {
        public bool Result { get; set; }
    }
}
