/*
 * Builds a route briefing: for each pair of consecutive waypoints a LegData works out bearing,
 * distance, wind-corrected heading and groundspeed, time and fuel, and RouteBriefingData walks
 * those legs to total distance and fuel, gather the airfields and navaids found near the
 * waypoints, and lay out a timeline relative to the route start. When a target arrival time is
 * given, the timeline is also pinned to clock time at the route's target waypoint.
 * HoldWaypointData carries each waypoint's hold, and the last three classes only hold cell text,
 * leg rows and header and footer rows for display.
 */
using System;
using System.Collections.Generic;

using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.DataAccess.Navaids;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Core;
using Garvelin.Weather;

using Formatting = PRITEDEX.Freedom.Service.FormatService;

namespace Garvelin.RoutePlan
{
  /// <summary>
  /// Built only through Generate, since the constructor is private; its LegData array holds class
  /// instances that the constructor fills with times after creating them.
  /// </summary>
  public struct RouteBriefingData
  {
    /// <summary>
    /// Element k is the leg from route[k] to route[k + 1]; the LegData getter returns this same
    /// array, not a copy.
    /// </summary>
    private readonly LegData[] _legDataItems;

    #region Fields

    public readonly DateTime DepartureTime;
    public readonly DateTime RouteCompletionTime;
    public readonly DateTime TargetArrivalTime;

    public readonly Route Route;
    public readonly TimeSpan RouteTime;
    public readonly Distance Distance;
    public readonly Volume Fuel;

    #endregion

    #region Properties

    public LegData[] LegData
    {
      get { return _legDataItems; }
    }

    private readonly IList<AirfieldWrapper> _airfields;
    /// <summary>
    /// Gets the airfields.
    /// </summary>
    /// <value>The airfields.</value>
    public IList<AirfieldWrapper> Airfields
    {
      get { return _airfields; }
    }

