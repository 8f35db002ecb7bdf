using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;

namespace Garvelin.RoutePlan.Gpx
{
	/// <summary>
	/// Reads a GPX 1.1 file (1.0 too): its loose waypoints as one route, each rte as a route and
	/// each trk as a flight log with its fixes.
	/// </summary>
	public class GpxImporter
	{
		GpxImporter()
		{
			Routes = new List<Route>();
			FlightLogs = new List<FlightLogDataWrapper>();
		}

		/// <summary>
		/// The file's wpt elements as one route named after the file; null when it has none.
		/// </summary>
		public Route WptRoute { get; private set; }

		public IList<Route> Routes { get; private set; }

		public IList<FlightLogDataWrapper> FlightLogs { get; private set; }

		public static GpxImporter FromFile(string path)
		{
			var root = XDocument.Load(path).Root;
			// 1.0 and 1.1 differ in namespace only for what is read here.
			var gpx = root.Name.Namespace;
			var importer = new GpxImporter();

			var wpts = root.Elements(gpx + "wpt").ToList();
			if (wpts.Count > 0)
			{
				importer.WptRoute = new Route { Name = Path.GetFileNameWithoutExtension(path) };
				foreach (var wpt in wpts)
					importer.WptRoute.Add(ReadWaypoint(wpt, gpx));
			}

			foreach (var rte in root.Elements(gpx + "rte"))
			{
				var route = new Route { Name = (string)rte.Element(gpx + "name") ?? Path.GetFileNameWithoutExtension(path) };
				foreach (var rtept in rte.Elements(gpx + "rtept"))
					route.Add(ReadWaypoint(rtept, gpx));
				importer.Routes.Add(route);
			}

			foreach (var trk in root.Elements(gpx + "trk"))
			{
				var fixes = ReadTrack(trk.Elements(gpx + "trkseg").SelectMany(seg => seg.Elements(gpx + "trkpt")).ToList(), gpx);
				if (fixes.Length > 1)
					importer.FlightLogs.Add(new FlightLogDataWrapper(fixes, FlightLogFor(fixes)));
			}

			return importer;
		}

		static Waypoint ReadWaypoint(XElement point, XNamespace gpx)
		{
			return new Waypoint(Coordinate(point, "lat"), Coordinate(point, "lon"),
				new Distance(Height(point, gpx), DistanceUnit.Metres)) { Name = (string)point.Element(gpx + "name") };
		}

		/// <summary>
		/// Points without a time are left out. GPX 1.1 carries no speed or course: they are taken
		/// from the step to each point from the one before (1.0's speed, in m/s, and course where a
		/// point has them); the first point takes the next step's.
		/// </summary>
		static GpsData[] ReadTrack(IList<XElement> points, XNamespace gpx)
		{
			var timed = points.Where(p => p.Element(gpx + "time") != null).ToList();
			var places = timed.Select(p => new Location(Coordinate(p, "lat"), Coordinate(p, "lon"), (float)Height(p, gpx))).ToList();
			var times = timed.Select(p => XmlConvert.ToDateTime((string)p.Element(gpx + "time"), XmlDateTimeSerializationMode.Utc)).ToList();

			var fixes = new GpsData[timed.Count];
			for (int i = 0; i < timed.Count; i++)
			{
				float knots = 0, course = 0;
				int a = i > 0 ? i - 1 : 0, b = i > 0 ? i : 1;
				if (b < timed.Count)
				{
					var seconds = (times[b] - times[a]).TotalSeconds;
					if (seconds > 0)
						knots = new Speed((float)(CalculationService.DistanceBetween(places[a], places[b]).Metres / seconds), SpeedUnit.Mps).Knots;
					course = CalculationService.GetBearing(places[a], places[b]).Degrees;
				}
				if (timed[i].Element(gpx + "speed") != null)
					knots = new Speed((float)(double)timed[i].Element(gpx + "speed"), SpeedUnit.Mps).Knots;
				if (timed[i].Element(gpx + "course") != null)
					course = (float)(double)timed[i].Element(gpx + "course");

				fixes[i] = new GpsData(times[i], places[i].Latitude, places[i].Longitude, places[i].AltitudeMetres, knots, course);
			}
			return fixes;
		}

		/// <summary>
		/// As the flight log summary names a log: by the airfields nearest its first and last fixes
		/// ("Unknown" where there is none), its file named by its start time.
		/// </summary>
		static FlightLog FlightLogFor(GpsData[] fixes)
		{
			var first = fixes[0];
			var last = fixes[fixes.Length - 1];
			var from = AirfieldService.Instance.GetClosestAirfield(first.Location);
			var to = AirfieldService.Instance.GetClosestAirfield(last.Location);

			return new FlightLog(first.Date.ToString(FlightLogService.FILENAME_DATE_FORMAT, CultureInfo.InvariantCulture), first.Date, last.Date,
				FlightLogService.GetTotalDistance(fixes), from == null ? "Unknown" : from.Name, to == null ? "Unknown" : to.Name);
		}

		static double Coordinate(XElement point, string name)
		{
			return double.Parse((string)point.Attribute(name), CultureInfo.InvariantCulture);
		}

		static double Height(XElement point, XNamespace gpx)
		{
			var ele = point.Element(gpx + "ele");
			return ele == null ? 0 : double.Parse(ele.Value, CultureInfo.InvariantCulture);
		}
	}
}
