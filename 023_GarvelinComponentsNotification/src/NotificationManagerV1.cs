using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Microservice;
using Garvelin.Components.Notification.DataTransferObjects;
using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Notification
{
    /// <summary>
    /// Keeps one push connection. State moves NotReady → GettingReady → Connecting → Ready, or to Failed. The retry
    /// loops run only while state is GettingReady or Connecting and the app is not Deactivated.
    /// </summary>
    public class NotificationManagerV1 : ITalnotixNotificationManager
    {
        #region Member Variables

        readonly ITaskLauncherService _taskLauncherService;
        readonly IDiscoveryService _discoveryService;
        readonly IOAuthController _authController;
        readonly IAppLifecycleEventsSource _appLifecycle;
        readonly ITalnotixContext _actx;

        State _state;
        IConnectionWrapper _connectionWrapper;
        PushNotificationFactory _factory;
        IToastProvider _toastProvider;

        /// <summary>
        /// Each flag logs only the first failure of a streak and is cleared by the next success.
        /// </summary>
        bool _alreadyLoggedInitFailure;
        bool _alreadyLoggedConnectFailure;

        /// <summary>
        /// Counts the retry loops TryConnect has started; only the latest one may go on.
        /// </summary>
        int _connectLoop;

        public string Tag { get; }
        public bool DebugModule { get; set; }

        private readonly object _stateLock = new object();
        /// <summary>
        /// Limit for one StartAsync attempt. When it expires, the attempt is cancelled and retried
        /// after 2 s.
        /// </summary>
        private readonly int SIGNALR_MAX_CONNECTION_ATTEMPT_TIMEOUT = 15 * 1000;

        public event EventHandler OnAssetAddedToOperation;
        public event EventHandler OnAssetRemovedFromOperation;

        #endregion Member Variables

        #region Constructor(s)

        public NotificationManagerV1(ITalnotixContext actx, IConnectionWrapper connectionWrapper = null, string tag = "NotsMgrV1")
        {
            // A null context throws ArgumentException, not ArgumentNullException.
            _actx = actx ?? throw new ArgumentException();
            Tag = tag;

            // Checked up front because Init and HandlePushNotification need the network and JSON
            // managers.
            _actx.ValidateService<ITalnotixNetworkManager>();
            _actx.ValidateService<ITalnotixJsonManager>();

            _taskLauncherService = _actx.GetService<ITaskLauncherService>(false);
            _discoveryService = _actx.GetService<IDiscoveryService>(false);
            _authController = _actx.GetService<IOAuthController>(false);
            _appLifecycle = _actx.GetService<IAppLifecycleEventsSource>(false);

            _factory = new PushNotificationFactory(_actx, Tag);
            // Tests can inject a wrapper; otherwise a real SignalR wrapper is built.
            _connectionWrapper = connectionWrapper ?? new RealConnectionWrapper(_actx, Tag);
        }

        #endregion Constructor(s)

        #region ITalnotixNotificationManager

        /// <summary>
        /// Invoked whenever the connection state changes
        /// </summary>
        public Action<State> OnStateChange { get; set; }

        /// <summary>
        /// Ensures the notification connection is initialised, see <see cref="State"/>
        /// </summary>
        public void EnsureInit(string userId, string organisationId, string operationId, IToastProvider toastProvider)
        {
            // Throws only when all three ids are blank; one non-blank id is enough.
            if (string.IsNullOrWhiteSpace(userId) && string.IsNullOrWhiteSpace(organisationId) && string.IsNullOrWhiteSpace(operationId))
            {
                throw new ArgumentNullException();
            }

            // Required before connecting, because FireNotification uses it without a null check.
            _toastProvider = toastProvider ?? throw new ArgumentNullException();

            _taskLauncherService.LaunchTask(async () =>
            {
                Init(userId, organisationId, operationId);

                // Init leaves state GettingReady when the network is unreachable, the token is null or an
                // exception was swallowed. It is retried every 2–4 s until state changes or the
                // app is Deactivated.
                while (_state == State.GettingReady && _appLifecycle.CurrentState != AppLifecycleState.Deactivated)
                {
                    // Next(2, 5) yields 2, 3 or 4, so the wait is 2–4 seconds.
                    await Task.Delay(new Random().Next(2, 5) * 1000);
                    Init(userId, organisationId, operationId);
                }
            });
        }

        /// <summary>
        /// Gracefully shuts down the connection, e.g. during device sleep.
        /// </summary>
        public void EnsureShutdown()
        {
            // Unlocked fast path; Shutdown checks again under the lock.
            if (_state == State.NotReady)
            {
                return;
            }

            _taskLauncherService.LaunchAction(Shutdown);
        }

        #endregion ITalnotixNotificationManager

        #region Private Funcs

        /// <summary>
        /// Double-checked lock. Discovery and credentials are awaited synchronously while
        /// _stateLock is held.
        /// </summary>
        private void Init(string userId, string organisationId, string operationId)
        {
            if (CheckActive())
            {
                return; // already running or trying to connect
            }

            lock (_stateLock)
            {
                if (CheckActive())
                {
                    return; // already running or trying to connect
                }

                // ChangeState takes _stateLock again. Monitor locks are re-entrant, so this thread
                // does not block itself.
                if (_state != State.GettingReady)
                {
                    ChangeState(State.GettingReady);
                }

                // When unreachable, state stays GettingReady so the EnsureInit loop tries again.
                if (_actx.GetNetManager().IsReachable())
                {
                    try
                    {
                        string url = _discoveryService.ResolveEndpointUrl(MicroserviceConfig.GarvelinNotificationManager, Endpoints.Inform, CancellationToken.None).GetAwaiter().GetResult();
                        IOAuthCredentials credentials = _authController.GetOAuthCredentials(CancellationToken.None).GetAwaiter().GetResult();

                        //HACK: fix inconsistency with base URL rendered in Identity Server config
                        url = (url ?? "").Replace("inform/inform", "inform");

                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            if (credentials?.AccessToken != null)
                            {
                                if (!_alreadyLoggedInitFailure)
                                {
                                    _actx.Info("Create SignalR connection, url: " + url, Tag);
                                }

                                // Order matters: the connection must exist and state must be
                                // Connecting, because TryConnect returns at once unless state is Connecting.
                                CreateConnection(url, credentials.AccessToken, userId, organisationId, operationId); //NOTE: this creates the SignalR Connection instance
                                ChangeState(State.Connecting);
                                TryConnect();                                                                        //this tries the connection and launches a task which retries
                            }
                            else
                            {
                                // State stays GettingReady, so the EnsureInit loop retries.
                                _actx.Error("GetAuth failed to validate info", Tag);
                            }
                        }
                        else
                        {
                            _actx.Error("no url available", Tag);
                            // Failed ends the EnsureInit loop; only a new EnsureInit call after
                            // Shutdown starts over.
                            ChangeState(State.Failed);
                        }

                        // Cleared after any pass without an exception, even if no url or token was
                        // found.
                        _alreadyLoggedInitFailure = false;
                    }
                    catch (Exception e)
                    {
                        // Only the first exception of a streak is reported; later ones are
                        // swallowed. It is rethrown into the launched task only when
                        // HandleUnexpected returns false.
                        if (!_alreadyLoggedInitFailure)
                        {
                            _alreadyLoggedInitFailure = true;

                            if (!_actx.HandleUnexpected("Init failed (subsequent fails not logged): " + e.Message, tag: Tag))
                            {
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// GettingReady, Failed and NotReady all let Init build a new connection.
        /// </summary>
        private bool CheckActive()
        {
            if (_state == State.Connecting || _state == State.Ready)
            {
                return true;
            }

            return false;
        }

        private void CreateConnection(string url, string token, string userId, string organisationId, string operationId)
        {
            _connectionWrapper.BuildConnection(
                $"{url}?userId={userId}&operationId={operationId}&organisationId={organisationId}",
                () => Task.FromResult(token));

            // Waits 2–4 s, blocking the callback thread, then reconnects only if still Ready. A
            // failed start, or a Shutdown that has already set NotReady, does not reconnect.
            _connectionWrapper.Closed += e =>
            {
                int delay = new Random().Next(2, 5) * 1000;

                _actx.Info($"Connection closed, will attempt to reconnect in {TimeSpan.FromMilliseconds(delay).Seconds} seconds : {e?.Message}", Tag);

                Task.Delay(delay).Wait();

                lock (_stateLock)
                {
                    if (_state == State.Ready)
                    {
                        ChangeState(State.Connecting);
                        TryConnect(); //attempt to restart again, NOTE: TaskLauncherService handles reconnect attempts
                    }
                }

                return Task.CompletedTask;
            };

            _connectionWrapper.On(HubMethods.PushNotification, (Action<string>)HandlePushNotification);
        }

        /// <summary>
        /// Starts one retry loop. It ends when a start succeeds (Ready), state changes, a later
        /// TryConnect starts another loop, or the app is Deactivated.
        /// </summary>
        private void TryConnect()
        {
            if (_state != State.Connecting)
            {
                return;
            }

            int loop = ++_connectLoop;
            _taskLauncherService.LaunchTask(async () =>
            {
                while (loop == _connectLoop && _state == State.Connecting && _appLifecycle.CurrentState != AppLifecycleState.Deactivated)
                {
                    int delay = 0;
                    try
                    {
                        // When unreachable, delay stays 0 and the loop waits the random 2–4 s.
                        if (_actx.GetNetManager().IsReachable())
                        {
                            CancellationTokenSource cts = new CancellationTokenSource();
                            cts.CancelAfter(SIGNALR_MAX_CONNECTION_ATTEMPT_TIMEOUT);
                            await _connectionWrapper.StartAsync(cts.Token);
                            lock (_stateLock)
                            {
                                if (loop == _connectLoop && _state == State.Connecting)
                                {
                                    _actx.Info("Connect OK", Tag);
                                    ChangeState(State.Ready);
                                    _alreadyLoggedConnectFailure = false;
                                }
                            }
                            cts.Dispose();
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Raised when the 15 s limit expires; retry after 2 s.
                        delay = 2000;
                    }
                    catch (Exception e)
                    {
                        // Matched on message text and inner exception type. Host, auth and timeout
                        // failures wait 10 minutes; other errors wait 2–4 s.
                        if (e.Message.Contains("No such host") || e.Message.Contains("Unauthorized") || e.InnerException is System.Security.Authentication.AuthenticationException || e.InnerException is TimeoutException)
                        {
                            delay = 10 * 60 * 1000; // back off for 10 minutes (NOTE: for logging and managing user expectation in the event of 401 or other errors outside of control)
                        }

                        if (!_alreadyLoggedConnectFailure)
                        {
                            _alreadyLoggedConnectFailure = true;
                            _actx.HandleUnexpected("Connect failed (subsequent fails not logged): " + e.Message, tag: Tag);
                        }
                    }

                    // continue to back-off / retry
                    if (_state == State.Connecting)
                    {
                        if (delay == 0)
                        {
                            delay = new Random().Next(2, 5) * 1000;
                        }

                        await Task.Delay(delay);
                    }
                }
            });
        }

        /// <summary>
        /// The listener is invoked after this lock is released. Init, Shutdown and the Closed
        /// handler may still hold _stateLock while it runs.
        /// </summary>
        private void ChangeState(State newState)
        {
            lock (_stateLock)
            {
                _state = newState;
            }

            try
            {
                OnStateChange?.Invoke(newState);
            }
            catch (Exception e)
            {
                // Listener exceptions are rethrown only when HandleUnexpected returns false.
                if (!_actx.HandleUnexpected("ChangeState", e, Tag))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Dispatches on the JSON "NotificationType" field. A null message or unknown type is
        /// logged as an error with the raw text.
        /// </summary>
        private void HandlePushNotification(string message)
        {
            try
            {
                PushNotificationBaseDTO pushNotification = null;

                if (message != null)
                {
                    // NOTE: necessary as _actx.GetJson().DeserializeObject will fail silently on the wrong DTO type
                    switch (_actx.GetJson().GetField("NotificationType", message))
                    {
                        case "AssetAddedToOperation":
                            pushNotification = _actx.GetJson().DeserializeObject<AssetAddedToOperationDTO>(message);
                            break;

                        case "AssetRemovedFromOperation":
                            pushNotification = _actx.GetJson().DeserializeObject<AssetRemovedFromOperationDTO>(message);
                            break;

                        default:
                            pushNotification = null;
                            break;
                    }
                }

                if (pushNotification != null)
                {
                    PushNotificationModelBase model = _factory.BuildModel(pushNotification);
                    FireNotification(model);
                }
                else
                {
                    _actx.Error("Failed to extract PushNotification message: " + message, Tag);
                }
            }
            catch (Exception e)
            {
                if (!_actx.HandleUnexpected(nameof(HandlePushNotification), e, Tag))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Shows a toast, then raises the matching event with the model as sender. Other model
        /// types do nothing.
        /// </summary>
        private void FireNotification(PushNotificationModelBase model)
        {
            if (model is AssetAddedToOperationModel)
            {
                _toastProvider.ShowToastShort($"Asset '{(model as AssetAddedToOperationModel)?.AssetDisplayName}' has been added to your Operation");
                OnAssetAddedToOperation?.Invoke(model, EventArgs.Empty);
            }
            else if (model is AssetRemovedFromOperationModel)
            {
                _toastProvider.ShowToastShort($"Asset '{(model as AssetRemovedFromOperationModel)?.AssetDisplayName}' has been removed from your Operation");
                OnAssetRemovedFromOperation?.Invoke(model, EventArgs.Empty);
            }
        }

        /// <summary>
        /// NotReady also ends the retry loops, which run only in GettingReady or Connecting.
        /// </summary>
        private void Shutdown()
        {
            if (_state == State.NotReady)
            {
                return;
            }

            lock (_stateLock)
            {
                if (_state == State.NotReady)
                {
                    return;
                }

                try
                {
                    // Init sets Failed without building a connection, so there is nothing to stop.
                    if (_state != State.Failed)
                    {
                        DestroyConnection();
                    }

                    ChangeState(State.NotReady);
                }
                catch (Exception e)
                {
                    if (!_actx.HandleUnexpected(nameof(EnsureShutdown), e, Tag))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Blocks until StopAsync finishes. The wrapper then drops its connection, so the next Init
        /// must build a new one. With no connection, the wrapper throws and the error goes to
        /// HandleUnexpected.
        /// </summary>
        private void DestroyConnection()
        {
            Task.Run(async () =>
            {
                try
                {
                    await _connectionWrapper.StopAsync();
                }
                catch (Exception e)
                {
                    if (!_actx.HandleUnexpected("Destroy failed: " + e.Message, tag: Tag))
                    {
                        throw;
                    }
                }
            }).Wait();
        }


        #endregion Private Funcs
    }
}
