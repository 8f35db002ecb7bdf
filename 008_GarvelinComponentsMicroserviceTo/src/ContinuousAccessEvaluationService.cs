/*
 * Checks on a timer whether a single-sign-on user's identity-provider session is still accepted,
 * using continuous access evaluation against Microsoft Graph. StartPolling starts a timer that
 * ticks every 300 seconds. Each tick pauses the timer, loads the stored credentials and gets an
 * upstream access token, either from the credentials or from the token-exchange service depending
 * on the login mode, then asks Microsoft Graph for a claims challenge. A 401 with a challenge
 * triggers a silent claims check: success saves refreshed tokens, and an MSAL UI-required failure
 * raises TokenRevoked or LoginRequired. The finally block restarts the timer unless one of those
 * two outcomes happened, so both stop polling.
 */
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Common.Timers;
using Garvelin.Components.Microservice.TokenExchange.Models;
using Garvelin.Components.Microservice.TokenExchange.Services;
using Garvelin.Components.Network;
using Sentry;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Authentication.Services;


namespace Garvelin.Components.Microservice.TokenExchange
{
    public class ContinuousAccessEvaluationService : IContinuousAccessEvaluationService
    {
        /// <summary>
        /// Role name checked with IsInRole; users without this role are skipped on every tick, but
        /// the timer keeps running.
        /// </summary>
        private const string SSO_USER_ROLE = "SSO User";
        /// <summary>
        /// Used for the first due time, the period, and the restart delay in PollTokenExchange's
        /// finally block.
        /// </summary>
        private const int IDP_TOKEN_EXCHANGE_INTERVAL_SECONDS = 300;

        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly INetworkStatusService _networkStatusService;
        private readonly ITimerWrapper _timer;
        private readonly IOidcCredentialsStorage _storage;
        private readonly IIdpAuthTokenExchangeWebService _tokenExchangeWebService;
        private readonly ITalnotixLogManager _logger;
        private readonly JwtSecurityTokenHandler _tokenHandler;
        private readonly IOAuthController _oAuthController;
        private readonly IMsGraphService _msGraphService;
        private readonly ILoginModeService _loginModeService;
        public const string MsGraphUserInfoUrl = "https://graph.microsoft.com/oidc/userinfo";

        // Raised when the token gets revoked
        public event Func<object, TokenRevokedArgs, Task> TokenRevoked;

        public event Func<object, CaeEventArgs, Task> LoginRequired;

        public ContinuousAccessEvaluationService(
            ITimerWrapper timer,
            ITalnotixSettingsManager settingsManager,
            INetworkStatusService networkStatusService,
            IOidcCredentialsStorage storage,
            IIdpAuthTokenExchangeWebService tokenExchangeWebService,
            ITalnotixLogManager logger,
            IMsGraphService msGraphService,
            IOAuthController oAuthController,
            ILoginModeService loginModeService)
        {
            _timer = timer;
            _settingsManager = settingsManager;
            _networkStatusService = networkStatusService;
            _tokenExchangeWebService = tokenExchangeWebService;
            _storage = storage;
            _logger = logger;
            _msGraphService = msGraphService;
            _oAuthController = oAuthController;
            _loginModeService = loginModeService;

            _tokenHandler = new JwtSecurityTokenHandler();
        }

        public void StartPolling()
        {
            // Guards against a second StartPolling call replacing or doubling the running timer.
            if (_timer.IsInitialized)
            {
                SentryBreadcrumb("CAE - Polling timer has already been initialised - returning to caller");
                return;
            }

            try
            {
                SentryBreadcrumb("CAE - starting polling timer");

                // The callback blocks the timer thread on the async poll with Wait, so one tick
                // finishes its whole check before returning. The first tick comes 300 seconds
                // after start, not at once.
                _timer.Start(_ => PollTokenExchange().Wait(),
                    null,
                    TimeSpan.FromSeconds(IDP_TOKEN_EXCHANGE_INTERVAL_SECONDS),
                    TimeSpan.FromSeconds(IDP_TOKEN_EXCHANGE_INTERVAL_SECONDS));
            }

            catch (Exception ex)
            {
                var message = "Error during token exchange timer start: " + ex.Message;
                SentryException(message, ex);
            }
        }

        public void StopPolling()
        {
            SentryBreadcrumb("CAE - stopping polling timer");
            _timer?.Dispose();
        }

