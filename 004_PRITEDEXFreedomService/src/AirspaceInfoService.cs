/*
 * Answers airspace questions for a flight display. It gets candidate airspaces from an
 * AirspaceReader, filtered by a per-class bitmask kept in DisplaySettings, and then narrows them
 * with planar geometry on each outline: an even-odd point-in-polygon test, a segment intersection
 * test, a distance-to-outline measure and an outline overlap check. For a GPS fix it works out
 * which airspaces the aircraft is inside and which it is approaching. It keeps the last result
 * together with the fix that produced it, under lock(this), so a repeated fix reuses that result.
 * For routes it finds the airspaces a route touches and where a leg enters and leaves one.
 * Map-tile lookups go through a static cache that the first constructed instance creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Garvelin.Common;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.DataAccess.Airspace;

namespace PRITEDEX.Freedom.Service
{
	/// <summary>
	/// Serves as the item generator for the static map-id cache and is reachable through the
	/// Instance singleton; the in/approaching lists on each instance are guarded by lock(this).
	/// </summary>
	public class AirspaceInfoService : ICacheMemberService<int, AirspaceInfoCollection>, IDisposable
	{
		/// <summary>
		/// Outcome of LineSegment.Intersect; only INTERSECTING gives a usable intersection point.
		/// </summary>
		enum IntersectResult : int
        {
			PARALLEL = 0,
			COINCIDENT = 1,
			NOT_INTERSECTING = 2,
			INTERSECTING = 3,
		}

		/// <summary>
		/// Two endpoints in the plane, with X and Y taken straight from PrecisionPoint; used only
		/// for the edge crossing tests below.
		/// </summary>
		class LineSegment
		{
			public PrecisionPoint _begin;
			public PrecisionPoint _end;

			public LineSegment(PrecisionPoint begin, PrecisionPoint end)
			{
				_begin = begin;
				_end = end;
			}

			/// <summary>
			/// Parametric intersection: d is the cross product of the two direction vectors, and ua
			/// and ub are the positions along this segment and along other_line. Example:
			/// (0,0)-(2,2) against (0,2)-(2,0) gives d = -8 and n_a = n_b = -4, so ua = ub = 0.5
			/// and the point is (1,1).
			/// </summary>
			public IntersectResult Intersect(LineSegment other_line, out PrecisionPoint intersection )
			{
			// The out parameter must be assigned on every path; callers read it only when
			// INTERSECTING is returned.
			intersection = new PrecisionPoint(0,0);

			double d = ( other_line._end.Y - other_line._begin.Y ) * ( _end.X - _begin.X ) - ( other_line._end.X - other_line._begin.X ) * ( _end.Y - _begin.Y );
			double n_a = ( other_line._end.X - other_line._begin.X ) * ( _begin.Y - other_line._begin.Y ) - ( other_line._end.Y - other_line._begin.Y ) * ( _begin.X - other_line._begin.X );
			double n_b = ( _end.X - _begin.X ) * (_begin.Y - other_line._begin.Y ) - ( _end.Y - _begin.Y ) * ( _begin.X - other_line._begin.X );

			// A zero cross product means the lines are parallel; if both numerators are also zero
			// they lie on one line, which is reported as COINCIDENT even when the segments do not
			// overlap.
			if( d == 0)
			{
				if( n_a == 0 && n_b == 0 )
					return IntersectResult.COINCIDENT;
				return IntersectResult.PARALLEL;
			}

			double ua = n_a / d; //gives the distance on the tested segment (this one)
			double ub = n_b / d; //gives the distance on the 2nd, argument segment ("other line")

			// The bounds are inclusive, so segments that only touch at an endpoint count as
			// intersecting.
			if( ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1 )
			{
				intersection.X = _begin.X + ua * ( _end.X - _begin.X );
				intersection.Y = _begin.Y + ua * ( _end.Y - _begin.Y );

				return IntersectResult.INTERSECTING;
			}
			return IntersectResult.NOT_INTERSECTING;
			}
		};

		/// <summary>
		/// A cache entry pairing a map id with its collection; it always reports Valid, never
		/// reloads (Reload returns false) and holds nothing to dispose.
		/// </summary>
		class MappedAirspaceInfo : ICachedItem<int, AirspaceInfoCollection>
        {
			private int _mapId;
			private AirspaceInfoCollection _collection;
			/// <summary>
			/// Written and read only through LastUsed; nothing in this class interprets it.
			/// </summary>
			private int _lastUsed;

			public MappedAirspaceInfo(int mapId, AirspaceInfoCollection collection)
			{
				_mapId = mapId;
				_collection = collection;
			}

			public int Key { get { return _mapId; } }
			public AirspaceInfoCollection Value { get { return _collection; } }
			public bool Valid { get { return true; } }
			public int LastUsed { get { return _lastUsed; } set { _lastUsed = value; } }

			public bool Reload()
			{
				return false;
			}
			public void Dispose() {}
        };


		const string AIRSPACE_DISPLAY_OPTION = "AIRSP_DESKTOP";
		[NotNull]
		private readonly DisplaySettings _displaySettings;
		/// <summary>
		/// Built during type initialisation, so this constructor runs first and creates the shared
		/// cache with the singleton as its generator.
		/// </summary>
		private static readonly AirspaceInfoService _instance = new AirspaceInfoService();
		private static object s_airspaceClassesLock = new object();
		/// <summary>
		/// Static and shared by every instance; only the first constructor call creates it, passing
		/// itself as the item service and 128 as the second argument.
		/// </summary>
		static ICacheService<int, AirspaceInfoCollection> AIRSPACE_CACHE;

		public AirspaceInfoService()
		{
			// Captured once per instance; warning length and warning mode are later read from this
			// object, while the class-mask helpers read DisplaySettings.Current on every call.
			_displaySettings = DisplaySettings.Current;

			// Locking on the type makes the null check and the creation a single step, so
			// concurrent constructors cannot both create the cache.
			lock (typeof(AirspaceInfoService))
            {
				if (AIRSPACE_CACHE == null)
                {
					AIRSPACE_CACHE = new CacheService<int, AirspaceInfoCollection>(this, 128);
				}
			}
			GenerateVectorData();
			_airspaceReader = AirspaceReader.Default;
		}

		/// <summary>
		/// The finalizer takes the same path as Dispose, with false.
		/// </summary>
		~AirspaceInfoService()
		{
			Disposing(false);
		}

		public static AirspaceInfoService Instance
        {
			get { return _instance; }
		}

		public AirspaceReader AirspaceReader
        {
			get
			{
				return _airspaceReader;
			}
		}

		private bool _disposed;
		private readonly AirspaceReader _airspaceReader;

		private static void GenerateVectorData()
		{
		}

		private AirspaceInfo GetAirSpaceDetails(AirspaceInfo airspaceInfo)
		{
			return airspaceInfo;
        }

		/// <summary>
		/// Queries the bounding range and then keeps only airspaces whose own Region intersects the
		/// requested one. getHiddenAirspace set to true includes every class; false uses only the
		/// displayed classes.
		/// </summary>
		public AirspaceInfoCollection GetAirspaceInRegion(Region region, bool getHiddenAirspace)
		{
		  AirspaceInfoCollection unfilteredAirspaceCollection = this.EnsureRangeInCache(region, getHiddenAirspace);
		  AirspaceInfoCollection filteredAirspace = new AirspaceInfoCollection();
		  foreach (AirspaceInfo airspaceInfo in unfilteredAirspaceCollection)
		  {
			if (region.Intersects(airspaceInfo.Region, false))
			  filteredAirspace.Add(airspaceInfo);
		  }
		  return filteredAirspace;
		}

		/// <summary>
		/// Reads straight from the AirspaceReader and never touches AIRSPACE_CACHE. Its bounds are
		/// passed as south latitude, north latitude, west longitude, east longitude, top altitude
		/// and bottom altitude, with latitude and longitude narrowed to float.
		/// </summary>
		public AirspaceInfoCollection EnsureRangeInCache(Region region, bool useAllClasses)
		{
			AirspaceInfoCollection result = new AirspaceInfoCollection(64);

			try
			{
				// uint.MaxValue sets every bit, so GetAirspaceClasses keeps every AirspaceClass
				// value.
				EnumWrapper airspaceClasses = useAllClasses ? GetAirspaceClasses(uint.MaxValue) : GetActiveAirspaceClasses();
				_airspaceReader.GetAirspaceInRange((float)region.BottomSouthEast.Latitude, (float)region.TopNorthWest.Latitude, (float)region.TopNorthWest.Longitude, (float)region.BottomSouthEast.Longitude,
						region.TopNorthWest.AltitudeMetres, region.BottomSouthEast.AltitudeMetres, result, airspaceClasses );
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown; the caller gets whatever the reader had
				// added before the failure, possibly an empty collection.
				Logging.Instance.LogError("AirspaceInfoService.EnsureRangeInCache()", ex);
			}

			return result;
		}

		/// <summary>
		/// Uses a zero-size box at the point with altitude limits float.MaxValue and
		/// float.MinValue, so airspaces at any height and of any class are candidates; the outline
		/// test then decides. Reader errors propagate here, unlike in EnsureRangeInCache.
		/// </summary>
		public AirspaceInfoCollection GetAirspaceInfoInPoint(Location point)
		{
			AirspaceInfoCollection unfilteredAirspaces = new AirspaceInfoCollection();

			_airspaceReader.GetAirspaceInRange((float)point.Latitude, (float)point.Latitude, (float)point.Longitude, (float)point.Longitude, float.MaxValue, float.MinValue, unfilteredAirspaces, GetAirspaceClasses(uint.MaxValue) );
			AirspaceInfoCollection filteredAirspaces = new AirspaceInfoCollection();

			foreach( AirspaceInfo a in unfilteredAirspaces )
			{
				if( PolygonContains( point, a ) )
					filteredAirspaces.Add( a );
			}
			
			return filteredAirspaces;
		}

		/// <summary>
		/// Concatenates the collections of all tiles, with no removal of airspaces shared between
		/// tiles. When there are more tiles than the cache's MaxItems, every tile already cached is
		/// read first and the misses are loaded afterwards.
		/// </summary>
		public AirspaceInfoCollection GetAirspaceInfoCollection(MapTileList maps)
		{
			AirspaceInfoCollection map = new AirspaceInfoCollection();

			if (maps.Count > AIRSPACE_CACHE.MaxItems)
			{
				ICachedItem<int, AirspaceInfoCollection> info;
				// Sized for the worst case where every tile misses; index counts the misses that
				// are actually stored.
				int[] mapIds = new int[maps.Count];
				int index = 0;

				foreach (MapTile mapInfo in maps)
				{
					info = AIRSPACE_CACHE.Contains(mapInfo.Id);
					if (info == null)
					{
						mapIds[index++] = mapInfo.Id;
					}
					else
					{
						map.AddRange(info.Value);
					}
				}

				for (int i = 0; i < index; i++)
				{
					map.AddRange(AIRSPACE_CACHE.LoadItem(mapIds[i]).Value);
				}
			}
			else
            {
				foreach (MapTile mapInfo in maps)
				{
					map.AddRange(AIRSPACE_CACHE.LoadItem(mapInfo.Id).Value);
				}
			}

			return map;
		}

		public List<AirspaceInfo> GetAirspacePointCollection(MapTileList maps, double topAlt, double bottomAlt)
		{
			AirspaceInfoCollection map = GetAirspaceInfoCollection(maps);
			// Builds the merged tile collection and then filters it by the altitude band through
			// FindAll.
			return map.FindAll(topAlt, bottomAlt);
		}

		/// <summary>
		/// Returns all AirspaceClass values, whatever the display mask holds.
		/// </summary>
		public EnumWrapper GetAirspaceClasses()
		{
			return new EnumWrapper(typeof(AirspaceClass), true);
		}

		/// <summary>
		/// Each listed class sets bit 1 &lt;&lt; value, and the sum replaces ActiveAirspace
		/// entirely, so unlisted classes become hidden. An empty list stores 0. Example: values 0
		/// and 3 give 1 + 8 = 9.
		/// </summary>
		public static void SaveAirspaceClasses([NotNull] IList<EnumFieldWrapper> list )
		{
			uint flags = 0;
			for (int i = 0; i < list.Count; i++)
			{
				flags += (uint)(1 << (int)list[i].Value);
			}

			DisplaySettings.Current.ActiveAirspace = flags;
			DisplaySettings.Current.Save();
		}

		/// <summary>
		/// Sets or clears one class bit and saves the settings. Example: class 2 gives b = 4, and
		/// hiding it when flags = 5 stores 1.
		/// </summary>
		public static void SaveAirspaceClass(AirspaceClass airspaceClass, bool isDisplayed)
		{
			uint flags = DisplaySettings.Current.ActiveAirspace;
			uint b = (uint)(1 << (int)airspaceClass);
			// Returning when the bit already matches means += runs only on a clear bit and -= only
			// on a set bit, so the arithmetic acts as a bitwise set or clear.
			if ((((b & flags) != 0) == isDisplayed))
			{
				return;
			}

			if (isDisplayed)
			{
				flags += b;
			}
			else
			{
				flags -= b;
			}

			DisplaySettings.Current.ActiveAirspace = flags;
			DisplaySettings.Current.Save();
		}

#region IDisposable Members

		public void Dispose()
		{
			Disposing( true );
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Only records the disposed state; no resources are released on either path.
		/// </summary>
		private void Disposing( bool disposing )
		{
			if( !_disposed )
			{
				_disposed = true;
			}
		}
		#endregion

		public ICachedItem<int, AirspaceInfoCollection> GenerateItem(int key)
        {
			// Any cache load that calls this throws NotImplementedException.
			throw new NotImplementedException("Not implemented on iOS");
        }

		/// <summary>
		/// Calls GenerateItem for each key, so a non-empty list throws on its first key and an
		/// empty list returns an empty result.
		/// </summary>
		public IList<ICachedItem<int, AirspaceInfoCollection>> GenerateItems(IList<int> keys)
		{
			IList<ICachedItem<int, AirspaceInfoCollection>> result = new List<ICachedItem<int, AirspaceInfoCollection>>();

			foreach (int key in keys)
			{
				result.Add(GenerateItem(key));
			}

			return result;
		}

		// a thin-walled asumption made to the visualisation of anairspace at an adjusted altitude
		const float ALTITUDE_BUFFER = 153.4f;
		/// <summary>
		/// Recomputes under the lock, which reuses the last result when the fix is equal. The lists
		/// handed out are never changed by later calculations, because each calculation builds new
		/// lists and replaces the fields.
		/// </summary>
		public void InAndApproachingAirspace(GpsData gpsData, out IList<AirspaceInfo> alreadyIn, out IList<AirspaceInfo> approaching)
		{
			lock (this)
            {
				CalculateDangerAirspace(gpsData);
				alreadyIn = _inAirspaces;
				approaching = _approachingAirspaces;
			}
		}

		/// <summary>
		/// Returns the last computed lists without recalculating; both are null before the first
		/// calculation.
		/// </summary>
		public void InAndApproachingAirspace(out IList<AirspaceInfo> alreadyIn, out IList<AirspaceInfo> approaching)
		{
			lock (this)
			{
				alreadyIn = _inAirspaces;
				approaching = _approachingAirspaces;
			}
		}

		[Obsolete("Deprecated. Please use InAndApproachingAirspaces instead")]
		public IList<AirspaceInfo> InAirspaces(GpsData data)
		{
			lock (this)
			{
				CalculateDangerAirspace(data);
				return _inAirspaces;
			}
		}

		[Obsolete("Deprecated. Please use InAndApproachingAirspaces instead")]
		public IList<AirspaceInfo> ApproachingAirspaces(GpsData data)
		{
			lock (this)
			{
				CalculateDangerAirspace(data);
				return _approachingAirspaces;
			}
		}

        /// <summary>
        /// Performs the HitTest of a location against the airspace outline.
        /// </summary>
        /// <param name="current">Location in the Map</param>
        /// <param name="region">Airspace geometry structure</param>
        /// <returns>True when the location lies inside the airspace</returns>
		private bool PolygonContains(Location current, AirspaceInfo region)
        {
            // Even-odd ray casting: each edge that straddles current.Y and crosses the horizontal
            // ray to the right of current toggles res. Example: in square (0,0),(2,0),(2,2),(0,2),
            // point (1,1) crosses only the x = 2 edge, so res is true.
            bool res = false;

            // j starts at the last vertex so that the closing edge is tested. An empty outline
            // skips the loop and returns false.
            int i = 0, j = region.Points.Count - 1;

            while (i < region.Points.Count)
            {
                //is point inside the polygon
                //false = not hit ; true = hit
                if ((region.Points[i].Y > current.Y) != (region.Points[j].Y > current.Y) &&
                     (current.X < (region.Points[j].X - region.Points[i].X) * (current.Y - region.Points[i].Y) / (region.Points[j].Y - region.Points[i].Y) + region.Points[i].X))
                    res = !res;
                j = i++;
            }

            return res;
        }

		/// <summary>
		/// Calculates the distance from a location to the airspace outline, zero when inside.
		/// </summary>
		/// <param name="current">Location in the Map</param>
		/// <param name="region">Airspace geometry structure</param>
		/// <returns>Distance to the airspace</returns>
		public static Distance GetDistanceTo(Location current, AirspaceInfo region)
		{
			// For each edge it combines the even-odd inside test with a distance. The
			// perpendicular foot is used when it falls strictly within the edge's X and Y spans;
			// otherwise the distance to vertex l0 is used. The smallest value wins, and an empty
			// outline returns Distance.MaxValue.
			Distance minimum = Distance.MaxValue;

			Location lb = null;
			Location l0 = null;
			//is point inside the polygon
			//false = not hit ; true = hit
			bool res = false;
			int i = 0, j = region.Points.Count - 1;

			while (i < region.Points.Count)
			{
				lb = region.Points[j];
				l0 = region.Points[i];

				if ((l0.Y > current.Y) != (lb.Y > current.Y) &&
					 (current.X < (lb.X - l0.X) * (current.Y - l0.Y) / (lb.Y - l0.Y) + l0.X))
					res = !res;

				// For a horizontal or vertical edge the strict span test below is always false,
				// whatever the slope arithmetic produces, so such edges fall back to the vertex
				// distance.
				double slope = (l0.Y - lb.Y) / (l0.X - lb.X);
				double intercept = lb.Y - (slope * lb.X);

				double slope1 = -1 / slope;

				//xintersect = (intercept1 - intercept) / (slope - slope1) 
				//yintersect = slope * xintersect + intercept
				double xintersect = (current.Y - ((slope1 * current.X)) - intercept) / (slope - slope1);
				double yintersect = (slope * xintersect + intercept);

				Distance distance = minimum;
				if (((lb.X > xintersect) != (l0.X > xintersect))
					&& ((lb.Y > yintersect) != (l0.Y > yintersect))
					)
				{
					// Y is used as latitude and X as longitude, at altitude 0.
					Location i2 = new Location(yintersect, xintersect, 0);
					distance = CalculationService.DistanceBetween(current, i2);
				}
				else
				{
					distance = CalculationService.DistanceBetween(current, l0);
				}

				if (distance < minimum)
				{
					minimum = distance;
				}

				lb = l0;
				j = i++;
			}

			if (res == true)
			{
				minimum = Distance.Zero;
			}

			return minimum;
		}

		/// <summary>
		/// Checks whether the airspace outline overlaps the monitored area.
		/// </summary>
		/// <param name="current">Airspace outline</param>
		/// <param name="region">Monitored area outline</param>
		/// <returns>True when the outlines overlap</returns>
		private bool PolygonsOverlap(IList<Location> current, List<Location> region)
		{
			Location region2, last2;
			Location current2, last;

			int index2 = 0, last_index2 = region.Count - 1;

			Double slope;
			Double intercept;
			Double slope1;

			double result1 = 0;
			bool inside = false;

			while (index2 < region.Count)
			{
				region2 = region[index2];
				last2 = region[last_index2];

				slope = (double)((region2.Y - last2.Y) / (region2.X - last2.X));
				intercept = region2.Y - (slope * region2.X);
				slope1 = -1 / slope;

				// The side reference and the inside flag restart for every monitored edge.
				result1 = 0;
				inside = false;

				int index = 0, last_index = current.Count - 1;

				while (index < current.Count)
				{
					current2 = current[index];
					last = current[last_index];

					if ((current2.Y > region2.Y) != (last.Y > region2.Y) &&
						 (region2.X < (last.X - current2.X) * (region2.Y - current2.Y) / (last.Y - current2.Y) + current2.X))
						inside = !inside;

					//xintersect = (intercept1 - intercept) / (slope - slope1) 
					//yintersect = slope * xintersect + intercept
					double xintersect = (current2.Y - ((slope1 * current2.X)) - intercept) / (slope - slope1);
					double yintersect = (slope * xintersect + intercept);

					if (((last2.X > xintersect) != (region2.X > xintersect))
						&& ((last2.Y > yintersect) != (region2.Y > yintersect))
						)
					{
						// The sign of t gives the side of current2 relative to the edge's line;
						// the first t seen is stored as the reference, and a later nonzero t of
						// opposite sign means the outline straddles that edge.
						double t = (slope * current2.X) + intercept - current2.Y;
						if (result1 == 0)
							result1 = t;

						if (t != 0 && ((t > 0) != (result1 > 0)))
							return true;
					}

					last_index = index++;
				}

				if (inside)
				{
					return true;
				}

				last_index2 = index2++;
			}

			return false;
		}


		[NotNull]
		public static EnumWrapper GetActiveAirspaceClasses()
		{
			return GetAirspaceClasses(DisplaySettings.Current.ActiveAirspace);
		}

		/// <summary>
		/// Keeps each enum value whose bit is set in flags. Example: flags 9 keeps values 0 and 3.
		/// </summary>
		[NotNull]
		private static EnumWrapper GetAirspaceClasses(uint flags)
		{
			lock (s_airspaceClassesLock)
			{
				List<AirspaceClass> filteredClasses = new List<AirspaceClass>();
				EnumWrapper allClasses = new EnumWrapper(typeof(AirspaceClass), true);

				for (int i = 0; i < allClasses.Count; i++)
				{
					if (((1 << (int)allClasses[i].Value) & flags) != 0)
					{
						filteredClasses.Add((AirspaceClass)allClasses[i].Value);
					}
				}

				return EnumWrapper.FromCollection(filteredClasses);
			}
		}

		/// <summary>
		/// Last computed results, replaced as whole lists at the end of CalculateDangerAirspace;
		/// null until the first calculation.
		/// </summary>
		private IList<AirspaceInfo> _inAirspaces;
		private IList<AirspaceInfo> _approachingAirspaces;
		/// <summary>
		/// The fix behind the stored lists, compared with Equals to skip recalculation.
		/// </summary>
		private GpsData _lastDangerAirspaceData;

		/// <summary>
		/// Every caller shown runs this inside lock(this). It fetches all classes around a
		/// monitored shape, then sorts each airspace into inside or approaching, using the
		/// horizontal distance to its outline and the aircraft's altitude.
		/// </summary>
		private void CalculateDangerAirspace( GpsData gpsData)
		{
			// An equal fix with results already stored returns at once, leaving the existing lists
			// in place.
			if( _inAirspaces != null && _approachingAirspaces != null && _lastDangerAirspaceData != null && _lastDangerAirspaceData.Equals( gpsData ) )
				return;

			IList<AirspaceInfo> inAirspaces = new List<AirspaceInfo>();
			IList<AirspaceInfo> approachingAirspaces = new List<AirspaceInfo>();

			// A null or invalid fix stores empty lists and that fix, so callers see no airspaces
			// rather than stale ones.
			if ( gpsData == null || !gpsData.Valid )
			{
				_inAirspaces = inAirspaces;
				_approachingAirspaces = approachingAirspaces;
				_lastDangerAirspaceData = gpsData;
				return;
			}

			Distance altitude = new Distance( gpsData.Location.AltitudeMetres, DistanceUnit.Metres );
			float altitudeMetres = altitude.Metres;

			float altitudeBuffer = ALTITUDE_BUFFER;

			List<Location> airspaceBulbPoints;
			// Starts as a zero-area box at the aircraft, spanning the altitude plus and minus
			// 153.4 m; at 1000 m that gives a top of 1153.4 and a bottom of 846.6.
			Region regionToMonitor = new Region(
				new Location(gpsData.Location.Latitude, gpsData.Location.Longitude, altitudeMetres + altitudeBuffer),
				new Location(gpsData.Location.Latitude, gpsData.Location.Longitude, altitudeMetres - altitudeBuffer));

			// Below 10 knots the shape is a ring at 1000/4000 = 0.25 NM, with points every 30
			// degrees from 0 to 360 inclusive: 13 points, the first and last on the same bearing.
			if (gpsData.Speed.Knots < 10.0f)
			{
				airspaceBulbPoints = new List<Location>( 12 );
				Distance bulbWidth = new Distance( 1000 / 4000.0f, DistanceUnit.NauticalMiles );
				for ( int bearing = 0; bearing <= 360; bearing += 30 )
				{
					Location bulbPoint = CalculationService.PointAtBearingFrom( gpsData.Location, new Bearing( bearing ), bulbWidth );
					airspaceBulbPoints.Add( bulbPoint );
				}
			}
			else
			{
				// AirspaceWarningLength below 1 becomes 5. In Tracking mode it is a distance in
				// nautical miles along the track; otherwise it is passed to LocationFromCurrent
				// with the fix.
				int forwardTime = _displaySettings.AirspaceWarningLength;
				if (forwardTime < 1)
				{
					forwardTime = 5;
				}
				
				Location forwardPoint;
				
				if (_displaySettings.AirspaceWarningMode == PredictionModeType.Tracking)
				{
					forwardPoint = CalculationService.PointAtBearingFrom( gpsData.Location, gpsData.TrackingBearing, new Distance( forwardTime, DistanceUnit.NauticalMiles ) );
				}
				else
				{
					forwardPoint = CalculationService.LocationFromCurrent( forwardTime, gpsData );
				}

				Distance bulbWidth = new Distance( 1000 / 4000.0f, DistanceUnit.NauticalMiles );
				float headingBearing = gpsData.TrackingBearing.Degrees;

				// The corridor runs from the point at +91 degrees abeam the aircraft, through cap
				// points at +54 and +18 degrees around forwardPoint, forwardPoint itself, then -18
				// and -54 degrees, to the point at -91 degrees abeam.
				airspaceBulbPoints = new List<Location>(7); //7 points for a circle

				// put a cap circle on the last point in the flightpath
				airspaceBulbPoints.Add( CalculationService.PointAtBearingFrom( gpsData.Location, new Bearing( headingBearing + 91 ), bulbWidth ) );
				airspaceBulbPoints.Add( CalculationService.PointAtBearingFrom( forwardPoint, new Bearing( headingBearing + 54 ), bulbWidth ) );
				airspaceBulbPoints.Add( CalculationService.PointAtBearingFrom( forwardPoint, new Bearing( headingBearing + 18 ), bulbWidth ) );
				airspaceBulbPoints.Add( forwardPoint );
				airspaceBulbPoints.Add( CalculationService.PointAtBearingFrom( forwardPoint, new Bearing( headingBearing - 18 ), bulbWidth ) );
				airspaceBulbPoints.Add( CalculationService.PointAtBearingFrom( forwardPoint, new Bearing( headingBearing - 54 ), bulbWidth ) );
				airspaceBulbPoints.Add( CalculationService.PointAtBearingFrom( gpsData.Location, new Bearing( headingBearing - 91 ), bulbWidth ) );
			}

			// Grows the monitored region to take in every shape point; the region is then used to
			// fetch airspace of all classes.
			foreach( Location loc in airspaceBulbPoints )
				regionToMonitor.ExtendToCoverPoint( loc );

			AirspaceInfoCollection rawAirspaces = EnsureRangeInCache(regionToMonitor, true);

			// Indices of the entries to move to the front of each list afterwards; -1 means none
			// chosen yet.
			int topAirspace = -1;
			int topApproachingAirspace = -1;
			Distance topApproachingAirspaceDistance = Distance.MaxValue;
			double topApproachingAirspaceAltitude = double.MaxValue;

			// The inner do/while handles the normal pass, leaving i equal to Count so the outer
			// loop ends. After an exception the catch handles rawAirspaces[i], and the outer ++i
			// resumes at the next airspace.
			int i = -1;
            try
            {
				while (++i < rawAirspaces.Count)
                {
					try
					{
						AirspaceInfo rawAirspace;
						do
						{
							rawAirspace = rawAirspaces[i];
							if (regionToMonitor.Intersects(rawAirspace.Region, false))
							{
								Distance airspaceDistance = GetDistanceTo(gpsData.Location, rawAirspace);
								// Zero distance means the position is horizontally inside the
								// outline, so altitude decides. The floor is BottomSouthEast and
								// the ceiling TopNorthWest, compared with the unbuffered altitude.
								// Example: at 900 m under a 1000 m floor the airspace is
								// approaching, with a 100 m gap.
								if (airspaceDistance.ValueInSi == 0)
								{
									if (altitudeMetres < rawAirspace.Region.BottomSouthEast.AltitudeMetres)
									{
										// Each stored entry is a copy built with the reader's
										// interpolated points for its VectorId.
										approachingAirspaces.Add(new AirspaceInfo(rawAirspace, _airspaceReader.GetPointsInterpolated( rawAirspace.VectorId ) ));
										double units = rawAirspace.Region.BottomSouthEast.AltitudeMetres - altitudeMetres;

										if (topApproachingAirspace == -1)
										{
											topApproachingAirspace = approachingAirspaces.Count - 1;
											topApproachingAirspaceAltitude = units;
										}
										else if (units < topApproachingAirspaceAltitude)
										{
											topApproachingAirspace = approachingAirspaces.Count - 1;
											topApproachingAirspaceAltitude = units;
										}
									}
									else if (altitudeMetres > rawAirspace.Region.TopNorthWest.AltitudeMetres)
									{
										approachingAirspaces.Add(new AirspaceInfo(rawAirspace, _airspaceReader.GetPointsInterpolated( rawAirspace.VectorId) ));
										double units = altitudeMetres - rawAirspace.Region.TopNorthWest.AltitudeMetres;

										if (topApproachingAirspace == -1)
										{
											topApproachingAirspace = approachingAirspaces.Count - 1;
											topApproachingAirspaceAltitude = units;
										}
										else if (units < topApproachingAirspaceAltitude)
										{
											topApproachingAirspace = approachingAirspaces.Count - 1;
											topApproachingAirspaceAltitude = units;
										}
									}
									else
									{
										inAirspaces.Add(new AirspaceInfo(rawAirspace, _airspaceReader.GetPointsInterpolated( rawAirspace.VectorId )  ));
										// Among the airspaces the aircraft is inside, the one with
										// the highest Class value is chosen for the front.
										if (topAirspace == -1 || inAirspaces[topAirspace].Class < rawAirspace.Class)
										{
											topAirspace = inAirspaces.Count - 1;
										}
									}
								}
								else
								{
									// A horizontally outside airspace counts only if its outline
									// overlaps the monitored shape, and its altitude limits are
									// not checked. Setting the altitude to 0 stops later
									// vertical-gap candidates from replacing it, since their gap
									// is positive. A horizontal candidate replaces a vertical one
									// unless its distance is MaxValue.
									if (PolygonsOverlap(rawAirspace.Points, airspaceBulbPoints))
									{
										approachingAirspaces.Add(new AirspaceInfo(rawAirspace, _airspaceReader.GetPointsInterpolated( rawAirspace.VectorId ) ));
										if (topApproachingAirspace == -1)
										{
											topApproachingAirspace = approachingAirspaces.Count - 1;
											topApproachingAirspaceDistance = airspaceDistance;
											topApproachingAirspaceAltitude = 0;
										}
										else if (airspaceDistance < topApproachingAirspaceDistance)
										{
											topApproachingAirspace = approachingAirspaces.Count - 1;
											topApproachingAirspaceDistance = airspaceDistance;
											topApproachingAirspaceAltitude = 0;
										}
									}
								}
							}
						} while (++i < rawAirspaces.Count);
					}
					catch( Exception exc )
                    {
						// The airspace being processed when the error occurred is still reported
						// as approaching, ranked by its distance, and the failure is logged. If
						// that fallback also fails, the failure is logged as well.
						if (i < rawAirspaces.Count)
						{
							try
							{
								approachingAirspaces.Add(new AirspaceInfo(rawAirspaces[i], _airspaceReader.GetPointsInterpolated(rawAirspaces[i].VectorId)));
								Distance airspaceDistance = GetDistanceTo(gpsData.Location, rawAirspaces[i]);

								if (topApproachingAirspace == -1)
								{
									topApproachingAirspace = approachingAirspaces.Count - 1;
									topApproachingAirspaceDistance = airspaceDistance;
									topApproachingAirspaceAltitude = 0;
								}
								else if (airspaceDistance < topApproachingAirspaceDistance)
								{
									topApproachingAirspace = approachingAirspaces.Count - 1;
									topApproachingAirspaceDistance = airspaceDistance;
									topApproachingAirspaceAltitude = 0;
								}

								Logging.Instance.LogError("Parse failed reading the data in...", exc, rawAirspaces[i] );
							}
							catch( Exception exc2 )
                            {
								Logging.Instance.LogError("Further error computing conflicting airspaces...", exc2, rawAirspaces[i]);
							}
						}
						else
                        {
							Logging.Instance.LogError("Parse failed reading the data in...", exc );
						}
					}
				}
			}
            catch (Exception exc)
            {
				// Errors outside the inner handler are logged; the lists keep whatever was added
				// before the failure.
				Logging.Instance.LogError("Query Execution failed reading the data in...", exc, rawAirspaces );
			}

			// Index 0 is already at the front. The swap moves the chosen entry to index 0 and
			// moves the old first entry into its place.
			if (topAirspace > 0)
			{
				AirspaceInfo o = inAirspaces[topAirspace];
				inAirspaces[topAirspace] = inAirspaces[0];
				inAirspaces[0] = o;
			}

			if (topApproachingAirspace > 0)
			{
				AirspaceInfo o = approachingAirspaces[topApproachingAirspace];
				approachingAirspaces[topApproachingAirspace] = approachingAirspaces[0];
				approachingAirspaces[0] = o;
			}

			// The fields are replaced only after the lists are complete, so lists handed out
			// earlier never show partial results.
			_inAirspaces = inAirspaces;
			_approachingAirspaces = approachingAirspaces;
			_lastDangerAirspaceData = gpsData;
		}


		/// <summary>
		/// Only a proper crossing returns true; PARALLEL, COINCIDENT and NOT_INTERSECTING all
		/// return false.
		/// </summary>
		private bool LineSegmentIntersection(PrecisionPoint p0, PrecisionPoint p1, PrecisionPoint p2, PrecisionPoint p3, out PrecisionPoint intersection )
		{
			LineSegment segment1 = new LineSegment(p0, p1);
			LineSegment segment2 = new LineSegment( p2, p3);
			var r = segment1.Intersect(segment2, out intersection);

			if (r == IntersectResult.INTERSECTING)
				return true;

			return false;
			
		}



        /// <summary>
        /// Tests the leg against every outline edge, including the closing edge from the last point
        /// back to the first. Crossings become Locations (Y as latitude, X as longitude). Returns
        /// false only when there are no crossings and the leg start lies outside.
        /// </summary>
        public bool GetAirspaceEntryExit( AirspaceInfo ai, RouteInformation legStart, RouteInformation legEnd, out IList<Location> entry, out IList<Location> exit )
        {
			entry = new List<Location>();
			exit = new List<Location>();

            PrecisionPoint point1 = null;
            PrecisionPoint point2 = null;

			List<Location> airspaceEntryPoints = new List<Location>();

            for( int k = 0; k < ai.Points.Count; k++ )
            {
                point1 = ai.Points[k];

                if( k < ai.Points.Count - 1 )
                {
                    point2 = ai.Points[k + 1];
                }
                else
                {
                    point2 = ai.Points[0];
                }

				PrecisionPoint intersection;
				if (LineSegmentIntersection(legStart.Location, legEnd.Location, point1, point2, out intersection))
				{
					airspaceEntryPoints.Add( new Location( intersection.Y, intersection.X, 0 ) );
				}
			}

            // With no crossings the leg is either wholly inside, taken as entry at its start and
            // exit at its end, or wholly outside.
            if (airspaceEntryPoints.Count == 0)
            {
				if ( PolygonContains(legStart.Location, ai) )
				{
					entry.Add(legStart.Location);
					exit.Add(legEnd.Location);
				}
				else
				{
					return false;
				}
			}
            else if (airspaceEntryPoints.Count == 1)
            {
				if ( PolygonContains(legStart.Location, ai) )
				{
					entry.Add(legStart.Location);
					exit.Add(airspaceEntryPoints[0]);
				}

				if (PolygonContains(legEnd.Location, ai))
				{
					entry.Add(airspaceEntryPoints[0]);
					exit.Add(legEnd.Location);
				}
			}
            else if (airspaceEntryPoints.Count == 2)
            {
				// With two crossings, the one nearer the leg start is the entry and the other is
				// the exit.
				Distance d1 = CalculationService.DistanceBetween(airspaceEntryPoints[0], legStart.Location);
				Distance d2 = CalculationService.DistanceBetween(airspaceEntryPoints[1], legStart.Location);

				if (d1.Metres < d2.Metres)
				{
					entry.Add(airspaceEntryPoints[0]);
					exit.Add(airspaceEntryPoints[1]);
				}
				else
				{
					entry.Add(airspaceEntryPoints[1]);
					exit.Add(airspaceEntryPoints[0]);
				}
			}
			else
			{
                Location entryPoint = null;
                Location exitPoint = null;

				// With three or more crossings, an inside endpoint is used directly; otherwise the
				// entry is the crossing nearest the start and the exit is the crossing nearest the
				// end.
				if (PolygonContains(legStart.Location, ai))
				{
					entryPoint = legStart.Location;
				}

				if (PolygonContains(legEnd.Location, ai))
				{
					exitPoint = legEnd.Location;
				}

                //get min distance between the leg start and all intersections
				if (entryPoint == null)
				{
					// Distance.Zero marks that no candidate has been chosen yet.
					Distance minimumDistance = Distance.Zero;
					foreach (Location intersection in airspaceEntryPoints)
					{
						Distance dist = CalculationService.DistanceBetween(intersection, legStart.Location);

						if (minimumDistance == Distance.Zero || dist.Metres < minimumDistance.Metres)
						{
							minimumDistance = dist;
							entryPoint = intersection;
						}
					}
				}

                //get min distance between the leg end and all intersections
				if (exitPoint == null)
				{
					Distance minimumDistance = Distance.Zero;
					foreach (Location intersection in airspaceEntryPoints)
					{
						Distance dist = CalculationService.DistanceBetween(intersection, legEnd.Location);

						if (minimumDistance == Distance.Zero || dist.Metres < minimumDistance.Metres)
						{
							minimumDistance = dist;
							exitPoint = intersection;
						}
					}
				}

				entry.Add(entryPoint);
				exit.Add(exitPoint);
			}

			return true;
		}

		/// <summary>
		/// Takes candidates of all classes from the route's bounding box. For every waypoint and
		/// every candidate it tests the leg from the previous waypoint against each outline edge;
		/// if no edge is crossed, it checks whether the waypoint lies inside. Each airspace is
		/// added once, in the order it is first hit.
		/// </summary>
		public AirspaceInfoCollection GetAirspaceEnRoute(Route route)
		{
			AirspaceInfoCollection enRouteAirspaces = new AirspaceInfoCollection();

			//get the region of the route
			Region routeRegion = route.BoundingBox;

			//get the airspaces contained in that Region
			AirspaceInfoCollection rawAirspaces = GetAirspaceInRegion(routeRegion, true);

			Waypoint preWaypoint = null;
			Waypoint curWaypoint = null;

			//check the airspaces against the flight path
			foreach (Waypoint waypoint in route)
			{
				curWaypoint = waypoint;

				foreach (AirspaceInfo rawAirspace in rawAirspaces)
				{
					bool processed = false;

					if (preWaypoint != null)
					{
						//do intersections on the lines
						PrecisionPoint point1 = null;
						PrecisionPoint point2 = null;
						for (int k = 0; k < rawAirspace.Points.Count; k++)
						{
							point1 = rawAirspace.Points[k];

							if (k < rawAirspace.Points.Count - 1)
							{
								point2 = rawAirspace.Points[k + 1];
							}
							else
							{
								point2 = rawAirspace.Points[0];
							}

							PrecisionPoint intersection;
							if (LineSegmentIntersection(preWaypoint.Location, curWaypoint.Location, point1, point2, out intersection))
							{
								processed = true;
								if (!enRouteAirspaces.Contains(rawAirspace))
								{
									enRouteAirspaces.Add(rawAirspace);
								}
							}
						}
					}

					// Also covers the first waypoint, which has no leg, and legs that stay inside
					// an airspace without crossing its outline.
					if (!processed && PolygonContains(curWaypoint.Location, rawAirspace))
					{
						if (!enRouteAirspaces.Contains(rawAirspace))
						{
							enRouteAirspaces.Add(rawAirspace);
						}
					}
				}

				preWaypoint = curWaypoint;
			}

			return enRouteAirspaces;
		}
	}
}
