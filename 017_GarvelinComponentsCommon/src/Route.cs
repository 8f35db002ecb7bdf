using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Garvelin.Components.Common
{
	/// <summary>
	/// A named route consisting of multiple waypoints that can be serialized to and deserialized from XML.
	/// </summary>
	[Serializable]
	public class Route : RoutePathCollection, IXmlSerializable, ICloneable
	{
		private int _id;
		private string _name;
		private DateTime _routeDate;
		private DateTime _updateDate;

		private const string DEFAULT_ROUTE_NAME = "NEW ROUTE";

		/// <summary>
		/// Starts a route from one waypoint with Id -1 instead of the default 0 that the
		/// parameterless constructor sets.
		/// </summary>
		public static Route Create(Waypoint firstWaypoint)
		{
			var route = new Route();
			route._id = -1;
			route.Add(firstWaypoint);
			return route;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Route"/> class.
		/// </summary>
		public Route()
		{
			_id = 0;
			_name = DEFAULT_ROUTE_NAME;
			_routeDate = DateTime.Now;
			_updateDate = DateTime.Now;
		}

		public Route(int routeId, string name, DateTime routeDate, DateTime updateDate)
		{
			_id = routeId;
			_name = name;
			_routeDate = routeDate;
			_updateDate = updateDate;
		}

		/// <summary>
		/// Gets or sets the route id.
		/// </summary>
		/// <value>The route id.</value>
		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Gets or sets the name of the route.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Gets or sets the route date.
		/// </summary>
		/// <value>The route date.</value>
		public DateTime RouteDate
		{
			get { return _routeDate; }
			set { _routeDate = value; }
		}

		public DateTime UpdateDate
		{
			get { return _updateDate; }
			set { _updateDate = value; }
		}

		public PrecisionPoint Center
		{
			get 
			{
				if (Count > 0)
					return BoundingBox.Center;

				return null;
			}
		}

		/// <summary>
		/// Sets the current location as the origin of the route and appends the alternate as the final waypoint.
		/// </summary>
		public void DivertToAlternate(Location fromLocation)
		{
			// Clearing first raises RouteCleared, then each Add raises WaypointAdded, so listeners
			// see the old route vanish before the two-point diversion appears.
			Clear();
			Add(new Waypoint(fromLocation));
			Add(new Waypoint(Alternate));
		}

		public Region BoundingBox
		{
			get
			{
				// An empty route has no bounding box, so this throws; Center checks the count
				// first and returns null on an empty route.
				if (Count <= 0)
					throw new InvalidOperationException("Route has no waypoints so bounding box cannot be created.");

				var minLat = First.Location.Latitude;
				var maxLat = First.Location.Latitude;
				var minLon = First.Location.Longitude;
				var maxLon = First.Location.Longitude;
				foreach (var waypoint in this)
				{
					if (waypoint.Location.Latitude > maxLat) maxLat = waypoint.Location.Latitude;
					if (waypoint.Location.Latitude < minLat) minLat = waypoint.Location.Latitude;
					if (waypoint.Location.Longitude > maxLon) maxLon = waypoint.Location.Longitude;
					if (waypoint.Location.Longitude < minLon) minLon = waypoint.Location.Longitude;
				}
				// The first corner takes max latitude with min longitude and the second takes min
				// latitude with max longitude. Altitudes are float.MaxValue and float.MinValue so
				// the region spans every height.
				return new Region(new Location(maxLat, minLon, float.MaxValue), new Location(minLat, maxLon, float.MinValue));
			}
		}

		/// <summary>
		/// Determines whether two routes have the same area and identical waypoint lat&amp;lons in the same order
		/// </summary>
		/// <returns>a value indicating whether the routes are equal</returns>
		public bool EqualsRoute(Route r)
		{
			if (r == null || Count != r.Count)
				return false;
			for (int i = 0; i < Count; i++)
			{
				// Locations count as equal when they lie within 1e-06 of each other; the order
				// matters, so a reversed route is not equal.
				if (!Location.CheckEqualsWithinRange(this[i].Location, r[i].Location, 1e-06))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the waypoint with the highest altitude. If there are no waypoints, null is returned.
		/// </summary>
		/// <value>The highest waypoint. Null if no waypoints defined.</value>
		[CanBeNull]
		public Waypoint HighestWaypoint
		{
			get
			{
				if (Count == 0)
					return null;

				var highestWaypoint = this[0];
				// A strict greater-than keeps the earliest waypoint when several share the highest
				// altitude.
				for (var i = 1; i < Count; i++)
				{
					var nextPoint = this[i];
					if (this[i].Location.AltitudeMetres > highestWaypoint.Location.AltitudeMetres)
						highestWaypoint = nextPoint;
				}

				return highestWaypoint;
			}
		}

		[CanBeNull]
		public Waypoint LowestWaypoint
		{
			get
			{
				if (Count == 0)
					return null;

				var lowestWaypoint = this[0];
				for (var i = 1; i < Count; i++)
				{
					var nextPoint = this[i];
					// Waypoints at or below 100 metres are skipped, so the result is the lowest
					// point above 100 m, or null when no waypoint is above it.
					if (this[i].Location.AltitudeMetres <= 100f)
						continue;

					// Replaces a first waypoint that is at or below 100 m with the first candidate
					// above it, since the search has to start from this[0].
					if (lowestWaypoint.Location.AltitudeMetres <= 100f || this[i].Location.AltitudeMetres < lowestWaypoint.Location.AltitudeMetres)
						lowestWaypoint = nextPoint;
				}

				if (lowestWaypoint.Location.AltitudeMetres <= 100f)
				{
					return null;
				}

				return lowestWaypoint;
			}
		}

        /// <summary>
        /// Sums every consecutive leg. A route with 0 or 1 waypoints gives zero time, distance and
        /// fuel. startupTaxiTakeoffTime is passed on to each leg but never added.
        /// </summary>
        public RouteData CalculateRouteData(Speed cruiseSpeed, Volume cruiseFuelBurn, TimeSpan startupTaxiTakeoffTime)
        {
            var totalDistMetres = 0f;
            var totalSeconds = 0d; // use doubles here because the method depends on divison which yeilds different values when using floats and doubles
            var totalFuel = 0f; // use float here because this doesn't cause differences in the calcs either way
            for (var i = 1; i < Count; i++)
            {
                var wp1 = this[i - 1];
                var wp2 = this[i];

                var rData = CalculateLegData(wp1, wp2, cruiseSpeed, cruiseFuelBurn, startupTaxiTakeoffTime);
                totalDistMetres += rData.Distance.Metres;
                totalSeconds += rData.Time.TotalSeconds;
                totalFuel += rData.FuelConsumed.Litres;
            }

            var routeTime = TimeSpan.FromSeconds(totalSeconds);
            var distance = Distance.FromMeters(totalDistMetres);
            var fuel = Volume.FromLitres(totalFuel);

            return new RouteData(routeTime, distance, fuel);
        }

		public RouteData[] CalculateRouteLegData(Speed cruiseSpeed, Volume cruiseFuelBurn, TimeSpan startupTaxiTakeoffTime)
		{
			if (Count <= 1)
				return new RouteData[0];

			// N waypoints give N-1 legs; entry k covers this[k] to this[k+1].
			var data = new RouteData[Count - 1];
			for (var i = 1; i < Count; i++)
			{
				var wp1 = this[i-1];
				var wp2 = this[i];

				data[i - 1] = CalculateLegData(wp1, wp2, cruiseSpeed, cruiseFuelBurn, startupTaxiTakeoffTime);
			}
			return data;
		}

        /// <summary>
        /// Time uses the speed of the departure waypoint A, or cruiseSpeed if it has none. Fuel is
        /// travel time at A's hourly burn plus A's hold time at its hold burn. Example: 10 000 m at
        /// 50 m/s gives 200 s; at 36 L/h that burns 2 L.
        /// </summary>
        public RouteData CalculateLegData(Waypoint waypointA, Waypoint waypointB, Speed cruiseSpeed, Volume cruiseFuelBurn, TimeSpan startupTaxiTakeoffTime)
        {
            var distanceMetres = 0f;
            var seconds = 0d; // use doubles here because the method depends on divison which yeilds different values when using floats and doubles
            var fuel = 0f; // use floats here because it doesn't seem to matter
            var distance = CalculationService.DistanceBetween(waypointA.Location, waypointB.Location).Metres;
            distanceMetres += distance;

            var speed = waypointA.Speed ?? cruiseSpeed;
            // Avoid divider by zero
            if (speed.MetresPerSecond != 0)
            {
                var time = distance / speed.MetresPerSecond;

                // we should not use historic fuel and speed info if the user has chosen advanced timing
                if (IsUsingAdvancedTiming && waypointA.WaypointTime != null && waypointB.WaypointTime != null)
                {
                    // With advanced timing, the leg time is the scheduled gap minus A's hold, and
                    // the sum below adds the hold back. Example: a 10-minute gap with a 2-minute hold
                    // gives 8 minutes of travel, then 10 minutes in total.
                    var ts = waypointB.WaypointTime.Time - waypointA.WaypointTime.Time;
                    ts -= waypointA.HoldTime;
                    time = (float)(ts).TotalSeconds;
                }

                seconds += time + (float)waypointA.HoldTime.TotalSeconds;
                var burn = waypointA.HourlyFuelBurn ?? cruiseFuelBurn;
                var travelFuelConsumed = (float)(time / 3600) * burn.Litres;
                var holdBurn = waypointA.HoldHourlyFuelBurn.Litres;
                // A hold burn of zero falls back to the cruise burn, not to A's hourly burn.
                if (holdBurn == 0)
                    holdBurn = cruiseFuelBurn.Litres;
                var holdFuelConsumed = (float)(waypointA.HoldTime.TotalHours) * holdBurn;
                fuel += travelFuelConsumed + holdFuelConsumed;
            }

			var routeTime = TimeSpan.FromSeconds(seconds);
			var fuelConsumed = Volume.FromLitres(fuel);

			return new RouteData(routeTime, Distance.FromMeters(distanceMetres), fuelConsumed);
		}

        public RouteData GetRouteDataFromWaypointToWaypoint(int fromWaypointIndex, int toWaypointIndex, Speed cruiseSpeed, Volume cruiseFuelBurn, TimeSpan startupTaxiTakeoffTime)
        {
			var totalDistMetres = 0f;
			var totalSeconds = 0d; // use doubles here because the method depends on divison yeilds different values when using floats and doubles
			var totalFuel = 0f; // use float here because this doesn't cause differences in results
			// Covers the legs that arrive at from+1 through to; for example from 2, to 5 sums legs
			// 2→3, 3→4 and 4→5. If from is not below to, or the indices are out of range, the
			// result is zero.
			var from = fromWaypointIndex + 1;  // From: refer to traveling TO a waypoint
			var to = toWaypointIndex; // To: Refer to traveling FROM a waypoint
            for (var i = from; i <= to && i < Count && i > 0; i++)
            {
                var routeFrom = this[i - 1];
                var routeTo = this[i];
                RouteData rData = CalculateLegData(routeFrom, routeTo, cruiseSpeed, cruiseFuelBurn, startupTaxiTakeoffTime);
                totalDistMetres += rData.Distance.Metres;
                totalSeconds += rData.Time.TotalSeconds;
                totalFuel += rData.FuelConsumed.Litres;
				
            }
			var routeTime = TimeSpan.FromSeconds(totalSeconds);
			var distance = Distance.FromMeters(totalDistMetres);
			var fuel = Volume.FromLitres(totalFuel);

			return new RouteData(routeTime, distance, fuel);
		}

		public Distance CalculateDistance()
		{
			// The unit speed and unit burn are placeholders; only distance is read, and the
			// distance does not depend on them.
			var rData = CalculateRouteData(new Speed(1, SpeedUnit.MetersPerSecond), Volume.FromLitres(1), TimeSpan.Zero);
			return rData.Distance;
		}

		/// <summary>
		/// Calculates the flight time, distance and fuel burn from the first to the provided last waypoint.
		/// </summary>
        public RouteData CalculateRouteDataToWaypoint(Waypoint wp, Speed cruiseSpeed, Volume cruiseFuelBurn, TimeSpan startupTaxiTakeoffTime)
        {
			var totalDistMetres = 0f;
			var totalSeconds = 0d; // use doubles here because the method depends on divison which yeilds different values when using floats and doubles
			var totalFuel = 0f; // use float here because this doesn't cause differences in the calcs either way

			// When wp is the first waypoint the result is zero. When wp is not in the route, every
			// leg is summed.
			if (Count > 0 && this[0] == wp)
				return new RouteData(TimeSpan.Zero, Distance.Zero, Volume.Zero);

			for (var i = 1; i < Count; i++)
            {
                var wp1 = this[i - 1];
                var wp2 = this[i];

                var routeData = CalculateLegData(wp1, wp2, cruiseSpeed, cruiseFuelBurn, startupTaxiTakeoffTime);
                totalDistMetres += routeData.Distance.Metres;
                totalSeconds += routeData.Time.TotalSeconds;
                totalFuel += routeData.FuelConsumed.Litres;
				// The comparison uses ==, so it matches the same waypoint instance, not just an
				// equal position.
				if (wp2 == wp)
					break;
            }
			var routeTime = TimeSpan.FromSeconds(totalSeconds);
			var distance = Distance.FromMeters(totalDistMetres);
			var fuel = Volume.FromLitres(totalFuel);
           
			return new RouteData(routeTime, distance, fuel);
		}

		/// <summary>
        /// Calculates the distance from the first to the provided last waypoint.
		/// </summary>
		public Distance CalculateDistanceToWaypoint(Waypoint wp)
		{
			var rData = CalculateRouteDataToWaypoint(wp, new Speed(1, SpeedUnit.MetersPerSecond), Volume.FromLitres(1), TimeSpan.Zero);
			return rData.Distance;
		}

		/// <summary>
		/// Calculates the flight time, distance and fuel burn from the provided waypoint to the end of the path.
		/// </summary>
        public RouteData CalculateRouteDataRemainingFromWaypoint(Waypoint wp, Speed cruiseSpeed, Volume cruiseFuelBurn, TimeSpan startupTaxiTakeoffTime)
        {
            var totalDistMetres = 0f;
            var totalSeconds = 0d; // use doubles here because the method depends on divison which yeilds different values when using floats and doubles
            var totalFuel = 0f; // use float here because this doesn't cause differences in the calcs either way
			bool waypointFound = false;
            for (var i = 1; i < Count; i++)
            {
                var wp1 = this[i - 1];
				// Once wp is seen as the start of a leg, every later leg is included. If wp is the
				// last waypoint or not in the route, the result is zero.
				if (wp1 == wp || waypointFound)
				{
					waypointFound = true;
					var wp2 = this[i];
					var routeData = CalculateLegData(wp1, wp2, cruiseSpeed, cruiseFuelBurn, startupTaxiTakeoffTime);
					totalDistMetres += routeData.Distance.Metres;
					totalSeconds += routeData.Time.TotalSeconds;
					totalFuel += routeData.FuelConsumed.Litres;
				}
			}
			var routeTime = TimeSpan.FromSeconds(totalSeconds);
			var distance = Distance.FromMeters(totalDistMetres);
			var fuel = Volume.FromLitres(totalFuel);

			return new RouteData(routeTime, distance, fuel);
		}

		/// <summary>
		/// Calculates the distance from the provided waypoint to the end of the path.
		/// </summary>
		/// <param name="wp"></param>
		/// <returns></returns>
		public Distance CalculateDistanceRemainingFromWaypoint(Waypoint wp)
		{
			var routeData = CalculateRouteDataRemainingFromWaypoint(wp, new Speed(1, SpeedUnit.MetersPerSecond), Volume.FromLitres(1), TimeSpan.Zero );
			return routeData.Distance;
		}

		public void EliminateDuplicateContiguousWaypoints()
		{
			for (int i = 1; i < this.Count; i++)
			{
				var wp = this[i-1];
				var next = this[i];
				if (wp.Location.Latitude == next.Location.Latitude && wp.Location.Longitude == next.Location.Longitude)
				{
					// Decrementing i checks the new neighbour at the same position again, so runs
					// of three or more identical points collapse to one. Only exact latitude and
					// longitude equality counts.
					this.RemoveAt(i--);
				}
			}
		}
		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// When positioned on the Route element, its outer XML is copied into a separate
			// reader, so reading below does not advance the caller's reader.
			if (reader.Name == "Route")
				reader = XmlReader.Create(new StringReader(reader.ReadOuterXml()));

			if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "Route")
			{
				// Id, RouteDate and UpdateDate must be present and parseable, or parsing throws.
				// The dates use the current culture.
				Id = int.Parse(reader["Id"]);
				Name = reader["Name"];
				RouteDate = DateTime.Parse(reader["RouteDate"], CultureInfo.CurrentCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal).ToLocalTime();
				UpdateDate = DateTime.Parse(reader["UpdateDate"]);

				if (reader.ReadToDescendant("RouteWaypoint"))
				{
					while (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "RouteWaypoint")
					{
						Waypoint wp = null;

						// The Type attribute picks the concrete type to deserialize into, matching
						// the type WriteXml wrote for that element.
						var type = (WaypointType)Enum.Parse(typeof(WaypointType), reader["Type"], true);

						using (TextReader t = new StringReader(reader.ReadInnerXml()))
						{
							switch (type)
							{
								case WaypointType.Standard:
									var wpSerializer = new XmlSerializer(typeof(Waypoint));
									wp = (Waypoint)wpSerializer.Deserialize(t);
									break;

								case WaypointType.User:
									var uwpSerializer = new XmlSerializer(typeof(UserWaypoint));
									wp = (UserWaypoint)uwpSerializer.Deserialize(t);
									break;

								case WaypointType.Airfield:
									var afSerializer = new XmlSerializer(typeof(Airfield));
									wp = (Airfield)afSerializer.Deserialize(t);
									break;

								case WaypointType.NavigationAid:
									var navaidSerializer = new XmlSerializer(typeof(NAVAID));
									wp = (NAVAID)navaidSerializer.Deserialize(t);
									break;

								case WaypointType.Postcode:
									var pcSerializer = new XmlSerializer(typeof(Postcode));
									wp = (Postcode)pcSerializer.Deserialize(t);
									break;

								case WaypointType.VRP:
									var vrpSerializer = new XmlSerializer(typeof(VisualReferencePoint));
									wp = (VisualReferencePoint)vrpSerializer.Deserialize(t);
									break;

								case WaypointType.Blank:
									// This should not happen. 
									break;
							}
						}

						// A Blank type leaves wp null, and the null is still added to the route.
						Add(wp);
					}
				}

				reader.Read();
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("Id", Id.ToString());
			writer.WriteAttributeString("Name", Name);
			// RouteDate is written in universal time but UpdateDate in local time, both as
			// current-culture strings; ReadXml converts RouteDate back to local time.
			writer.WriteAttributeString("RouteDate", RouteDate.ToUniversalTime().ToString());
			writer.WriteAttributeString("UpdateDate", UpdateDate.ToString());

			foreach (Waypoint wp in this)
			{
				writer.WriteStartElement("RouteWaypoint");
				writer.WriteAttributeString("Type", wp.Type.ToString());

				XmlSerializer serializer = null;
				switch (wp.Type)
				{
					case WaypointType.Standard:
						serializer = new XmlSerializer(typeof(Waypoint));
						break;

					case WaypointType.User:
						serializer = new XmlSerializer(typeof(UserWaypoint));
						break;

					case WaypointType.Airfield:
						serializer = new XmlSerializer(typeof(Airfield));
						break;

					case WaypointType.NavigationAid:
						serializer = new XmlSerializer(typeof(NAVAID));
						break;

					case WaypointType.Postcode:
						serializer = new XmlSerializer(typeof(Postcode));
						break;

					case WaypointType.VRP:
						serializer = new XmlSerializer(typeof(VisualReferencePoint));
						break;

					case WaypointType.Blank:
						// This should not happen.
						break;
				}

				// For a Blank waypoint no serializer is chosen, so this call would dereference
				// null.
				serializer.Serialize(writer, wp);

				writer.WriteEndElement();
			}
			// A closing EndOfRoute element follows the waypoints.
			writer.WriteStartElement("EndOfRoute");
			writer.WriteEndElement();
		}
		#endregion

		/// <summary>
		/// The new route shares the waypoint instances, and adding them renumbers their PathOrder
		/// to match the new route.
		/// </summary>
		public Route RemainingRoute(int startWaypointIndex)
		{
			var newRoute = new Route();
			if (startWaypointIndex >= Count)
				return newRoute;

			for (int i = startWaypointIndex; i < Count; i++)
			{
				newRoute.Add(this[i]);
			}
			return newRoute;
		}

		public Route Copy(bool cloneWaypoints)
		{
			var clone = new Route(_id, _name, _routeDate, _updateDate);
			clone.IsUsingAdvancedTiming = this.IsUsingAdvancedTiming;
			clone.TargetTime = this.TargetTime;
			// Without cloning, both routes share waypoints, so the PathOrder and target/display
			// flags of the shared waypoints change together.
			this.Iterate(wp => {
				if (cloneWaypoints)
					clone.Add((Waypoint)wp.Clone());
				else
					clone.Add(wp);
			});
			return clone;
		}

		#region ICloneable Members

		public object Clone()
		{
			return Copy(true);
		}

		#endregion

		/// <summary>
		/// The legs between consecutive waypoints, numbered from 0.
		/// </summary>
		public System.Collections.Generic.List<Models.RouteLeg> GetLegs()
		{
			var legs = new System.Collections.Generic.List<Models.RouteLeg>(Math.Max(0, Count - 1));
			for (int i = 1; i < Count; i++)
			{
				legs.Add(new Models.RouteLeg(this[i - 1], this[i], i - 1));
			}
			return legs;
		}

		/// <summary>
		/// True when a leg takes the shorter way round across the 180 meridian.
		/// </summary>
		public bool DoesCross180
		{
			get
			{
				for (int i = 1; i < Count; i++)
				{
					if (Math.Abs(this[i].Longitude - this[i - 1].Longitude) > 180)
					{
						return true;
					}
				}
				return false;
			}
		}

		public Location Alternate { get; set; }

        public DateTime? TargetTime { get; set; }

        public bool IsUsingAdvancedTiming { get; set; }

		[CanBeNull]
		public Waypoint TargetWaypoint
		{
			get 
			{
				var idx = TargetWaypointIndex;
				// Takes the first waypoint flagged IsTarget, or null when none is flagged.
				return idx == -1 ? null : this[idx];
			}

			set 
			{ 
				if (value == null)
				{
					TargetWaypointIndex = -1;
					return;
				}

				// A waypoint not in the route gives -1 from IndexOf, which clears every target
				// flag.
				TargetWaypointIndex = IndexOf(value);
			}
		}

		[CanBeNull]
		public Waypoint DisplayWaypoint
		{
			get
			{
				var idx = DisplayWaypointIndex;
				return idx == -1 ? null : this[idx];
			}

			set
			{
				if (value == null)
				{
					DisplayWaypointIndex = -1;
					return;
				}

				DisplayWaypointIndex = IndexOf(value);
			}
		}

        public int TargetWaypointIndex
        {
            get
            {
                for (var i = 0; i < Count; i++)
                {
                    if (this[i].IsTarget)
                        return i;
                }

                return -1;
            }

            set
            {
                // Clears all flags before setting one, so at most one waypoint is ever the target.
                // An index at or past Count throws.
                foreach (var wp in this)
                    wp.IsTarget = false;

                if (value >= 0)
                    this[value].IsTarget = true;
            }
        }

        public int DisplayWaypointIndex
        {
            get
            {
                for (var i = 0; i < Count; i++)
                {
                    if (this[i].IsDisplayPoint)
                        return i;
                }

                return -1;
            }

            set
            {
                // This works the same way as TargetWaypointIndex, using the IsDisplayPoint flag.
                foreach (var wp in this)
                    wp.IsDisplayPoint = false;

                if (value >= 0)
                    this[value].IsDisplayPoint = true;
            }
        }
	}
}
