using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Core
{
	/// <summary>
	/// The breadcrumb trails of the user and of the peers tracked, keyed by user id. Crumbs are
	/// recorded from each location report; the trails of the last day are synchronised from the
	/// server into each trail's StaticLocations.
	/// </summary>
	public class BreadcrumbManager
	{
		public static readonly BreadcrumbManager Instance = new BreadcrumbManager();

		private readonly Dictionary<int, BreadcrumbTrail> _trails = new Dictionary<int, BreadcrumbTrail>();

		/// <summary>
		/// Raised, on the thread of the server's answer, once the synchronised trails are in.
		/// </summary>
		public event EventHandler BreadcrumbsSynchronised;

		private BreadcrumbManager()
		{
		}

		/// <summary>
		/// The ids of the users that have a trail.
		/// </summary>
		public IList<int> GetPeersSnapshot()
		{
			lock (_trails)
			{
				return _trails.Keys.ToList();
			}
		}

		/// <summary>
		/// The trail of that user, or null when he has none.
		/// </summary>
		public BreadcrumbTrail GetSnapshot(int userId)
		{
			lock (_trails)
			{
				BreadcrumbTrail trail;
				_trails.TryGetValue(userId, out trail);
				return trail;
			}
		}

		/// <summary>
		/// Own position: a crumb on the user's trail, in his tracking colour.
		/// </summary>
		public void CurrentLocationChanged(Location location, double course)
		{
			AddCrumb(SettingsManager.ThunderCloudUserId, location, (float)course, PeerTracker.Instance.TrackingColourIndex);
		}

		/// <summary>
		/// A peer's position: a crumb on his trail, in the colour he is tracked in.
		/// </summary>
		public void PeerLocationUpdated(int userId, Location location, float heading)
		{
			TrackedPeerInfo peer = PeerTracker.Instance.GetPeer(userId);
			AddCrumb(userId, location, heading, peer != null ? peer.ColourIndex : 0);
		}

		private void AddCrumb(int userId, Location location, float heading, int colourIndex)
		{
			if (location == null)
			{
				return;
			}

			BreadcrumbTrail trail = GetOrAddTrail(userId, colourIndex);
			trail.Colour = BreadcrumbColour.FromTrackingColourIndex(colourIndex);
			lock (trail.Locations)
			{
				// The first crumb recorded begins the trail.
				trail.Locations.Add(new BreadcrumbLocation(location, heading, trail.Locations.Count == 0));
			}
		}

		private BreadcrumbTrail GetOrAddTrail(int userId, int colourIndex)
		{
			lock (_trails)
			{
				BreadcrumbTrail trail;
				if (!_trails.TryGetValue(userId, out trail))
				{
					_trails.Add(userId, trail = new BreadcrumbTrail(userId, BreadcrumbColour.FromTrackingColourIndex(colourIndex)));
				}
				return trail;
			}
		}

		/// <summary>
		/// Asks the server for the trails of the last day (users' and trackers'), when breadcrumbs
		/// are to be downloaded, and puts each in its trail's StaticLocations.
		/// </summary>
		public void Synchronise()
		{
			if (!SettingsManager.DownloadBreadcrumbs)
			{
				return;
			}

			UIContext.Actx.GetService<IThunderCloudService>().GetBreadcrumbsAsync(response =>
			{
				if (response.Error != null)
				{
					Logging.Instance.LogInformation("BreadcrumbManager.Synchronise() - Problem reading breadcrumbs: " + response.Error);
					return;
				}

				foreach (Breadcrumb breadcrumb in response.Breadcrumbs.Concat(response.TrackerBreadcrumbs))
				{
					TrackedPeerInfo peer = PeerTracker.Instance.GetPeer(breadcrumb.UserId);
					BreadcrumbTrail trail = GetOrAddTrail(breadcrumb.UserId, peer != null ? peer.ColourIndex : 0);
					lock (trail.StaticLocations)
					{
						trail.StaticLocations.Clear();
						foreach (BreadcrumbPoint point in breadcrumb.Points)
						{
							trail.StaticLocations.Add(new BreadcrumbLocation(new Location(point.Lat, point.Lon, point.Alt), point.Head, point.IsStart));
						}
					}
				}

				var synchronised = BreadcrumbsSynchronised;
				if (synchronised != null)
				{
					synchronised(this, EventArgs.Empty);
				}
			});
		}
	}
}
