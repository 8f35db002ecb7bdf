using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Microservice.TokenExchange
{
    /// <summary>
    /// Manages the token exchange for IDP
    /// </summary>
    public interface IIdpAuthTokenExchangeManagerService
    {
        /// <summary>
        /// Event to notify if the session has been revoked
        /// </summary>
        event Func<object, TokenRevokedArgs, Task> TokenRevoked;

        /// <summary>
        /// Starts the token exchange polling mechanism. 
        /// Run in the service layer as the timer is started and stopped
        /// as the machine is logged in and out.
        /// </summary>
        void StartTokenExchangePolling();

        /// <summary>
        /// Stops the token exchange polling mechanism
        /// </summary>
        void StopTokenExchangePolling();
    }
}
