/*
 * Connects the map to the shared PeerTracker. On each location change it sends the device's own
 * position as a peer update. It passes incoming peer positions to the breadcrumb manager,
 * refreshes the dynamic layer about twice a second at most, and moves the map to follow one chosen
 * peer. Setup needs MapSceneManager and MapEngine to be ready, because it subscribes to the
 * location manager, reads the current vehicle and adds a PeerDynamicLayerPainter. A refused server
 * connection is passed on through OnConnectionShutdown.
 */
using System;
using PRITEDEX.Freedom.DataAccess.Airfields;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.iOS.MapEngine;
using Garvelin.MapEngine;
using Garvelin.RoutePlan;
using UIKit;
using IMainThreadDispatcher = Garvelin.Components.Common.IMainThreadDispatcher;

namespace Garvelin.iOS.UI
{
  public class PeerTrackerMapExtension : MapExtension
  {
    private readonly PeerTracker _peerTracker;
    private DateTime _lastUpdate;

    public PeerTracker PeerTracker => _peerTracker;

    public Action OnConnectionShutdown { get; set; }

    /// <summary>
    /// Id of the peer the map follows, or -1 for none. The setter goes through FollowPeer.
    /// </summary>
    public int PeerBeingFollowed
    {
      get { return _peerBeingFollowedId; }
      set { FollowPeer(value); }
    }

    private int _peerBeingFollowedId = -1;

    public PeerTrackerMapExtension()
    {
      _peerTracker = PeerTracker.Instance;

      _peerTracker.ConnectionRefused += OnPeerTrackerConnectionRefused;
    }

    public void FollowPeer(int id)
    {
      _peerBeingFollowedId = id;
    }

    private void OnPeerTrackerConnectionRefused(object sender, EventArgs e)
    {
      Logging.Instance.LogInformation("Server connection refused. Closing application");

      OnConnectionShutdown?.Invoke();
    }

    public override string Identifier => "PEER_TRACKING";

    public override void Setup()
    {
      base.MapSceneManager.CurrentLocationManager.LocationChanged += OnLocationChanged;

      // Setting the last update five seconds back makes the first peer update pass the 500 ms
      // throttle and refresh straight away.
      _lastUpdate = DateTime.Now - new TimeSpan(0, 0, 5);

      const bool mockLog = true;
      // The tracker gets the user id, the vehicle's tracking colour index cast to a byte, and a
      // logging flag that is fixed to true.
      _peerTracker.Setup(base.MapSceneManager.CurrentLocationManager, SettingsManager.ThunderCloudUserId, (byte)GetCurrentVehicle().TrackingColourIndex, mockLog);
     

      // This handler moves to the main thread, and OnPeerTrackerLocationsUpdated dispatches again,
      // so its work runs inside a nested main-thread dispatch.
      _peerTracker.LocationsUpdated += (sender, e) =>
      {
        UIContext.Actx.GetService<IMainThreadDispatcher>().ExecuteOnMainThread(() =>
        {
          OnPeerTrackerLocationsUpdated(sender, e);
        });
      };
      DynamicLayerPainters.Add(new PeerDynamicLayerPainter(_peerTracker, () => MapEngine.RotationRadians));
    }
    private void OnLocationChanged(object sender, LocationChangedEventArgs args)
    {
      BreadcrumbManager.Instance.CurrentLocationChanged(CurrentLocationManager.LocationFromCLLocation(args.Location), args.Location.Course);

      // The device's own position is reported as a Ship peer. It carries the user's id, username,
      // alias and vehicle colour index, with course and speed cast to float.
      _peerTracker.UpdatePeer(SettingsManager.ThunderCloudUserId, CurrentLocationManager.LocationFromCLLocation(args.Location), (float)args.Location.Course, (float)args.Location.Speed,
                              SettingsManager.ThunderCloudUsername, SettingsManager.ThunderCloudAlias, GetCurrentVehicle().TrackingColourIndex, TrackedPeerType.Ship);
    }

    private Vehicle GetCurrentVehicle()
    {
      return MapEngine.CurrentVehicle;
    }

    private void OnPeerTrackerLocationsUpdated(object sender, EventArgs<TrackedPeerInfo> e)
    {
      UIContext.Actx.GetService<IMainThreadDispatcher>().ExecuteOnMainThread(() =>
      {
        BreadcrumbManager.Instance.PeerLocationUpdated(e.Value.Id, e.Value.Location, e.Value.Heading);

        // Breadcrumbs are updated on every event, but refresh and follow are throttled. For
        // example, events 0.2 s, 0.4 s and 0.6 s after a refresh lead to only the 0.6 s one
        // refreshing.
        if ((DateTime.Now - _lastUpdate).TotalMilliseconds > 500)
        {
          _lastUpdate = DateTime.Now;

          MapSceneManager.RefreshDynamicLayer();

          if (e.Value.Id == _peerBeingFollowedId)
          {
            // Following is dropped, and the id is reset to -1, when the map is locked to GPS.
            // Otherwise UpdateFollow moves the map using the peer's heading, position and speed.
            if (MapSceneManager.LockToGps)
            {
              _peerBeingFollowedId = -1;
            }
            else
            {
              UpdateFollow(e.Value.Heading, e.Value.Location.Latitude, e.Value.Location.Longitude, e.Value.Speed);
            }
          }
        }
      });
    }
  }
}
