using System;
using System.Collections.Generic;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client.Extensions;

namespace Garvelin.Core
{
	/// <summary>
	/// One peer seen on the map: who it is, where it was last reported and how long ago. A peer
	/// with no report for InactiveTimeout seconds counts as obsolete (drawn greyed), and one with
	/// no report for DeadTimeout seconds as dead (dropped by the trackers) unless CannotDie is set.
	/// </summary>
	public class TrackedPeerInfo
	{
		/// <summary>
		/// The trail kept for drawing, newest first; the painters draw at most ten points.
		/// </summary>
		private const int MaxLocationHistory = 10;

		private readonly List<Location> _locations = new List<Location>();
		private bool _isObsolete;

		public TrackedPeerInfo(int id)
		{
			Id = id;
			InactiveTimeout = 60;
			DeadTimeout = 60 * 60;
			Speed = new Speed(0, SpeedUnit.MetersPerSecond);
			LastUpdateTime = DateTime.MinValue;
		}

		public int Id { get; private set; }

		public string Username { get; set; }

		public string Alias { get; set; }

		public string ImageName { get; set; }

		public bool UserPiActive { get; set; }

		public bool PiStatusKnown { get; set; }

		public bool IsTracker { get; set; }

		public bool IsPlaceholder { get; set; }

		public bool CannotDie { get; set; }

		public bool Orphaned { get; set; }

		public object Tag { get; set; }

		/// <summary>
		/// Seconds without a report after which the peer is obsolete.
		/// </summary>
		public int InactiveTimeout { get; set; }

		/// <summary>
		/// Seconds without a report after which the peer is dead.
		/// </summary>
		public int DeadTimeout { get; set; }

		public DateTime LastUpdateTime { get; private set; }

		/// <summary>
		/// The current position; null until the first report.
		/// </summary>
		public Location Location { get; private set; }

		/// <summary>
		/// The last position reported, kept for drawing a peer that has gone obsolete.
		/// </summary>
		public Location LastLocation { get; private set; }

		public float Heading { get; private set; }

		public Speed Speed { get; private set; }

		public int ColourIndex { get; private set; }

		/// <summary>
		/// Set when the peer has disconnected; also true once InactiveTimeout has passed without a
		/// report. A new report clears it.
		/// </summary>
		public bool IsObsolete
		{
			get { return _isObsolete || SecondsSinceLastUpdate > InactiveTimeout; }
			set { _isObsolete = value; }
		}

		public bool IsDead
		{
			get { return !CannotDie && SecondsSinceLastUpdate > DeadTimeout; }
		}

		/// <summary>
		/// The alias when there is one; otherwise the username, or "Protected user" while the peer's
		/// protected identity is on.
		/// </summary>
		public string AliasOrUsername
		{
			get { return string.IsNullOrEmpty(Alias) ? GroupMemberExtensions.GetDisplayUsername(Username, Alias, UserPiActive) : Alias; }
		}

		/// <summary>
		/// "Alias (Username)" when there is an alias and the identity is not protected, else
		/// <see cref="AliasOrUsername"/>.
		/// </summary>
		public string AliasWithUsername
		{
			get
			{
				if (UserPiActive || string.IsNullOrEmpty(Alias) || string.IsNullOrEmpty(Username))
				{
					return AliasOrUsername;
				}

				return string.Format("{0} ({1})", Alias, Username);
			}
		}

		private double SecondsSinceLastUpdate
		{
			get { return (DateTime.Now - LastUpdateTime).TotalSeconds; }
		}

		/// <summary>
		/// A report that keeps the colour index the peer already has.
		/// </summary>
		public void UpdateLocation(Location location, float heading, float speedMetresPerSecond)
		{
			UpdateLocation(location, heading, speedMetresPerSecond, ColourIndex);
		}

		public void UpdateLocation(Location location, float heading, float speedMetresPerSecond, int colourIndex)
		{
			lock (_locations)
			{
				if (location != null)
				{
					Location = location;
					LastLocation = location;
					_locations.Insert(0, location);
					if (_locations.Count > MaxLocationHistory)
					{
						_locations.RemoveAt(_locations.Count - 1);
					}
				}

				Heading = heading;
				Speed = new Speed(speedMetresPerSecond, SpeedUnit.MetersPerSecond);
				ColourIndex = colourIndex;
				LastUpdateTime = DateTime.Now;
				_isObsolete = false;
			}
		}

		/// <summary>
		/// A copy of the trail, newest first (index 0 is the current position).
		/// </summary>
		public IList<Location> GetLocationsSnapshot()
		{
			lock (_locations)
			{
				return new List<Location>(_locations);
			}
		}
	}
}
