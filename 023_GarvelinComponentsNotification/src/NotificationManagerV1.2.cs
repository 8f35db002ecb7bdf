/*
 * Keeps one SignalR push notification connection alive for a user, organisation and operation, and
 * turns its messages into toasts and events. EnsureInit starts a background loop that calls Init
 * again every 2 to 4 seconds while the state is CONNECTING. Init gets the address and token
 * through discovery, builds the connection, moves to ACTIVE and hands off to TryConnect, whose own
 * loop retries StartAsync until the state is CONNECTED. When the connection closes, the manager
 * drops back to ACTIVE and reconnects. EnsureShutdown stops the connection and leaves the state at
 * SHUTDOWN. Every write to _state goes through ChangeState, and the loops read _state to decide
 * whether to continue.
 */
using Renmeza.ServiceInterface;
using Renmeza.ServiceInterface.NotificationManager;
using OBBETIX.Standard.RESTServices.Extensions;
using Garvelin.Components.Common;
using Garvelin.Components.Notification.DataTransferObjects;
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Notification
{
    public class NotificationManagerV1 : ITalnotixNotificationManager
    {
        public string Tag { get; }
        public bool DebugModule { get; set; } = false;

        /// <summary>
        /// This is a Monitor lock, so ChangeState can take it again while Init, TryConnect, the
        /// Closed handler or Shutdown already hold it.
        /// </summary>
        private readonly object _stateLock = new object();
        private readonly ITalnotixContext _actx;

        /// <summary>
        /// Written only under _stateLock, but read without it by the loop conditions and the
        /// early-exit checks.
        /// </summary>
        private State _state;
        private IConnectionWrapper _connectionWrapper;
        private PushNotificationFactory _factory;
        private IToastProvider _toastProvider;
        /// <summary>
        /// Set once an Init failure has been reported, so the EnsureInit retry loop reports it only
        /// once; cleared after any Init pass that throws nothing.
        /// </summary>
        private bool _alreadyLoggedInitFailure = false;
        /// <summary>
        /// Does the same for StartAsync failures in TryConnect, but is cleared only when a connect
        /// succeeds.
        /// </summary>
        private bool _alreadyLoggedConnectFailure = false;
        /// <summary>
        /// Counts the retry loops TryConnect has started; only the latest one may go on.
        /// </summary>
        private int _connectLoop;

        /// <summary>
        /// A null context throws ArgumentException. A null connectionWrapper selects
        /// RealConnectionWrapper, so any other IConnectionWrapper can be supplied instead.
        /// </summary>
        public NotificationManagerV1(ITalnotixContext actx, IConnectionWrapper connectionWrapper = null, string tag = "NotsMgrV1")
        {
            _actx = actx ?? throw new ArgumentException();
            Tag = tag;
            // Validate services - we show log as these are key.
            _actx.ValidateService<Talnotix.Core.ITalnotixNetworkManager>();
            _actx.ValidateService<Talnotix.Core.ITalnotixJsonManager>();
            _actx.ValidateService<ITalnotixDiscoveryManager>();
            _factory = new PushNotificationFactory(_actx, Tag);
            _connectionWrapper = connectionWrapper ?? new RealConnectionWrapper(_actx, Tag);
        }

        /// <summary>
        /// Both events are raised with the built model as sender and EventArgs.Empty, after the
        /// matching toast has been shown.
        /// </summary>
        public event EventHandler OnAssetAddedToOperation;
        public event EventHandler OnAssetRemovedFromOperation;

        /// <summary>
        /// Called with each new state after it is stored, on whichever thread changed it, and
        /// sometimes while _stateLock is held.
        /// </summary>
        public Action<State> OnStateChange { get; set; }

        /// <summary>
        /// Throws only when all three ids are blank (one or two may be empty) or when toastProvider
        /// is null. Otherwise it returns at once and the work runs on a pool thread.
        /// </summary>
        public void EnsureInit(string userId, string organisationId, string operationId, IToastProvider toastProvider)
        {
            if (string.IsNullOrWhiteSpace(userId) && string.IsNullOrWhiteSpace(organisationId) && string.IsNullOrWhiteSpace(operationId))
            {
                throw new ArgumentNullException();
            }
            _toastProvider = toastProvider ?? throw new ArgumentNullException();
            Task.Run(() =>
            {
                Init(userId, organisationId, operationId);
                // The loop continues only while Init leaves the state at CONNECTING: the network
                // is unreachable, the token is missing, or Init threw and the error was swallowed.
                // ACTIVE, NOT_SUPPORTED or SHUTDOWN end the loop.
                while ((_state == State.CONNECTING) && !_actx.IsTerminating)
                {
                    // Next(2, 5) excludes its upper bound, so the pause is 2000, 3000 or 4000 ms.
                    Task.Delay(new Random().Next(2, 5) * 1000).Wait();
                    Init(userId, organisationId, operationId);
                }
            });
        }

        public void EnsureShutdown()
        {
            // Read without the lock; Shutdown checks again under it.
            if (_state == State.SHUTDOWN)
            {
                return; // nothing to do
            }
            // Runs on a pool thread, so this returns before the connection has stopped.
            Task.Run(() =>
            {
                Shutdown();
            });
        }

        private void Init(string userId, string organisationId, string operationId)
        {
            // A check without the lock, so repeated EnsureInit calls on a running manager return
            // quickly.
            if (CheckActive())
            {
                return; // already active - exit early
            }

            lock (_stateLock)
            {
                // check active again inside lock
                if (CheckActive())
                {
                    return; // already active - exit early
                }

                // Avoids raising OnStateChange again on each retry pass that is already
                // CONNECTING.
                if (_state != State.CONNECTING)
                {
                    ChangeState(State.CONNECTING);
                }

                // When unreachable, nothing else happens and the state stays CONNECTING, so the
                // EnsureInit loop tries again.
                if (_actx.GetNetManager().IsReachable())
                {
                    try
                    {
                        var auth = _actx.GetDiscoveryManager().GetAuth();
                        var url = _actx.GetDiscoveryManager().GetAddress(TalnotixDiscoveryKey.GarvelinNotificationManager, Endpoints.Inform);
                        // Sanitize URL, as discovery returns incorrect /inform/inform endpoint
                        url = (url ?? "").Replace("inform/inform", "inform");

                        // Because of the ?? "" above, a null address arrives here as empty and
                        // goes to NOT_SUPPORTED, which ends the EnsureInit loop.
                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            if ((auth != null) && !string.IsNullOrWhiteSpace(auth.BearerToken))
                            {
                                if (!_alreadyLoggedInitFailure)
                                {
                                    _actx.Info("Create SignalR connection, url: " + url, Tag);
                                }
                                CreateConnection(url, auth, userId, organisationId, operationId);
                                // ACTIVE must be set before TryConnect, which returns at once in
                                // any other state; ACTIVE also makes later Init calls exit through
                                // CheckActive.
                                ChangeState(State.ACTIVE);
                                TryConnect();
                            }
                            else
                            {
                                // The state stays CONNECTING, so this pass is retried and the
                                // error is logged again each time.
                                _actx.Error("GetAuth failed to validate info", Tag);
                            }
                        }
                        else
                        {
                            _actx.Error("no url available", Tag);
                            ChangeState(State.NOT_SUPPORTED);
                        }
                        // Reached by every pass that did not throw, including the missing-token
                        // and no-url paths.
                        _alreadyLoggedInitFailure = false;
                    }
                    catch (Exception e)
                    {
                        // While the flag is set, later failures are swallowed without logging. If
                        // HandleUnexpected returns false, the exception is rethrown, which faults
                        // the EnsureInit task and ends its loop.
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
        /// ACTIVE means a connection is built and TryConnect is trying to start it; CONNECTED means
        /// it has started.
        /// </summary>
        private bool CheckActive()
        {
            if (_state == State.ACTIVE || _state == State.CONNECTED)
            {
                return true;
            }
            return false;
        }

        private void CreateConnection(string url, Talnotix.Core.TalnotixAuthHolder auth, string userId, string organisationId, string operationId)
        {
            // With a url of X/inform and ids u1, o1 and g1, this builds
            // X/inform?userId=u1&operationId=o1&organisationId=g1. The token provider reads
            // BearerToken from the auth object fetched in Init.
            _connectionWrapper.BuildConnection(url + "?userId=" + userId + "&operationId=" + operationId + "&organisationId=" + organisationId, () => Task.FromResult(auth.BearerToken));

            // Blocks its thread for 2 to 4 seconds before checking the state. Only a manager that
            // is CONNECTED goes back to ACTIVE and starts a fresh TryConnect loop; any other
            // state, such as SHUTDOWN, leaves the connection closed.
            _connectionWrapper.Closed += (e) =>
            {
                _actx.Info("Connection closed, will reconnect: " + e?.Message, Tag);
                // Delay over 2-5 seconds to avoid a potential burst.
                Task.Delay(new Random().Next(2, 5) * 1000).Wait();
                lock (_stateLock)
                {
                    if (_state == State.CONNECTED)
                    {
                        ChangeState(State.ACTIVE);
                        TryConnect();
                    }
                }
                return Task.CompletedTask;
            };

            // Every message on the PushNotification hub method reaches HandlePushNotification as a
            // raw JSON string.
            _connectionWrapper.On<string>(HubMethods.PushNotification, HandlePushNotification);
        }

        /// <summary>
        /// Starts a background loop that retries StartAsync until connected, shut down, a later
        /// TryConnect starts another loop or the context terminates.
        /// </summary>
        private void TryConnect()
        {
            if (_state != State.ACTIVE)
            {
                return; // hold up, state has been changed since we asked to run this method
            }

            // An older loop sees loop != _connectLoop, either at its while condition or under the
            // lock after StartAsync, and stops without changing state.
            var loop = ++_connectLoop;
            Task.Run(async () =>
            {
                // Once the state is CONNECTED the condition fails and the loop ends; reconnects
                // come from the Closed handler.
                while ((loop == _connectLoop) && (_state == State.ACTIVE) && !_actx.IsTerminating)
                {
                    var delay = 0;
                    try
                    {
                        // When unreachable, this pass only waits.
                        if (_actx.GetNetManager().IsReachable())
                        {
                            await _connectionWrapper.StartAsync();
                            lock (_stateLock)
                            {
                                // Rechecked under the lock because Shutdown or a newer loop may
                                // have changed things while StartAsync was awaited.
                                if ((loop == _connectLoop) && (_state == State.ACTIVE))
                                {
                                    _actx.Info("Connect OK", Tag);
                                    ChangeState(State.CONNECTED);
                                    _alreadyLoggedConnectFailure = false;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Matched on message text or the inner exception type; host lookup,
                        // authorization and TLS authentication failures wait 600000 ms instead of
                        // 2 to 4 seconds.
                        if (e.Message.Contains("No such host") || e.Message.Contains("Unauthorized") || e.InnerException is System.Security.Authentication.AuthenticationException)
                        {
                            delay = 600000; // 10 mins
                        }

                        if (!_alreadyLoggedConnectFailure)
                        {
                            _alreadyLoggedConnectFailure = true;
                            // The return value is ignored here, so connect failures are never
                            // rethrown and the loop keeps going.
                            _actx.HandleUnexpected("Connect failed (subsequent fails not logged): " + e.Message, tag: Tag);
                        }
                    }

                    // don't add wait to delay if no longer in correct state!
                    if (_state == State.ACTIVE)
                    {
                        // make sure delay is set, if no special case caused it.
                        if (delay == 0)
                        {
                            delay = new Random().Next(2, 5) * 1000;
                        }
                        // Delay over 2-5 seconds to avoid a potential burst.
                        await Task.Delay(delay);
                    }
                }
            });
        }

        /// <summary>
        /// Stores the state under the lock, then calls OnStateChange after releasing this method's
        /// own lock; callers that hold _stateLock still hold it during the callback. A callback
        /// exception goes to HandleUnexpected and is rethrown only when that returns false.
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
                if (!_actx.HandleUnexpected("ChangeState", e, Tag))
                {
                    throw;
                }
            }
        }

        private void HandlePushNotification(string message)
        {
            try
            {
                PushNotificationBaseDTO dto = null;

                // A null message, or a NotificationType other than the two handled below, leaves
                // dto null and is logged as an error, not thrown.
                if (message != null)
                {
                    switch (_actx.GetJson().GetField("NotificationType", message))
                    {
                        case "AssetAddedToOperation":
                            dto = _actx.GetJson().DeserializeObject<AssetAddedToOperationDTO>(message);
                            break;
                        case "AssetRemovedFromOperation":
                            dto = _actx.GetJson().DeserializeObject<AssetRemovedFromOperationDTO>(message);
                            break;
                    }
                }

                if (dto != null)
                {
                    // BuildModel copies the DTO into the model subtype that FireNotification
                    // matches on.
                    var model = _factory.BuildModel(dto);
                    FireNotification(model);
                }
                else
                {
                    _actx.Error("Failed to extract PushNotification message: " + message, Tag);
                }
            }
            catch (Exception e)
            {
                if (!_actx.HandleUnexpected("HandlePushNotification", e, Tag))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Other model types are ignored. _toastProvider is set by EnsureInit before Init builds
        /// the connection, so it is present when messages arrive.
        /// </summary>
        private void FireNotification(PushNotificationModelBase model)
        {
            if (model is AssetAddedToOperationModel aatom)
            {
                _toastProvider.ShowToastShort("Asset '" + aatom.AssetDisplayName + "' has been added to your Operation");
                OnAssetAddedToOperation?.Invoke(model, EventArgs.Empty);
            }

            else if (model is AssetRemovedFromOperationModel arfom)
            {
                _toastProvider.ShowToastShort("Asset '" + arfom.AssetDisplayName + "' has been removed from your Operation");
                OnAssetRemovedFromOperation?.Invoke(model, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Double-checked like Init: one test without the lock, then another inside it, so two
        /// concurrent calls shut down only once.
        /// </summary>
        private void Shutdown()
        {
            // early exit if hard rule
            if (_state == State.SHUTDOWN)
            {
                return;
            }

            lock (_stateLock)
            {
                // check inside again
                if (_state == State.SHUTDOWN)
                {
                    return;
                }
                try
                {
                    // NOT_SUPPORTED means Init never built a connection, so there is nothing to
                    // stop.
                    if (_state != State.NOT_SUPPORTED)
                    {
                        DestroyConnection();
                    }
                    // Comes after DestroyConnection, so if stopping throws, the state is not set
                    // to SHUTDOWN.
                    ChangeState(State.SHUTDOWN);
                }
                catch (Exception e)
                {
                    if (!_actx.HandleUnexpected("EnsureShutdown", e, Tag))
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the caller, which holds _stateLock, until StopAsync finishes. A rethrown
        /// exception comes out of Wait as an AggregateException and reaches the catch in Shutdown.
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
    }
}
