/*
 * Keeps the app's registry of other users and trackers, keyed by user id, and feeds it from two
 * sources: live position packets from the location updater, and user and group details fetched
 * asynchronously from the cloud service. Position updates go through UpdatePeer, while names,
 * aliases, icons and PI status arrive through UserDetailsTimerElapsed and RefreshPeerDetails and
 * are merged by ApplyPeerDetails. All of these share one lock on the instance and one rising
 * version counter, so a late response can be told apart from a newer local change, a refresh or a
 * clear. Setup must run before positions are sent or detail lookups can be scheduled, because it
 * creates the updater and the timer that drives the lookups.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Network;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.iOS.Core;
using Garvelin.iOS.MapEngine;
using Garvelin.ThunderCloud.Client;

namespace Garvelin.Core
{
  public class PeerTracker : IPeerLocationUpdateReceiver
    {
        /// <summary>
        /// Created during static initialisation, before Setup has run; until then the updater and
        /// the timer are null.
        /// </summary>
        public static readonly PeerTracker Instance = new PeerTracker();

        /// <summary>
        /// Every tracked peer by user id, including placeholders and obsolete peers; read and
        /// written under lock(this).
        /// </summary>
        private readonly IDictionary<int, TrackedPeerInfo> _trackedPeers;
        private readonly IThunderCloudService _thunderCloudService;
        private readonly INetworkStatusService _networkStatusService;

        /// <summary>
        /// Created in Setup; the connection methods near the end of the class do nothing while it
        /// is null.
        /// </summary>
        private PeerLocationUpdater _peerLocationUpdater;

        private IOneShotTimer _userDetailsTimer;
        /// <summary>
        /// Starts five seconds in the past, so the first position fix is sent whenever the
        /// configured minimum interval is under five seconds.
        /// </summary>
        private DateTime _lastUpdated = DateTime.Now.AddSeconds(-5);
        /// <summary>
        /// User ids waiting for a details lookup, with no duplicates. This list has its own lock,
        /// and when both locks are needed lock(this) is always taken first.
        /// </summary>
        private readonly List<int> _userDetailsIdList = new List<int>();
        /// <summary>
        /// Version of the last accepted identity change for each user id. A details response with
        /// an older version must not overwrite it.
        /// </summary>
        private readonly Dictionary<int, long> _peerIdentityVersions = new Dictionary<int, long>();
        /// <summary>
        /// Counter shared by every identity operation. Each clear, refresh, detail batch, alias
        /// change, PI change or removal takes the next value.
        /// </summary>
        private long _identityVersion;
        /// <summary>
        /// Value of the counter at the last ClearPeers call. Any response stamped before it is
        /// dropped.
        /// </summary>
        private long _clearVersion;
        /// <summary>
        /// Version of the newest RefreshPeerDetails call. Detail results from older batches are
        /// ignored once a refresh has started.
        /// </summary>
        private long _refreshVersion;
        /// <summary>
        /// Set when a group snapshot is wanted but could not start yet. The timer callback starts
        /// it later.
        /// </summary>
        private bool _groupSnapshotPending;
        private bool _groupSnapshotInProgress;
        /// <summary>
        /// Replaced as a whole, never changed in place, so a clone taken under the lock stays
        /// consistent.
        /// </summary>
        private int[] _groupMemberIds = new int[0];

        public int[] GetGroupMemberIdsSnapshot()
        {
            lock (this)
            {
                // Returns a copy, so callers cannot change the stored array.
                return (int[])_groupMemberIds.Clone();
            }
        }

        public byte TrackingColourIndex { get; set; }

        public event EventHandler<EventArgs<TrackedPeerInfo>> LocationsUpdated;
        public event EventHandler<EventArgs<TrackedPeerInfo>> PeerWasAdded;
        public event EventHandler<EventArgs<TrackedPeerInfo>> PeerWasRemoved;
        public event EventHandler<EventArgs<TrackedPeerInfo>> PeerConnecting;
        public event EventHandler ConnectionRefused;
        public event EventHandler<EventArgs<TrackedPeerInfo>> PeerProtectedStatusChanged;
        public event EventHandler<EventArgs<TrackedPeerInfo>> PeerAliasChanged;
        public event EventHandler<EventArgs<int[]>> GroupMembershipRefreshed;

        private PeerTracker()
        {
            _thunderCloudService = UIContext.Actx.GetService<IThunderCloudService>(false);
            _networkStatusService = UIContext.Actx.GetService<INetworkStatusService>(false);
            _trackedPeers = new Dictionary<int, TrackedPeerInfo>();

            // Lets message text show names: the user's own id is resolved from settings, and any
            // other id from its tracked peer. An unknown id gives null.
            TextMessage.IdentityNameResolver = id =>
            {
                if (id == SettingsManager.ThunderCloudUserId)
                {
                    return SettingsManager.ThunderCloudAliasWithUsername;
                }

                return GetPeer(id)?.AliasWithUsername;
            };

            TextMessage.IdentityShortNameResolver = id =>
            {
                if (id == SettingsManager.ThunderCloudUserId)
                {
                    return SettingsManager.ThunderCloudAliasOrUsername;
                }

                return GetPeer(id)?.AliasOrUsername;
            };
        }

        public void Setup(CurrentLocationManager currentLocationManager, int thunderCloudUserId, byte trackingColourIndex, bool enableTracking)
        {
            // The tracker passes itself as the receiver, so incoming positions come back through
            // PeerLocationUpdated.
            _peerLocationUpdater = new PeerLocationUpdater(SettingsManager.LiveServicesServerIp, SettingsManager.PeerTrackingPort, SettingsManager.UseSsl, this, thunderCloudUserId);
            _peerLocationUpdater.ConnectionRefused += _peerLocationUpdater_ConnectionRefused;
            currentLocationManager.LocationChanged += UpdateCurrentLocation;

            TrackingColourIndex = trackingColourIndex;

            // One-shot timer whose callback drains the queue of pending detail lookups;
            // QueueForUserDetails re-arms it each time an id is added.
            _userDetailsTimer = new OneShotTimer(2000, UserDetailsTimerElapsed, "GetUserDetails");

            // The group's members and their details, asked for once here; a lookup that fails is
            // retried on the timer.
            RefreshPeerDetails();
        }

        /// <summary>
        /// Sends the user's own position, throttled. A minimum interval of 999 or more turns
        /// sending off. Otherwise a fix is sent only when more than that many seconds have passed
        /// since the last send. For example, with an interval of 3 and a send at 10:00:00, a fix at
        /// 10:00:02 is skipped and one at 10:00:04 is sent.
        /// </summary>
        private void UpdateCurrentLocation(object sender, LocationChangedEventArgs args)
        {
            if (SettingsManager.TransmitCurrentLocationMinimumInterval < 999)
            {
                if ((DateTime.Now - _lastUpdated).TotalSeconds > SettingsManager.TransmitCurrentLocationMinimumInterval)
                {
                    _peerLocationUpdater.UpdateCurrentLocation(
                        args.Location.Coordinate.Latitude,
                        args.Location.Coordinate.Longitude,
                        (ushort)args.Location.Altitude,
                        (float)args.Location.Course,
                        (float)args.Location.Speed,
                        TrackingColourIndex);

                    _lastUpdated = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Turns the updater off before passing the event on, so a refused connection stops further
        /// sends until something enables the updater again.
        /// </summary>
        private void _peerLocationUpdater_ConnectionRefused(object sender, EventArgs e)
        {
            if (_peerLocationUpdater != null)
            {
                _peerLocationUpdater.Enabled = false;
            }
            
            if (ConnectionRefused != null)
            {
                ConnectionRefused(this, e);
            }
        }

        /// <summary>
        /// Update a peer. This will add one if she doesn't exist
        /// </summary>
        /// <param name="id"></param>
        /// <param name="location"></param>
        /// <param name="heading"></param>
        /// <param name="speedMetresPerSecond"></param>
        /// <param name="username"></param>
        /// <param name="colourIndex"></param>
        public TrackedPeerInfo UpdatePeer(int id, Components.Common.Location location, float heading, float speedMetresPerSecond, string username, string alias, int colourIndex, TrackedPeerType peerType = TrackedPeerType.Panda)
        {
            // The events are raised after the lock is released, so these hold what the locked
            // section decided.
            TrackedPeerInfo addedPeer = null;
            TrackedPeerInfo updatedPeer;
            bool resurrected = false;
            
            lock (this)
            {
                // Is the peer known?
                if (!_trackedPeers.ContainsKey(id))
                {
                    // Chooses the concrete peer class only when the id is first seen; later calls
                    // with a different peerType keep the existing object.
                    if (peerType == TrackedPeerType.GarvelinTracker)
                    {
                        _trackedPeers.Add(id, addedPeer = new GarvelinTrackerPeerInfo(id));
                    }
                    else if (peerType == TrackedPeerType.SierraTracker)
                    {
                        _trackedPeers.Add(id, addedPeer = new SierraTrackerPeerInfo(id));
                    }
                    else if (peerType == TrackedPeerType.RSVideo)
                    {
                        _trackedPeers.Add(id, addedPeer = new RSTrackedPeerInfo(id));
                    }
                    else
                    {
                        _trackedPeers.Add(id, addedPeer = new TrackedPeerInfo(id));
                    }

                    // If the caller gives no username, the peer is queued for a details lookup;
                    // ids outside the accepted range are dropped there.
                    if (!string.IsNullOrEmpty(username))
                    {
                        _trackedPeers[id].Username = username;
                        _trackedPeers[id].Alias = alias;
                    }
                    else
                    {
                        // New user received by a tracker update. For something like the garvelin tracker, the trackerPi
                        // for the tracker is returned with a serial number
                        QueueForUserDetails(id);
                    }

                    // Tracker classes also get a display name. It is looked up by the username
                    // passed in, and the callback keeps the name of the first tracker returned. A
                    // null or empty result leaves the name unset.
                    if (addedPeer is TrackerTrackedPeerInfo)
                    {
                        TrackerTrackedPeerInfo ttpi = addedPeer as TrackerTrackedPeerInfo;

                        if (string.IsNullOrEmpty(ttpi.DisplayName))
                        {
                            _thunderCloudService.GetTrackerDetailsAsync(
                                new string[] { username },
                                delegate (TrackerInfoList til)
                                {
                                    if (til == null || til.Trackers == null)
                                    {
                                        return;
                                    }

                                    if (til.Trackers.Count > 0)
                                    {
                                        ttpi.DisplayName = til.Trackers[0].Name;
                                    }
                                });
                        }
                    }
                }
                else if (_trackedPeers[id].IsObsolete && location != null)
                {
                    resurrected = true;
                }

                updatedPeer = _trackedPeers[id];

                updatedPeer.UpdateLocation(
                    location,
                    heading,
                    speedMetresPerSecond,
                    colourIndex);
            }

            if (addedPeer != null && PeerWasAdded != null)
            {
                PeerWasAdded(this,
                                new EventArgs<TrackedPeerInfo>(addedPeer));
            }

            if (resurrected && PeerConnecting != null)
            {
                PeerConnecting(this,
                                new EventArgs<TrackedPeerInfo>(updatedPeer));
            }

            return updatedPeer;
        }

        /// <summary>
        /// Adds placeholder peers for ids that are not yet tracked and queues each one for details.
        /// Placeholders are kept out of GetSnapshot and RemoveExpiredPeers until real details turn
        /// them into normal peers. A null list, ids outside 1 to 199999999, and ids already tracked
        /// are skipped.
        /// </summary>
        public void EnsurePeerIdentities(IEnumerable<int> userIds)
        {
            if (userIds == null)
            {
                return;
            }

            lock (this)
            {
                foreach (int userId in userIds)
                {
                    if (userId <= 0 || userId >= 200000000 || _trackedPeers.ContainsKey(userId))
                    {
                        continue;
                    }

                    _trackedPeers.Add(userId, new TrackedPeerInfo(userId)
                    {
                        IsPlaceholder = true
                    });
                    QueueForUserDetails(userId);
                }
            }
        }

        private void QueueForUserDetails(int id)
        {
            // Queue the user id to retrieve details on the next timer tick
            if (id <= 0 || id >= 200000000)
            {
                return;
            }

            // Every new id restarts the timer, so ids queued close together are sent in one batch
            // when it finally fires.
            lock (_userDetailsIdList)
            {
                if (!_userDetailsIdList.Contains(id))
                {
                    _userDetailsIdList.Add(id);
                }

                _userDetailsTimer?.Reset();
            }
        }

        /// <summary>
        /// Timer callback that does the lookups. While offline it only re-arms the timer and keeps
        /// the queue. When online it first starts any pending group snapshot, which can itself
        /// queue peers. It then takes a new version, empties the queue and asks for details of that
        /// batch.
        /// </summary>
        private void UserDetailsTimerElapsed()
        {
            if (!_networkStatusService.IsConnected)
            {
                _userDetailsTimer?.Reset();
                return;
            }

            bool startGroupSnapshot;
            lock (this)
            {
                startGroupSnapshot = _groupSnapshotPending && !_groupSnapshotInProgress;
            }

            if (startGroupSnapshot)
            {
                RefreshPeerDetails();
            }

            long version;
            int[] ids;
            lock (this)
            {
                // The version is taken together with draining the queue, so any local change made
                // after this point stamps a higher version and wins over this batch's results.
                version = ++_identityVersion;
                lock (_userDetailsIdList)
                {
                    ids = _userDetailsIdList.ToArray();
                    _userDetailsIdList.Clear();
                }
            }

            if (ids.Length == 0)
            {
                return;
            }

            _thunderCloudService.GetUserDetailsAsync(
                ids, result =>
                {
                    if (result == null || result.HasConnectionError)
                    {
                        Logging.Instance.LogError("PeerTracker UserDetails refresh will retry: " +
                                                  (result?.ErrorMessage ?? "No response"));

                        // On a connection error the batch is queued again, unless ClearPeers ran
                        // after the batch was taken. Ids removed from tracking in the meantime are
                        // left out.
                        lock (this)
                        {
                            if (version < _clearVersion)
                            {
                                return;
                            }

                            foreach (int userId in ids)
                            {
                                if (_trackedPeers.ContainsKey(userId))
                                {
                                    QueueForUserDetails(userId);
                                }
                            }
                        }

                        _userDetailsTimer?.Reset();
                        return;
                    }

                    // Any other error, or a missing user list, is only logged, and those ids are
                    // not queued again.
                    if (result.HasError || result.Data?.Users == null)
                    {
                        Logging.Instance.LogError("PeerTracker UserDetails refresh failed: " +
                                                  (result.ErrorMessage ?? "Missing users"));
                        return;
                    }

                    if (result.Data.Users.Count > 0)
                    {
                        foreach (PeerUserInfo info in result.Data.Users)
                        {
                            if (string.IsNullOrEmpty(info.Error))
                            {
                                // Entries go through ApplyPeerDetails, which drops them if a newer
                                // change or a newer refresh exists. For example, if this batch has
                                // version 11 and SetAlias stamped the peer with 12, this entry
                                // does not overwrite the alias.
                                ApplyPeerDetails(info, version, "UserDetails");
                            }
                            else
                            {
                                Logging.Instance.LogError($"PeerTracker UserDetails failed for UserId={info.Id}: {info.Error}");
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Expired peers are collected under the lock and removed afterwards, because RemovePeer
        /// raises an event and takes the lock itself. Placeholders are never expired here.
        /// </summary>
        public void RemoveExpiredPeers()
        {
            // Remove any peers too long since we had an update
            List<TrackedPeerInfo> expiredPeers = new List<TrackedPeerInfo>();

            lock (this)
            {
                foreach (TrackedPeerInfo tpi in _trackedPeers.Values)
                {
                    if (tpi.IsDead && !tpi.IsPlaceholder)
                    {
                        expiredPeers.Add(tpi);
                    }
                }
            }
            foreach (TrackedPeerInfo tpi in expiredPeers)
            {
                // Remove the peer
                RemovePeer(tpi.Id);
            }
        }

        /// <summary>
        /// Remove a peer (nobody heard from then for too long)
        /// </summary>
        /// <param name="id"></param>
        public void RemovePeer(int id)
        {
            TrackedPeerInfo removedPeer = null;

            lock (this)
            {
                if (_trackedPeers.TryGetValue(id, out removedPeer))
                {
                    _trackedPeers.Remove(id);
                }
                // The version is bumped even when the id is not tracked. This makes an in-flight
                // group snapshot with an older version skip the id instead of adding the removed
                // peer back.
                _peerIdentityVersions[id] = ++_identityVersion;
            }

            if (removedPeer != null && PeerWasRemoved != null)
            {
                PeerWasRemoved(this, new EventArgs<TrackedPeerInfo>(removedPeer));
            }
        }

        /// <summary>
        /// Mark a peer as disconnected. Typically this happens if they are still there,
        /// but we decided they are out of range and removed them from the display
        /// </summary>
        /// <param name="id"></param>
        public void PeerDisconnected(int id)
        {
            TrackedPeerInfo removedPeer = null;

            lock (this)
            {
                if (_trackedPeers.ContainsKey(id))
                {
                    removedPeer = _trackedPeers[id];
                }
            }

            if (removedPeer != null)
            {
                removedPeer.IsObsolete = true;

                if (PeerWasRemoved != null)
                {
                    PeerWasRemoved(this, new EventArgs<TrackedPeerInfo>(removedPeer));
                }
            }
        }


        /// <summary>
        /// Number of peers connected
        /// </summary>
        public int NumberConnected
        {
            // Counts peers that are neither dead nor obsolete. Unlike GetSnapshot, it does not
            // exclude placeholders.
            get
            {
                int connected = 0;
                lock (this)
                {
                    foreach (TrackedPeerInfo tpi in _trackedPeers.Values)
                    {
                        if (!tpi.IsDead && !tpi.IsObsolete)
                        {
                            ++connected;
                        }
                    }
                }

                return connected;
            }
        }

        /// <summary>
        /// Return a copy of the list. We need to do this because peers can continuously
        /// update on different threads - this could cause problems
        /// </summary>
        /// <returns>Copy of the list</returns>
        public IList<TrackedPeerInfo> GetSnapshot()
        {
            IList<TrackedPeerInfo> copy = new List<TrackedPeerInfo>(_trackedPeers.Count);

            lock (this)
            {
                foreach (TrackedPeerInfo tpi in _trackedPeers.Values)
                {
                    if (!tpi.IsDead && !tpi.IsPlaceholder)
                    {
                        copy.Add(tpi);
                    }
                }
            }

            return copy;
        }

        /// <summary>
        /// Clears everything and sets _clearVersion to a new version. Every detail batch or group
        /// snapshot already in flight then finds its version too old and is discarded.
        /// FinishPeerRefresh also sees this and does not schedule a retry for it.
        /// </summary>
        public void ClearPeers()
        {
            lock (this)
            {
                _trackedPeers.Clear();
                _groupMemberIds = new int[0];
                _peerIdentityVersions.Clear();
                _clearVersion = ++_identityVersion;
                _groupSnapshotPending = false;
                lock (_userDetailsIdList)
                {
                    _userDetailsIdList.Clear();
                }
            }
        }

        public TrackedPeerInfo GetPeer(int id)
        {
            lock (this)
            {
                _trackedPeers.TryGetValue(id, out var peer);
                return peer;
            }
        }

        /// <summary>
        /// Resolve the name shown for a group member on the timeline.
        /// </summary>
        public string GetTimelineRecipientName(GroupMember member)
        {
            // A tracked peer's alias is preferred over the member's alias.
            TrackedPeerInfo peer = GetPeer(member.Id);
            string recipientName = string.IsNullOrEmpty(peer?.Alias) ? member.Alias : peer.Alias;
            if (!string.IsNullOrEmpty(recipientName))
            {
                return recipientName;
            }

            // Without an alias, the numeric id is shown unless the member's PI is off and the
            // tracked peer has a known PI status that is also off. For example, member 7 named
            // "sam" with PI off and a tracked peer whose status is known to be off gives "sam". If
            // the peer's status is unknown, the result is "7".
            if (member.UserPiActive || peer == null || !peer.PiStatusKnown || peer.UserPiActive)
            {
                return member.Id.ToString();
            }

            return !string.IsNullOrEmpty(member.Name)
                ? member.Name
                : member.Id.ToString();
        }


        #region IPeerLocationUpdateReceiver implementation
        
        /// <summary>
        /// Entry point for live positions. Packets with a latitude beyond ±90 or a longitude beyond
        /// ±180 are dropped before any peer is touched. Packet types not handled below produce no
        /// update and no event.
        /// </summary>
        public void PeerLocationUpdated(LocationUpdateData data)
        {
            if (Math.Abs(data.Latitude) > 90 || Math.Abs(data.Longitude) > 180)
                return;

            TrackedPeerInfo updatedTrackedPeerInfo = null;

            if (data is PeerUpdateData)
            {
                var peerData = data as PeerUpdateData;

                updatedTrackedPeerInfo = UpdatePeer(
                                            peerData.Id,
                                            new Components.Common.Location(peerData.Latitude, peerData.Longitude, peerData.Altitude),
                                            peerData.Heading,
                                            peerData.Speed,
                                            null, // Username
                                            null, // Alias
                                            peerData.ColourIndex,
                                            TrackedPeerType.Panda);
                // Bit 0 of the status field marks this peer as a tracker. Peers with that flag are
                // left out of the PI reset in RefreshPeerDetails.
                updatedTrackedPeerInfo.IsTracker = (peerData.Status & 1) > 0;
            }
            else if (data is TrackerUpdateData)
            {
                var trackerData = data as TrackerUpdateData;

                // Tracker packets pass their name as the username. That avoids a details lookup
                // and is also the key used for the display name lookup in UpdatePeer.
                updatedTrackedPeerInfo = UpdatePeer(
                                            trackerData.Id,
                                            new Components.Common.Location(trackerData.Latitude, trackerData.Longitude, 0.0f), // No altitude info available in tracker
                                            trackerData.Heading,
                                            trackerData.Speed,
                                            trackerData.Name,
                                            null,
                                            -1, // Colour index
                                            TrackedPeerType.GarvelinTracker);
            }
            else if (data is SierraUpdateData)
            {
                var trackerData = data as SierraUpdateData;

                updatedTrackedPeerInfo = UpdatePeer(
                                            trackerData.Id,
                                            new Components.Common.Location(trackerData.Latitude, trackerData.Longitude, trackerData.Altitude),
                                            trackerData.Heading,
                                            trackerData.Speed,
                                            trackerData.Name,
                                            null,
                                            -1, // Colour index
                                            TrackedPeerType.SierraTracker);
            }

            if (updatedTrackedPeerInfo != null && LocationsUpdated != null)
            {
                LocationsUpdated(this,
                                 new EventArgs<TrackedPeerInfo>(updatedTrackedPeerInfo));
            }
        }

        #endregion

        public void Reconnect()
        {
            _peerLocationUpdater?.Reconnect();
        }

        /// <summary>
        /// Force an attempt to connect to the tracking server
        /// </summary>
        public void RequestConnection()
        {
            _peerLocationUpdater?.RequestConnection();
        }

        public void Disconnect()
        {
            _peerLocationUpdater?.Disconnect();
        }

        public bool ConnectionActive()
        {
            if (_peerLocationUpdater == null)
            {
                return false;
            }

            return _peerLocationUpdater.ConnectionActive();
        }

        /// <summary>
        /// Only changes a peer that is already tracked and raises no event.
        /// </summary>
        public void SetTrackingIcon(int userId, string imageName)
        {
            if (_trackedPeers.ContainsKey(userId))
            {
                _trackedPeers[userId].ImageName = imageName;
            }
        }

        /// <summary>
        /// The peer's version is stamped even when the id is not tracked, so a details response
        /// already in flight cannot put back an older alias. The event fires only for a tracked
        /// peer whose alias actually changed.
        /// </summary>
        public void SetAlias(int userId, string alias)
        {
            TrackedPeerInfo changedPeer;
            bool changed = false;

            lock (this)
            {
                if (_trackedPeers.TryGetValue(userId, out changedPeer))
                {
                    changed = changedPeer.Alias != alias;
                    changedPeer.Alias = alias;
                }

                _peerIdentityVersions[userId] = ++_identityVersion;

                if (userId == SettingsManager.ThunderCloudUserId)
                {
                    SettingsManager.ThunderCloudAlias = alias;
                }
            }

            if (changed)
            {
                PeerAliasChanged?.Invoke(this, new EventArgs<TrackedPeerInfo>(changedPeer));
            }
        }

        /// <summary>
        /// Refreshes identities for the whole group. Each ordinary, non-tracker peer of the exact
        /// base class with an id in range has its PI status set to unknown, is stamped with the new
        /// version and is queued for details. If a snapshot is already running or the device is
        /// offline, the request stays pending and the timer picks it up later. Otherwise the
        /// Location group and its members are fetched.
        /// </summary>
        public void RefreshPeerDetails()
        {
            var changedTrackers = new List<TrackedPeerInfo>();
            long version;
            bool startGroupLookup;

            lock (this)
            {
                _groupSnapshotPending = true;
                version = ++_identityVersion;
                // Becoming the newest refresh makes ApplyPeerDetails drop results from every
                // earlier batch.
                _refreshVersion = version;
                foreach (var peer in _trackedPeers.Values)
                {
                    if (peer.Id > 0 && peer.Id < 200000000 && peer.GetType() == typeof(TrackedPeerInfo) && !peer.IsTracker)
                    {
                        // Passing known=false keeps the current active flag but marks it as
                        // unknown until fresh details arrive.
                        if (UpdatePiStatus(peer, peer.UserPiActive, false, "Whiteboard refresh"))
                        {
                            changedTrackers.Add(peer);
                        }
                        _peerIdentityVersions[peer.Id] = version;
                        QueueForUserDetails(peer.Id);
                    }
                }

                startGroupLookup = !_groupSnapshotInProgress && _networkStatusService.IsConnected;
                if (startGroupLookup)
                {
                    _groupSnapshotInProgress = true;
                    _groupSnapshotPending = false;
                }
                else
                {
                    _userDetailsTimer?.Reset();
                }
            }

            foreach (var peer in changedTrackers)
            {
                PeerProtectedStatusChanged?.Invoke(this, new EventArgs<TrackedPeerInfo>(peer));
            }

            if (!startGroupLookup)
            {
                return;
            }

            _thunderCloudService.GetGroupInfoAsync(
                groupInfo =>
                {
                    // Only the first group whose Type is "Location" is used; its absence counts as
                    // a failure and is retried.
                    var locationGroup = groupInfo?.Groups?.FirstOrDefault(group => group.Type == "Location");
                    if (groupInfo == null || !string.IsNullOrEmpty(groupInfo.Error) || locationGroup == null)
                    {
                        Logging.Instance.LogError("PeerTracker Location group lookup failed: " +
                                                  (groupInfo?.Error ?? "Missing Location group"));
                        FinishPeerRefresh(version, true);
                        return;
                    }

                    lock (this)
                    {
                        // A clear or a newer refresh during the first call makes this snapshot
                        // obsolete. It finishes without a retry and does not fetch membership.
                        if (version < _clearVersion || version < _refreshVersion)
                        {
                            FinishPeerRefresh(version, false);
                            return;
                        }
                    }

                    _thunderCloudService.GetGroupMembershipAsync(
                        locationGroup.Id.ToString(),
                        result =>
                        {
                            bool retry = false;
                            try
                            {
                                if (result == null || !string.IsNullOrEmpty(result.Error) || result.Groups == null)
                                {
                                    Logging.Instance.LogError("PeerTracker group PI refresh failed: " +
                                                              (result?.Error ?? "Missing group snapshot"));
                                    retry = true;
                                    return;
                                }

                                // The user's own id is always included in the member list, even
                                // when the server does not return it.
                                var membershipIds = new HashSet<int>
                                {
                                    SettingsManager.ThunderCloudUserId
                                };

                                foreach (Group group in result.Groups)
                                {
                                    if (group.GroupMembers == null)
                                    {
                                        continue;
                                    }

                                    foreach (GroupMember member in group.GroupMembers)
                                    {
                                        if (member.Id > 0)
                                        {
                                            membershipIds.Add(member.Id);
                                            // Each member is applied as a seed. That creates the
                                            // peer if needed, marks it so it cannot die and turns
                                            // a placeholder into a normal peer.
                                            ApplyPeerDetails(new PeerUserInfo
                                            {
                                                Id = member.Id,
                                                Username = member.Name,
                                                Alias = member.Alias,
                                                Icon = member.Icon,
                                                UserPiActive = member.UserPiActive
                                            }, version, "GetGroupUsers", true);
                                        }
                                    }
                                }

                                lock (this)
                                {
                                    if (version < _clearVersion || version < _refreshVersion)
                                    {
                                        return;
                                    }

                                    _groupMemberIds = membershipIds.ToArray();
                                }

                                GroupMembershipRefreshed?.Invoke(
                                    this,
                                    new EventArgs<int[]>(membershipIds.ToArray()));
                            }
                            finally
                            {
                                // Runs on every path through the membership callback, including
                                // early returns, so the in-progress flag is always cleared.
                                FinishPeerRefresh(version, retry);
                            }
                        });
                },
                -1);
        }

        /// <summary>
        /// Ends a snapshot. A retry is scheduled only if no clear has happened since the snapshot
        /// started. The timer is also re-armed when RefreshPeerDetails asked for another snapshot
        /// while this one was running.
        /// </summary>
        private void FinishPeerRefresh(long version, bool retry)
        {
            lock (this)
            {
                _groupSnapshotInProgress = false;
                if (version >= _clearVersion && retry)
                {
                    _groupSnapshotPending = true;
                }

                if (_groupSnapshotPending)
                {
                    _userDetailsTimer?.Reset();
                }
            }
        }

        /// <summary>
        /// Merges one user's details into the registry. Results are dropped when they are older
        /// than the last clear or refresh. When the peer has a newer per-id version, only the seed
        /// flags are applied, and a fresh lookup is queued if the PI status or username is still
        /// missing. Non-seed details never create a peer. Events are raised after the lock.
        /// </summary>
        private void ApplyPeerDetails(PeerUserInfo details, long version, string source, bool seedPeer = false)
        {
            TrackedPeerInfo peer;
            bool piChanged;
            bool aliasChanged;

            lock (this)
            {
                if (version < _clearVersion || version < _refreshVersion)
                {
                    return;
                }

                if (_peerIdentityVersions.TryGetValue(details.Id, out long currentVersion) && currentVersion > version)
                {
                    if (_trackedPeers.TryGetValue(details.Id, out TrackedPeerInfo currentPeer))
                    {
                        if (seedPeer)
                        {
                            currentPeer.CannotDie = true;
                            currentPeer.IsPlaceholder = false;
                        }
                        if (!currentPeer.PiStatusKnown || string.IsNullOrEmpty(currentPeer.Username))
                        {
                            QueueForUserDetails(details.Id);
                        }
                    }
                    return;
                }

                if (!_trackedPeers.TryGetValue(details.Id, out peer))
                {
                    if (!seedPeer)
                    {
                        return;
                    }

                    _trackedPeers.Add(details.Id, peer = new TrackedPeerInfo(details.Id));
                }

                // Compared before assigning, so the alias event fires when either the username or
                // the alias changes.
                aliasChanged = peer.Username != details.Username || peer.Alias != details.Alias;
                peer.Username = details.Username;
                peer.Alias = details.Alias;
                peer.ImageName = details.Icon;
                piChanged = UpdatePiStatus(peer, details.UserPiActive, true, source);
                if (seedPeer)
                {
                    peer.CannotDie = true;
                    peer.IsPlaceholder = false;
                }
                _peerIdentityVersions[details.Id] = version;

                // Details about the user's own account are also copied into settings.
                if (details.Id == SettingsManager.ThunderCloudUserId)
                {
                    SettingsManager.ThunderCloudUserPiActive = details.UserPiActive;
                    SettingsManager.ThunderCloudAlias = details.Alias;
                }
            }

            if (piChanged)
            {
                PeerProtectedStatusChanged?.Invoke(this, new EventArgs<TrackedPeerInfo>(peer));
            }

            if (aliasChanged)
            {
                PeerAliasChanged?.Invoke(this, new EventArgs<TrackedPeerInfo>(peer));
            }
        }

        /// <summary>
        /// Records a pushed PI change. An unknown id is created as a normal, non-placeholder peer
        /// and queued so its name is filled in later. The new version keeps older detail responses
        /// from overwriting this status.
        /// </summary>
        public void SetProtectedIdentity(int userId, bool userPiActive)
        {
            TrackedPeerInfo peer;
            bool piChanged;

            lock (this)
            {
                if (!_trackedPeers.TryGetValue(userId, out peer))
                {
                    _trackedPeers.Add(userId, peer = new TrackedPeerInfo(userId));
                    QueueForUserDetails(userId);
                }
                piChanged = UpdatePiStatus(peer, userPiActive, true, "UserPiChanged");
                _peerIdentityVersions[userId] = ++_identityVersion;

                if (userId == SettingsManager.ThunderCloudUserId)
                {
                    SettingsManager.ThunderCloudUserPiActive = userPiActive;
                }
            }

            if (piChanged)
            {
                PeerProtectedStatusChanged?.Invoke(this, new EventArgs<TrackedPeerInfo>(peer));
            }
        }

        /// <summary>
        /// Returns true when either the known flag or the active flag changes. The log line depends
        /// only on the displayed status, which reads Unknown whenever the status is not known. For
        /// example, going from known and active to unknown and active returns true and logs "On
        /// -&gt; Unknown". Going from unknown and inactive to unknown and active returns true but
        /// logs nothing.
        /// </summary>
        private static bool UpdatePiStatus(TrackedPeerInfo peer, bool active, bool known, string source)
        {
            bool changed = peer.PiStatusKnown != known || peer.UserPiActive != active;
            string oldStatus = !peer.PiStatusKnown ? "Unknown" : peer.UserPiActive ? "On" : "Off";
            string newStatus = !known ? "Unknown" : active ? "On" : "Off";
            peer.UserPiActive = active;
            peer.PiStatusKnown = known;
            if (oldStatus != newStatus)
            {
                Logging.Instance.LogInformation($"Peer PI changed: UserId={peer.Id}; {oldStatus} -> {newStatus}; source={source}");
            }
            return changed;
        }
    }
}