    private readonly IList<NavaidWrapper> _navaids;
    /// <summary>
    /// Gets the navaids.
    /// </summary>
    /// <value>The navaids.</value>
    public IList<NavaidWrapper> Navaids
    {
      get { return _navaids; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// A null target arrival is passed on as DateTime.MinValue, which the constructor treats as no
    /// target, leaving DepartureTime and RouteCompletionTime at MinValue.
    /// </summary>
    public static RouteBriefingData Generate(Route route, Vehicle vehicle, WindService windService,
      PointOfInterestManager pointOfInterestManager, Distance maxDistance, DateTime? targetArrivalTime,
      WindVelocity windVelocity = null, bool waitForWind = false)
    {
      return new RouteBriefingData(route, vehicle, windService, pointOfInterestManager, maxDistance,
        (targetArrivalTime.HasValue) ? targetArrivalTime.Value : DateTime.MinValue,
        windVelocity, waitForWind);
    }

    private RouteBriefingData(Route route, Vehicle vehicle, WindService windService, PointOfInterestManager pointOfInterestManager,
      Distance maxDistance, DateTime targetArrivalTime, 
      WindVelocity windVelocity = null, bool waitForWind = false)
    {
      Route = route;
      // One leg per consecutive pair of waypoints. A route of fewer than two waypoints leaves the
      // array empty.
      _legDataItems = new LegData[Math.Max(route.Count - 1, 0)];

      // Running offset from the route start; holds and leg times are added in route order, so each
      // leg's spans continue from the previous leg's.
      var currentArrivalRelativeTimeSpan = TimeSpan.Zero;

      // Airfields
      _airfields = new List<AirfieldWrapper>();

      // Navaids
      _navaids = new List<NavaidWrapper>();

      // Calculate the leg data items
      Distance = Distance.Zero;
      Fuel = Volume.Zero;
      for (var i = 1; i < route.Count; i++)
      {
        var fromWaypoint = route[i - 1];
        var toWaypoint = route[i];

        // Point information is looked up at both ends of each leg, so an inner waypoint is queried
        // once as a leg's end and again as the next leg's start; the id checks below keep each
        // airfield and navaid only once.
        var fromPointInformation = PointInformationService.GetInformationAtLocation(fromWaypoint.Location, maxDistance, pointOfInterestManager);
        var toPointInformation = PointInformationService.GetInformationAtLocation(toWaypoint.Location, maxDistance, pointOfInterestManager);
        foreach (var pointInformationItem in fromPointInformation.Items.Combine(toPointInformation.Items))
        {
          AirfieldWrapper airfield;
          NavaidWrapper navaid;

          switch (pointInformationItem.ItemType)
          {
            case PointInformationItemType.Airfield:
              airfield = (AirfieldWrapper) pointInformationItem.Item;
              if (!_airfields.ContainsMatch(af => af.AirfieldId == airfield.AirfieldId))
                _airfields.Add(airfield);
              break;
              case PointInformationItemType.Navaid:
              navaid = (NavaidWrapper) pointInformationItem.Item;
              if (!_navaids.ContainsMatch(na => na.NavaidId == navaid.NavaidId))
                _navaids.Add(navaid);
              break;
          }
        }

        // LegData is a class, so the spans set below and the absolute times set later all land on
        // the object stored in the array.
        var legData = new LegData(route, fromWaypoint, toWaypoint, fromPointInformation, toPointInformation,
          windService, vehicle, windVelocity, waitForWind);
        legData.FromWaypointArriveTimeSpan = currentArrivalRelativeTimeSpan;

        // We will add the wait time for the first waypoint, the rest of the wait times will be added at the end of leg calculations.
        if (i == 1)
        {
          // A zero hold burn falls back to the vehicle's hourly fuel; a zero hold time adds no
          // time or fuel either way.
          var waypointHourlyFuel = legData.FromWaypoint.HoldHourlyFuelBurn;
          if (waypointHourlyFuel == Volume.Zero)
            waypointHourlyFuel = vehicle.HourlyFuel;

          currentArrivalRelativeTimeSpan += legData.FromWaypoint.HoldTime;
          Fuel += Volume.FromLitres((float)legData.FromWaypoint.HoldTime.TotalHours*waypointHourlyFuel.Litres);
        } // if

        // Example: holds of 10 min at A and 5 min at B, legs of 30 and 20 min, no hold at C. Leg
        // A-B arrives at 0, departs 10, reaches B at 40 and leaves at 45; leg B-C arrives and
        // departs B at 45 and reaches C at 65, with B's hold already counted on the previous leg.
        legData.FromWaypointDepartTimeSpan = currentArrivalRelativeTimeSpan;
        currentArrivalRelativeTimeSpan += legData.LegTime;

        Distance += legData.Distance;

        var toWaypointHourlyFuel = legData.ToWaypoint.HoldHourlyFuelBurn;
        if (toWaypointHourlyFuel == Volume.Zero)
          toWaypointHourlyFuel = vehicle.HourlyFuel;

        // Leg fuel plus fuel for the hold at the leg's end, with the same zero-burn fallback,
        // which HoldWaypointData.HoldFuelConsumed does not apply.
        Fuel += legData.FuelConsumed + Volume.FromLitres((float)legData.ToWaypoint.HoldTime.TotalHours*toWaypointHourlyFuel.Litres);

        legData.ToWaypointArriveTimeSpan = currentArrivalRelativeTimeSpan;
        // Only a positive hold moves the depart span and the running offset past the arrival.
        if (legData.ToWaypointHoldData.HasValue)
        {
          legData.ToWaypointDepartTimeSpan = currentArrivalRelativeTimeSpan + legData.ToWaypointHoldData.Waypoint.HoldTime;
          currentArrivalRelativeTimeSpan += legData.ToWaypointHoldData.Waypoint.HoldTime;
        }
        else
        {
          legData.ToWaypointDepartTimeSpan = legData.ToWaypointArriveTimeSpan;
        }

        _legDataItems[i - 1] = legData;
      }      

      // The last leg's depart span, so it counts the first waypoint's hold and any final hold: 65
      // minutes in the example above.
      RouteTime = _legDataItems.Length > 0 ? _legDataItems[_legDataItems.Length - 1].ToWaypointDepartTimeSpan : TimeSpan.Zero;

      // What occurs at the target waypoint?
      var calculationDataTargetWaypointIndex = route.TargetWaypointIndex;
      // -1 means no target waypoint is set, so the last waypoint is used.
      if (calculationDataTargetWaypointIndex == -1)
        calculationDataTargetWaypointIndex = route.Count - 1;

      // Absolute times
      TargetArrivalTime = targetArrivalTime;

      // We now need to work backwards

      // Previous legs
      var legToCalculateIndex = calculationDataTargetWaypointIndex - 1;
      // Legs whose index is below the target waypoint's index end at or before it and are timed
      // backwards; legs from that index on start at or after it and are timed forwards.
      var reverseArriveTime = targetArrivalTime;

      // Subsequent legs
      var forwardsLegToCalculateIndex = calculationDataTargetWaypointIndex;

      // Absolute times are only worked out when a target arrival was given and the route has legs.
      // The target waypoint's arrival is pinned to it; legs before it are worked backwards and
      // legs after it forwards.
      if (targetArrivalTime != DateTime.MinValue && _legDataItems.Length > 0)
      {
        reverseArriveTime = targetArrivalTime;
        for (var i = legToCalculateIndex; i >= 0; i--)
        {
          var legData = _legDataItems[i];
          
          // Continuing the example with C as target at 12:00: leg B-C arrives 12:00, leaves B at
          // 11:40 and reaches B at 11:35; leg A-B then reaches B at 11:35, leaves B at 11:40,
          // leaves A at 11:05 and reaches A at 10:55.
          legData.ToWaypointDepartTime = reverseArriveTime + legData.ToWaypointHoldData.Waypoint.HoldTime;
          legData.ToWaypointArriveTime = reverseArriveTime;
          reverseArriveTime = reverseArriveTime - legData.LegTime;
          legData.FromWaypointDepartTime = reverseArriveTime;

          reverseArriveTime = reverseArriveTime - legData.FromWaypointHoldData.Waypoint.HoldTime;
          legData.FromWaypointArriveTime = reverseArriveTime;
        } // for

        var forwardArriveTime = targetArrivalTime;
        // The leg starting at the target gets the target time as its from-arrival; this loop does
        // not run when the target is the last waypoint, and the backward loop does not run when it
        // is the first.
        for (var i = forwardsLegToCalculateIndex; i < _legDataItems.Length; i++)
        {
          var legData = _legDataItems[i];

          legData.FromWaypointArriveTime = forwardArriveTime;
          forwardArriveTime = forwardArriveTime + legData.FromWaypointHoldData.Waypoint.HoldTime;
          legData.FromWaypointDepartTime = forwardArriveTime;

          forwardArriveTime = forwardArriveTime + legData.LegTime;
          legData.ToWaypointArriveTime = forwardArriveTime;
          legData.ToWaypointDepartTime = forwardArriveTime + legData.ToWaypointHoldData.Waypoint.HoldTime;
        }

        // Set the absolute valus
        DepartureTime = _legDataItems[0].FromWaypointDepartTime;
        // Departure is leaving the first waypoint after its hold and completion is leaving the
        // last waypoint after its hold: 11:05 and 12:00 in the example.
        RouteCompletionTime = _legDataItems[_legDataItems.Length - 1].ToWaypointDepartTime;

        Console.WriteLine("({0} - {1}) = {2} == {3}", RouteCompletionTime, DepartureTime, (RouteCompletionTime - DepartureTime).TotalMinutes, RouteTime.TotalMinutes);
      } // if
      else
      {
        // A struct constructor must assign every readonly field, so both are set to MinValue when
        // no clock timeline is worked out.
        DepartureTime = RouteCompletionTime = DateTime.MinValue;
      } // else
    }

    #endregion
  }

  /// <summary>
  /// Details the legs of a flight.
  /// </summary>
  public class LegData
  {
    #region Fields

    public readonly Waypoint FromWaypoint;
    public readonly Waypoint ToWaypoint;

    public readonly PointInformation FromPointInformation;
    public readonly PointInformation ToPointInformation;

    public readonly string FromName;
    public readonly string ToName;

    public readonly Bearing Bearing;
    public readonly TimeSpan LegTime;
    public readonly Distance Distance;
    public readonly Volume FuelConsumed;

    public readonly Volume FuelHourlyConsumption;
    public readonly Speed Airspeed;
    public readonly Speed Groundspeed;
    public readonly Distance AverageAltitude;

    public readonly WindVelocity WindVelocity;
    public readonly Bearing RequiredHeading;

    public readonly float MagneticCorrectionDegrees;

    /// <summary>
    /// RouteBriefingData reads the hold time of these waypoints when placing the clock times.
    /// </summary>
    public readonly HoldWaypointData FromWaypointHoldData;
    public readonly HoldWaypointData ToWaypointHoldData;

    /// <summary>
    /// Offsets from the route start, written only by RouteBriefingData (the setters are internal);
    /// a LegData built on its own leaves them at zero.
    /// </summary>
    public TimeSpan FromWaypointArriveTimeSpan { get; internal set; }
    public TimeSpan FromWaypointDepartTimeSpan { get; internal set; }
    public TimeSpan ToWaypointArriveTimeSpan { get; internal set; }
    public TimeSpan ToWaypointDepartTimeSpan { get; internal set; }
    
    /// <summary>
    /// Set only when a target arrival time was given; otherwise they stay at the DateTime default.
    /// </summary>
    public DateTime FromWaypointArriveTime { get; internal set; }
    public DateTime FromWaypointDepartTime { get; internal set; }
    public DateTime ToWaypointArriveTime { get; internal set; }
    public DateTime ToWaypointDepartTime { get; internal set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="LegData"/> class.
    /// </summary>
    /// <param name="route">The route.</param>
    /// <param name="fromWaypoint">From waypoint.</param>
    /// <param name="toWaypoint">To waypoint.</param>
    /// <param name="fromPointInfo">From point info.</param>
    /// <param name="toPointInfo">To point info.</param>
    /// <param name="windService">The wind service.</param>
    /// <param name="vehicle">The vehicle.</param>
    /// <param name="windVelocity">The wind velocity.</param>
    /// <param name="waitForWind"></param>
    public LegData(Route route, Waypoint fromWaypoint, Waypoint toWaypoint, PointInformation fromPointInfo,
      PointInformation toPointInfo, WindService windService, Vehicle vehicle,
      WindVelocity windVelocity = null, bool waitForWind = false)
    {
      FromWaypoint = fromWaypoint;
      ToWaypoint = toWaypoint;

      FromPointInformation = fromPointInfo;
      ToPointInformation = toPointInfo;

      FromName = GetWaypointName(fromWaypoint, fromPointInfo);
      ToName = GetWaypointName(toWaypoint, toPointInfo);

      Bearing = CalculationService.GetBearing(fromWaypoint.Location, toWaypoint.Location);
      Distance = CalculationService.DistanceBetween(fromWaypoint.Location, toWaypoint.Location);

      // Declination and wind are both taken at the leg's midpoint, half the distance along the
      // initial bearing from the start.
      var midPoint = CalculationService.PointAtBearingFrom(FromWaypoint.Location, Bearing,
        new Distance(Distance.Metres/2, DistanceUnit.Metres));
      MagneticCorrectionDegrees = MagneticDeclinationService.GetDegrees(midPoint.Latitude, midPoint.Longitude);

      // Mean of the two endpoint altitudes, used as the height for the wind lookup.
      AverageAltitude = new Distance((fromWaypoint.Location.AltitudeMetres + toWaypoint.Location.AltitudeMetres)/2,
        DistanceUnit.Metres);

      // In Forecasted scope a missing wind service falls back to the given wind, or to calm. A failing
      // service also falls back to calm. Any other scope uses the fixed offline wind settings.
      if(SettingsManager.WindScope == WindScope.Forecasted)
      {
        if(windService == null)
          WindVelocity = windVelocity ?? WindVelocity.Calm;
        else
        {
          try
          {
            WindVelocity = windService.GetPoint((float)midPoint.Latitude, (float)midPoint.Longitude,
              AverageAltitude, waitForWind).Velocity;
          }
          catch(Exception e)
          {
            Logging.Instance.LogError("RouteBriefingGenerator.GenerateRouteLegsHtml() windService.GetPoint()", e);
            WindVelocity = WindVelocity.Calm;
          }
        }
      }
      else
      {
        WindVelocity = new WindVelocity(SettingsManager.WindDirectionOffline, SettingsManager.WindSpeedOffline);
      }

      // Calculate the fuel required for the leg
      Airspeed = fromWaypoint.Speed == null ? vehicle.CruiseSpeed : fromWaypoint.Speed.Value;
      // A waypoint's own speed and hourly burn override the vehicle's cruise speed and hourly
      // fuel.
      var hourlyFuelConsumption = fromWaypoint.HourlyFuelBurn == null ? vehicle.HourlyFuel : fromWaypoint.HourlyFuelBurn.Value;

      // The heading is corrected for the wind, and the groundspeed along the track follows from
      // that heading.
      RequiredHeading = WindVelocity.CalculateRequiredHeading(Bearing, Airspeed);
      Groundspeed = WindVelocity.CalculateGroundSpeed(RequiredHeading, Airspeed);

      // A zero groundspeed makes this infinite, or NaN when the distance is zero too; such values
      // are only logged here and capped below.
      var timeSeconds = Distance.Metres / Groundspeed.MetresPerSecond;
      if (float.IsInfinity(timeSeconds) || float.IsNaN(timeSeconds))
      {
        Logging.Instance.LogError("LegData..ctor - timeSeconds is invalid", timeSeconds.ToString());
        Logging.Instance.LogError(" - Airspeed m/s ", Airspeed.MetresPerSecond.ToString());
        Logging.Instance.LogError(" - Groundspeed m/s ", Groundspeed.MetresPerSecond.ToString());
        Logging.Instance.LogError(" - Wind Velocity m/s ", WindVelocity.Speed.MetresPerSecond.ToString());
        Logging.Instance.LogError(" - Wind Scope ", SettingsManager.WindScope.ToString());       
      }

      // When both waypoints carry a time, the leg time becomes their difference minus the
      // from-waypoint's hold, replacing the speed-based figure: 10:00 and 11:30 with a 15-minute
      // hold give 4500 s.
      if(fromWaypoint.WaypointTime != null && toWaypoint.WaypointTime != null)
      {
        timeSeconds = (float) (toWaypoint.WaypointTime.Time - fromWaypoint.WaypointTime.Time).TotalSeconds;
        if (fromWaypoint.HoldTime.TotalSeconds > 0)
          timeSeconds -= (float) fromWaypoint.HoldTime.TotalSeconds;
      }

        // NaN and anything over 86400 seconds, positive infinity included, become exactly one day.
        if (double.IsNaN(timeSeconds) || timeSeconds > 86400)
          timeSeconds = 86400;

      // Hours times hourly burn: 4500 s is 1.25 h, which at 40 L/h gives 50 L.
      var fuelLitres = (float)System.TimeSpan.FromSeconds(timeSeconds).TotalHours * hourlyFuelConsumption.Litres;

      FuelHourlyConsumption = hourlyFuelConsumption;

      // Add Startup/taxi/takeoff fuel
      var aircraft = vehicle as Aircraft;
      // Only an Aircraft, on the leg that starts at the route's first waypoint, adds startup, taxi
      // and takeoff fuel.
      if(aircraft != null && route.IndexOf(fromWaypoint) == 0)
        fuelLitres += aircraft.StartupTaxiTakeoffFuel.Litres;

      LegTime = System.TimeSpan.FromSeconds(timeSeconds);
      FuelConsumed = Volume.FromLitres(fuelLitres);

      FromWaypointHoldData = new HoldWaypointData(fromWaypoint);
      ToWaypointHoldData = new HoldWaypointData(toWaypoint);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Prefers the waypoint's own name, then the nearest item's name from the point lookup, then
    /// the waypoint's coordinates in the current coordinate format.
    /// </summary>
    private static string GetWaypointName(Waypoint waypoint, PointInformation pointInformation)
    {
      if (!string.IsNullOrEmpty(waypoint.Name))
        return waypoint.Name;

      if (pointInformation != null && !string.IsNullOrEmpty(pointInformation.ClosestItemName))
        return pointInformation.ClosestItemName;

      return Formatting.FormatCoordinate(UnitSettings.Current.CoordinateFormat, 3, waypoint.Location);
    }

    #endregion
  }

  public class HoldWaypointData
  {
    public readonly Waypoint Waypoint;
    public readonly Volume HoldFuelConsumed;

    #region Constructors

    internal HoldWaypointData(Waypoint waypoint)
    {
      Waypoint = waypoint;

      // Uses the waypoint's hold burn with no vehicle fallback, so a zero hold burn gives zero
      // fuel here.
      if(waypoint.HoldTime != TimeSpan.Zero)
      {
        HoldFuelConsumed = Volume.FromLitres(waypoint.HoldHourlyFuelBurn.Litres*(float) waypoint.HoldTime.TotalHours);
      }
      else
      {
        HoldFuelConsumed = Volume.Zero;
      }
    }

    /// <summary>
    /// Only a positive hold counts; zero means the waypoint has no hold.
    /// </summary>
    public bool HasValue
    {
      get { return Waypoint.HoldTime.TotalSeconds > 0; }
    }

    #endregion
  }

  public class RouteBriefingCellData
  {
    public RouteBriefingLegColumnType ColumnType { get; private set; }
    public string Text { get; set; }
    /// <summary>
    /// nfloat is the native-size float of the Apple platform bindings; the constructor leaves Width
    /// unset.
    /// </summary>
    public nfloat Width { get; set; }

    public RouteBriefingCellData(RouteBriefingLegColumnType columnType, string text)
    {
      this.ColumnType = columnType;
      this.Text = text;
    }
  }

  public class RouteBriefingLegPresentationData
  {
    public int LegNumber { get; private set; }
    public List<RouteBriefingCellData> CellData { get; private set; }

    public LegData LegData { get; private set; }
    public RouteBriefingFlags Flags { get; private set; }

    public RouteBriefingLegPresentationData(int legNumber, List<RouteBriefingCellData> cellData, LegData legData, RouteBriefingFlags flags)
    {
      this.LegNumber = legNumber;
      this.CellData = cellData;
      this.LegData = legData;
      this.Flags = flags;
    }
  }

  /// <summary>
  /// Header and footer rows use the same row type as legs and start as null, while RouteLegData
  /// starts as an empty list.
  /// </summary>
  public class RouteBriefingPresentationData
  {
    public List<RouteBriefingLegPresentationData> RouteLegData { get; private set; }
    public RouteBriefingLegPresentationData HeaderData { get; set; }
    public RouteBriefingLegPresentationData FooterData { get; set; }

    public RouteBriefingPresentationData()
    {
      RouteLegData = new List<RouteBriefingLegPresentationData>();
    }
  }
}
