using Garvelin.Components.Microservice.TokenExchange.Models;
using Garvelin.Components.Microservice.TokenExchange.Services;
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Microservice.TokenExchange
{
    /// <summary>
    /// Raises events when continuous access evaluation finds a revoked token or demands a fresh
    /// login.
    /// </summary>
    public interface IContinuousAccessEvaluationService
    {
        /// <summary>
        /// Event raised when continuous evaluation criteria detect a policy violation.
        /// Applications can subscribe to this event to handle token revocation (e.g.,
        /// clearing tokens, forcing re-authentication, logging out users).
        /// </summary>
        event Func<object, TokenRevokedArgs, Task> TokenRevoked;

        /// <summary>
        /// Event raised when login should be restarted based on CAE.
        /// Passes the claims challenge to the application to initiate a new login flow.
        /// </summary>
        event Func<object, CaeEventArgs, Task> LoginRequired;

        /// <summary>
        /// Starts polling for continuous evaluation assessments.
        /// </summary>
        void StartPolling();

        /// <summary>
        /// Stops polling for continuous evaluation assessments.
        /// </summary>
        void StopPolling();
    }
}
