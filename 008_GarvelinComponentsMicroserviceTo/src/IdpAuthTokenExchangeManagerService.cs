/*
 * Polls an IDP token exchange on a timer for single sign-on users and raises TokenRevoked when the
 * web service reports a revoked session. StartTokenExchangePolling starts the timer with a due
 * time and period both equal to the configured interval, and each tick blocks on
 * PollTokenExchange. Each online poll pauses the timer, reads the stored credentials, checks the
 * access token's roles, and calls the exchange web service. The finally block re-arms the timer
 * unless a revocation was reported and no handler set Result to true, in which case the timer
 * stays paused. StopTokenExchangePolling disposes the timer.
 */
using Talnotix.Core;
using Garvelin.Components.Authentication;
using Garvelin.Components.Authentication.Extensions;
using Garvelin.Components.Common.Timers;
using Garvelin.Components.Network;
using Polly;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Extensions;
using System.Security.Claims;

namespace Garvelin.Components.Microservice.TokenExchange
{
    /// <summary>
    /// Manages the token exchange for IDP
    /// </summary>
    public class IdpAuthTokenExchangeManagerService : IIdpAuthTokenExchangeManagerService
    {
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly INetworkStatusService _networkStatusService;
        private readonly ITimerWrapper _timer;
        private readonly IOidcCredentialsStorage _storage;
        private readonly IIdpAuthTokenExchangeWebService _tokenExchangeWebService;
        private readonly ITalnotixLogManager _logger;

        /// <summary>
        /// IsSSOUser tests this with a substring check, so a roles value such as "Admin, SSO User"
        /// also counts.
        /// </summary>
        private const string SSO_USER_ROLE = "SSO User";

        /// <summary>
        /// Event to notify if the session has been revoked
        /// </summary>
        public event Func<object, TokenRevokedArgs, Task> TokenRevoked;

        /// <summary>
        /// Instantiates an instance of the idp token exchange manager service.
        /// </summary>
        /// <param name="timer">The IDP Token Exchange timer</param>
        /// <param name="settingsManager">The settings manager</param>
        /// <param name="logger">The logger</param>
        public IdpAuthTokenExchangeManagerService(
            ITimerWrapper timer,
            ITalnotixSettingsManager settingsManager,
            INetworkStatusService networkStatusService,
            IOidcCredentialsStorage storage,
            IIdpAuthTokenExchangeWebService tokenExchangeWebService,
            ITalnotixLogManager logger)
        {
            _timer = timer;
            _settingsManager = settingsManager;
            _networkStatusService = networkStatusService;
            _tokenExchangeWebService = tokenExchangeWebService;
            _storage = storage;
            _logger = logger;
        }

        /// <summary>
        /// Starts the token exchange polling mechanism. 
        /// Run in the service layer as the timer is started and stopped
        /// as the machine is logged in and out.
        /// </summary>
        public void StartTokenExchangePolling()
        {
            // A second start while the timer exists only logs, and the running schedule is left
            // unchanged.
            if (_timer.IsInitialized)
            {
                _logger.LogError<IdpAuthTokenExchangeManagerService>(
                    $"{nameof(IdpAuthTokenExchangeManagerService)}: Idp Auth Token Exchange timer has already been initialised - returning to caller",
                    null,
                    nameof(StartTokenExchangePolling));
                return;
            }

            // The same interval is used for due time and period, so 0 or a negative value would
            // give no usable schedule; polling simply never starts.
            if (_settingsManager.IdpTokenExchangeIntervalSeconds < 1)
            {
                _logger.LogError<IdpAuthTokenExchangeManagerService>(
                    $"{nameof(IdpAuthTokenExchangeManagerService)}: IdpTokenExchangeIntervalSeconds is not set in settings: {_settingsManager.IdpTokenExchangeIntervalSeconds} sec, allowed range [1..n]",
                    null,
                    nameof(StartTokenExchangePolling));
                return;
            }

            try
            {
                // With a 30 second setting the first poll runs at 30 s and then every 30 s, and
                // Wait holds the timer callback until that poll completes.
                _timer.Start
                (
                    _ => { PollTokenExchange().Wait(); },
                    null,
                    TimeSpan.FromSeconds(_settingsManager.IdpTokenExchangeIntervalSeconds),
                    TimeSpan.FromSeconds(_settingsManager.IdpTokenExchangeIntervalSeconds)
                );
            }
            catch (Exception ex)
            {
                _logger.LogError<IdpAuthTokenExchangeManagerService>(
                    $"{nameof(IdpAuthTokenExchangeManagerService)}: Error during token exchange timer start: " + ex.Message,
                    null,
                    nameof(StartTokenExchangePolling));
            }
        }

