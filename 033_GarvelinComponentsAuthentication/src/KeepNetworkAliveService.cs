using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Network;

using System;
using System.Threading.Tasks;
using System.Timers;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Keep network alive service. Resumes from backgroud operation or reconnects
    /// after a period of inactivity.
    /// </summary>
    public class KeepNetworkAliveService : IKeepNetworkAliveService
    {
        #region Constants
        /// <summary>
        /// The update window. Keep at least 15 seconds margin 
        /// to ensure that the network is updated 
        /// before the token expires.
        /// </summary>
        private static readonly TimeSpan s_UpdateWindow = TimeSpan.FromSeconds(15.0);

        /// <summary>
        /// The minimum interval. Ensure that the minimum interval
        /// is not lower than 1 minute.
        /// </summary>
        private static readonly TimeSpan s_MinimumInterval = TimeSpan.FromMinutes(1.0);

        /// <summary>
        /// The maximum interval. Ensure that the maximum interval is
        /// not larger than 5 minutes. This guarantees an update every
        /// 5 minutes, with the assumption that the use of WIMS is gonna be
        /// mostly episodic.
        /// </summary>
        private static readonly TimeSpan s_MaximumInterval = TimeSpan.FromMinutes(5.0);
        #endregion
        #region Private members
        /// <summary>
        /// The o authentication controller.
        /// </summary>
        private readonly IOAuthController _oAuthController;
        /// <summary>
        /// The network status service.
        /// </summary>
        private readonly INetworkStatusService _networkStatusService;
        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ITalnotixLogManager _logger;

        /// <summary>
        /// The timer.
        /// </summary>
        private readonly Timer _timer;

        /// <summary>
        /// Whether the user has been informed that unsafe timers are being used.
        /// </summary>
        private bool _hasBeenWarnedAboutShortTimer = false;
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the error handler.
        /// </summary>
        /// <value>The on error handler init.</value>
        public Action<Exception> OnError { get; set; }

        /// <summary>
        /// Gets or sets the warning handler.
        /// </summary>
        /// <value>The on warning.</value>
        public Action<string> OnWarning { get; set; }

        /// <summary>
        /// Gets or sets the on message.
        /// </summary>
        /// <value>The on message.</value>
        public Action<string> OnMessage { get; set; }

        /// <summary>
        /// Gets or sets the on logout handler.
        /// </summary>
        /// <value>The on logout.</value>
        public Func<Task> OnLogout { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the credentials refresh timer should continue after OnError event.
        /// </summary>
        /// <value><c>true</c> if resume on error; otherwise, <c>false</c>.</value>
        public bool ResumeOnError { get; set; }

        /// <summary>
        /// Gets the interval when credentials are refreshed. There is no need to set this manually as it it recalculated 
        /// on each iteration when token refresh is requested.
        /// </summary>
        /// <value>The interval.</value>
        public TimeSpan Interval { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates keep network alive service.
        /// </summary>
        /// <param name="oAuthController">Registered OAuth controller</param>
        /// <param name="networkStatusService">Detect network availability.</param>
        /// <param name="interval">Initial refresh interval.</param>
        /// <param name="logger">TALNOTIX logger.</param>
        public KeepNetworkAliveService(IOAuthController oAuthController,
            INetworkStatusService networkStatusService,
            TimeSpan interval, ITalnotixLogManager logger)
        {
            _oAuthController = oAuthController;
            _networkStatusService = networkStatusService;
            _logger = logger;
            Interval = interval;
            // AutoReset is off, so the timer fires once per Start and each handler run decides
            // whether to start it again.
            _timer = new Timer(interval.TotalMilliseconds)
            {
                AutoReset = false,
                Enabled = false
            };
            // Elapsed runs on a thread pool thread, not the UI thread.
            _timer.Elapsed += TimerOnElapsed;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Start network keep alive service (must be called from the UI thread).
        /// </summary>
        public void Start()
        {
            _logger?.LogDebug(this, "KNAS starting timer", null, nameof(Start));
            _timer.Start();
        }

        /// <summary>
        /// Stop network keep alive service.
        /// </summary>
        public void Stop()
        {
            _logger?.LogDebug(this, "KNAS stopping timer", null, nameof(Stop));
            _timer.Stop();
        }

        /// <summary>
        /// Releases all resources used by this <see cref="T:Garvelin.Components.Authentication.KeepNetworkAliveService"/> object.
        /// </summary>
        public void Dispose()
        {
            // Stopped first so no new Elapsed runs begin while the handlers are being cleared.
            Stop();
            OnError = null;
            OnLogout = null;
            OnWarning = null;
            OnMessage = null;
            _timer.Elapsed -= TimerOnElapsed;
            _timer.Dispose();
        }
        #endregion

        #region Private methods
        #region Event handlers
        /// <summary>
        /// Ons the elapsed. Refresh token
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private async void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // While offline no refresh is attempted and the timer just restarts with the same
                // interval.
                if (_networkStatusService.IsConnected)
                {
                    _logger?.LogDebug(this, "TimerOnElapsed", null, nameof(TimerOnElapsed));
                    // This will internally refresh token (using refresh token grant) when necessary
                    IOAuthCredentials result = await _oAuthController.GetOAuthCredentials(System.Threading.CancellationToken.None, true);
                    // Report error before previous logout
                    if (result == null || result.AccessToken == null)
                    {
                        // The timer is not restarted on this path, so the service stays idle until
                        // Start is called again.
                        OnMessage?.Invoke("KeepAliveService: credential refresh failed");
                        // Logout and exit (prior to logout test)
                        if (OnLogout != null)
                            await OnLogout();

                        return;
                    }
                    // refresh timer interval
                    TimeSpan interval = result.AccessTokenLifespan - s_UpdateWindow;
                    if (interval > s_MaximumInterval)
                        interval = s_MaximumInterval;
                    // Too short an interval never reaches the timer, so it keeps the last accepted
                    // value.
                    if (interval >= s_MinimumInterval)
                    {
                        if (Interval != interval)
                            OnMessage?.Invoke($"KeepAliveService: Interval reset to ({interval})");
                        Interval = interval;
                        _timer.Interval = interval.TotalMilliseconds;
                    }
                    else if (!_hasBeenWarnedAboutShortTimer)
                    {
                        // Warned once for the life of the instance, even if short lifespans keep
                        // coming.
                        _hasBeenWarnedAboutShortTimer = true;
                        OnWarning?.Invoke($"KeepAliveService: Interval is too short {interval}, stays at {Interval}, AccessTokenLifespan was {result.AccessTokenLifespan}");
                    }
                }
                // Re-start timer for the next update
                _logger?.LogDebug(this, "KNAS starting timer", null, nameof(TimerOnElapsed));
                // Restarted after a success and after being offline, but not after a failed
                // refresh.
                _timer.Start();
            }
            catch (AuthenticationException aex)
            {
                // Errors are caught here because an async void handler would otherwise take down
                // the process.
                OnError?.Invoke(aex);
                // OnError may set ResumeOnError to true in order to resume network keep alive service
                if (ResumeOnError)
                    _timer.Start();
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
                // OnError may set ResumeOnError to true in order to resume network keep alive service
                if (ResumeOnError)
                    _timer.Start();
            }
        }
        #endregion
        #endregion

    }
}