        private async Task PollTokenExchange()
        {
            // Returns before the pause below, so the timer keeps its 300-second period and simply
            // tries again on the next tick.
            if (!_networkStatusService.IsConnected)
            {
                SentryBreadcrumb("CAE not polling - no connection");
                return;
            }

            SentryBreadcrumb("CAE pausing polling timer");
            // Pausing stops the next tick from starting while this one is still awaiting network
            // calls. Only the finally block resumes it.
            _timer.Change(Timeout.Infinite, Timeout.Infinite);

            using var cts = new CancellationTokenSource();
            cts.Token.Register(() => throw new OperationCanceledException(cts.Token));

            // These two flags decide in the finally block whether polling continues; either one
            // set to true leaves the timer paused.
            var revoked = false;
            var loginRequired = false;

            try
            {
                var creds = await _storage.GetCredentials(cts.Token);
                // Early returns inside the try still run the finally block, so these cases restart
                // the timer.
                if (creds == null)
                {
                    SentryError("CAE - Credentials are null. Not polling");
                    return;
                }

                if (!creds.IsInRole(SSO_USER_ROLE))
                {
                    SentryBreadcrumb("CAE -Not SSO user");
                    return;
                }


                // Determine token to use for MS authentication
                string idpAccessToken;
                // With no login-mode service the whole check is skipped and the tick ends with a
                // timer restart.
                if (_loginModeService != null)
                {
                    var loginMode = await _loginModeService.GetLoginMode(cts.Token);
                    EndpointInfo msGraphUserInfoArgs = null;
                    // Direct login uses the stored IdP token and the fixed userinfo URL. Otherwise
                    // the token-exchange service supplies both the token and the Graph endpoint
                    // details. A null exchange response leaves the token null and is caught by the
                    // next check.
                    if (loginMode.DirectToIdentityProvider)
                    {
                        idpAccessToken = creds.IdpAccessToken;
                        msGraphUserInfoArgs = new EndpointInfo
                        {
                            Url = MsGraphUserInfoUrl, Verb = "GET"
                        };
                    }
                    else
                    {
                        SentryBreadcrumb("CAE - Exchanging token");
                        var response = await _tokenExchangeWebService.ExchangeToken(cts.Token);
                        _logger.LogInformation<ContinuousAccessEvaluationService>("ContinuousAccessEvaluationService: Response received from token exchange web service.");
                        idpAccessToken = response?.UpstreamToken;
                        msGraphUserInfoArgs = response?.MSGraphUserInfo;
                    }

                    if (idpAccessToken == null)
                    {
                        SentryError("CAE - Token from ID Provider is null.");
                        return;
                    }

                    // Null and blank tokens are rejected separately only so each reports a
                    // different message; both end the tick and restart the timer.
                    if (string.IsNullOrWhiteSpace(idpAccessToken))
                    {
                        SentryError("CAE - Token from ID Provider is empty.");
                        return;
                    }

                    // ReadJwtToken only parses the token and does not validate it. A malformed
                    // token throws and lands in the general catch below.
                    var upstreamToken = _tokenHandler.ReadJwtToken(idpAccessToken);
                    // The code treats the claim xms_cc=cp1 as the marker of a CAE-capable token. A
                    // missing claim is only reported, and the check carries on.
                    var containsCaeClaim = upstreamToken.Claims.Any(claim => claim.Type == "xms_cc" && claim.Value == "cp1");
                    if (!containsCaeClaim)
                    {
                        SentryError("CAE - Upstream token received but it does not include CAE claim.");
                    }
                    else
                    {

                        SentryBreadcrumb("CAE - Upstream token received and it includes CAE claim.");
                    }

                    _logger.LogInformation<ContinuousAccessEvaluationService>("PollTokenExchange Calling MS Graph Service with Entra access token");
                    var msGraphResult = await _msGraphService.GetClaimsChallenge(msGraphUserInfoArgs, idpAccessToken);

                    // Three outcomes: 200 means the session is still accepted, 401 is examined for
                    // a claims challenge, and any other status is only reported. None of these
                    // sets a flag by itself.
                    if (msGraphResult.HttpStatusCode == HttpStatusCode.OK)
                    {
                        // We didn't get the 401+claims challenge, so we have validated the CAE with MS 
                        return;
                    }
                    else if (msGraphResult.HttpStatusCode == HttpStatusCode.Unauthorized)
                    {
                        if (string.IsNullOrEmpty(msGraphResult.ClaimsChallenge))
                        {
                            // 401 but no claims challenge.
                            var message = "CAE MS Graph response is unauthorised, but contains no claims challenge.";
                            _logger.LogError<ContinuousAccessEvaluationService>(message);
                            SentryError(message);
                        }
                        else
                        {

                            // Scopes passed with the challenge to the OAuth controller for the
                            // silent check against the user's IdP account.
                            IEnumerable<string> scopes = ["User.Read", "offline_access"];
                            try
                            {
                                var results = await _oAuthController.CheckClaimsChallenge(scopes, creds.IdpAccountId, msGraphResult.ClaimsChallenge, cts.Token);
                                _logger.LogInformation<ContinuousAccessEvaluationService>("CAE silent claims challenge check passed.");

                                // Stored credentials are rewritten only when the controller
                                // reports that it checked claims. A null result leaves them
                                // untouched.
                                if (results?.HasCheckedClaims == true)
                                {
                                    // Save the latest tokens if required.
                                    creds.IdpAccessToken = results.IdpAccessToken;
                                    creds.IdpIdToken = results.IdpIdToken;
                                    await _storage.PutCredentials(creds, cts.Token);
                                }
                            }
                            catch (Microsoft.Identity.Client.MsalUiRequiredException)
                            {
                                // Case-insensitive substring match on the raw header text. For
                                // example, a header containing
                                // "tokenissuedbeforerevocationtimestamp" counts as a revocation.
                                if (!string.IsNullOrEmpty(msGraphResult.Headers)
                                    && msGraphResult.Headers.ToLowerInvariant().Contains("TokenIssuedBeforeRevocationTimestamp".ToLowerInvariant()))
                                {
                                    revoked = true;
                                    _logger.LogInformation<ContinuousAccessEvaluationService>("CAE - session has been revoked.");
                                }
                                else
                                {
                                    var message = "CAE claims challenge check failed. Login required.";
                                    _logger.LogInformation<ContinuousAccessEvaluationService>(message);
                                    SentryBreadcrumb(message);
                                    loginRequired = true;
                                    // The handler is awaited before the finally block runs. If it
                                    // throws, loginRequired is already true, so the timer still
                                    // stays paused.
                                    if (LoginRequired != null)
                                    {
                                        await LoginRequired(this, new CaeEventArgs() { Message = "Access check failed. Login required"});
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        var message = $"CAE MS Graph response gave unexpected HTTP error {msGraphResult.HttpStatusCode}";
                        _logger.LogError<ContinuousAccessEvaluationService>(message);
                        SentryError(message);
                    }

                    // Reached only after a 401 whose silent check threw an MSAL UI-required
                    // failure with the revocation marker in the headers.
                    if (revoked)
                    {
                        SentryBreadcrumb("CAE - Session revoked.");
                        var caeEventArgs = new TokenRevokedArgs();
                        // If we get here, then we have an error that means the session has been revoked
                        if (TokenRevoked != null)
                        {
                            await TokenRevoked(this, caeEventArgs);
                        }
                        else
                        {
                            // With no subscriber, Result stays false and the timer is never
                            // restarted.
                            SentryError("CAE - session revoked but TokenRevoked event is null");
                        }

                        // Unless the handler sets Result, the timer is not restarted
                        if (caeEventArgs.Result)
                        {
                            // Clearing the flag lets the finally block restart the timer, so a
                            // handler that sets Result to true resumes polling.
                            revoked = false;
                        }
                    }
                    else
                    {
                        _logger.LogInformation<ContinuousAccessEvaluationService>("ContinuousAccessEvaluationService: session has not been revoked");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Any cancellation from an awaited call ends up here, including a
                // TaskCanceledException. The finally block then decides on a restart from the
                // flags as they stand.
                _logger.LogError<ContinuousAccessEvaluationService>("ContinuousAccessEvaluationService.PollTokenExchange: Token exchange operation timed out.");
            }
            catch (Exception ex)
            {
                var message = "PollTokenExchange: Token exchange operation error: " + ex.Message;
                SentryException(message, ex);
            }
            finally
            {

                // Revoked=true means the app context has been deleted, so we won't touch the timer since the context doesn't exist
                // loginRequired == true means the user has already been prompted to Login to refresh claims, so no need to check again. 
                // The user needs to either leave the app throw account login error, or login again.
                if (!revoked && !loginRequired)
                {
                    // Reached on success, on every early return and on most exceptions, since only
                    // the two flags block a restart.
                    SentryBreadcrumb("CAE - restarting timer");
                    // This restarts with a 300 s due time and a 300 s period. Because the next tick
                    // pauses the timer again right away, the period only matters if that tick
                    // returns early (offline, no credentials, not SSO), and then it re-fires every
                    // 300 seconds.
                    _timer.Change(TimeSpan.FromSeconds(IDP_TOKEN_EXCHANGE_INTERVAL_SECONDS),
                        TimeSpan.FromSeconds(IDP_TOKEN_EXCHANGE_INTERVAL_SECONDS));
                }

            }
        }


        private void SentryBreadcrumb(string message)
        {
            _logger.LogInformation<ContinuousAccessEvaluationService>(message);
            SentrySdk.AddBreadcrumb("ContinuousAccessEvaluationService " + message);
        }

        /// <summary>
        /// Shared by SentryError and SentryException for the lifetime of this instance. A message
        /// whose hash is already stored is still logged locally but is not sent to Sentry again.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<int> _alreadyLogged = new System.Collections.Generic.HashSet<int>();

        private void SentryError(string message)
        {
            _logger.LogError<ContinuousAccessEvaluationService>(message);
            if (_alreadyLogged.Add(message.GetHashCode()))
            {
                SentrySdk.CaptureMessage("ContinuousAccessEvaluationService " + message, SentryLevel.Error);
            }
        }

        private void SentryException(string message, Exception exception)
        {
            _logger.LogError<ContinuousAccessEvaluationService>(message, exception);
            // The key includes the exception's full text, so the same message with a different
            // exception or stack is reported again.
            if (_alreadyLogged.Add($"{message} {exception}".GetHashCode()))
            {
                SentrySdk.CaptureException(exception);
            }
        }
    }
}