        /// <summary>
        /// Stops the token exchange polling mechanism
        /// </summary>
        public void StopTokenExchangePolling()
        {
            // Polling ends by disposing the timer wrapper rather than pausing it with Change.
            _timer?.Dispose();
        }

        private async Task PollTokenExchange()
        {
            // An offline tick returns before the timer is paused, so the original period keeps
            // firing until connectivity returns.
            if (!_networkStatusService.IsConnected)
            {
                return;
            }

            // Pausing here stops a later tick from overlapping the awaited calls, and the finally
            // block sets the schedule again.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);

            // It starts false so that early returns and caught exceptions still reach the re-arm
            // in finally.
            var sessionRevoked = false;

            // The same token is passed to the storage read and to the web call.
            using var cts = new CancellationTokenSource();

            cts.Token.Register(() =>
            {
                throw new OperationCanceledException(cts.Token);
            });

            try
            {
                var credentials = await _storage.GetCredentials(cts.Token);
                // Without stored credentials nobody is signed in, so this returns and finally
                // re-arms the timer.
                if (credentials == null)
                {
                    return;
                }

                // Only the access token is copied into new credentials, because the roles are read
                // from its JWT claims.
                if (!IsSSOUser(new OAuthCredentials() { AccessToken = credentials.AccessToken }))
                {
                    // Only run token exchange for SSO users
                    return;
                }

                sessionRevoked = await _tokenExchangeWebService.GetTokenExchange(cts.Token);

                if (sessionRevoked)
                {
                    var args = new TokenRevokedArgs();

                    // If there are no subscribers, the fallback to a completed task makes this a
                    // no-op. With several subscribers, Invoke runs them all but awaits only the
                    // task returned by the last one.
                    await (TokenRevoked?.Invoke(this, args) ?? Task.CompletedTask);

                    // A handler that sets Result to true marks the revocation as handled, so
                    // polling resumes. Otherwise sessionRevoked stays true.
                    if (args.Result)
                    {
                        sessionRevoked = false;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogError<IdpAuthTokenExchangeManagerService>(
                    $"{nameof(IdpAuthTokenExchangeManagerService)}.{nameof(PollTokenExchange)}: Token exchange operation timed out.",
                    null,
                    nameof(PollTokenExchange));
            }
            catch (Exception ex)
            {
                _logger.LogError<IdpAuthTokenExchangeManagerService>(
                    $"{nameof(IdpAuthTokenExchangeManagerService)}.{nameof(PollTokenExchange)}: Token exchange operation error: " + ex.Message,
                    null,
                    nameof(PollTokenExchange));
            }
            finally
            {
                // The only case that skips this is an unhandled revocation, and then the timer
                // stays paused at Infinite from the earlier Change.
                if (!sessionRevoked)
                {
                    // The next check runs one interval from now. The period only applies while
                    // offline, because each online tick pauses the timer and then sets the due time
                    // again here.
                    _timer.Change(
                            TimeSpan.FromSeconds(_settingsManager.IdpTokenExchangeIntervalSeconds),
                            TimeSpan.FromSeconds(_settingsManager.IdpTokenExchangeIntervalSeconds));
                }
            }
        }

        private bool IsSSOUser(IOAuthCredentials credentials)
        {
            // If the token has no roles claim or no value containing the role text, the method
            // returns false and the poll stops before the exchange call.
            var roles = credentials.GetJwtClaims("roles");

            if (roles == null || !roles.Any(x => x.Value.Contains(SSO_USER_ROLE)))
            {
                // Only return true if user is SSO user
                return false;
            }

            return true;
        }
    }
}
