using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;

namespace Garvelin.RoutePlan.Gpx
{
	/// <summary>
	/// Writes routes (as rte) and flight logs (as trk, one segment) into one GPX 1.1 file.
	/// </summary>
	public class GpxExporter
	{
		static readonly XNamespace Gpx = "http://www.topografix.com/GPX/1/1";

		readonly XElement _root;

		public GpxExporter()
		{
			_root = new XElement(Gpx + "gpx",
				new XAttribute("version", "1.1"),
				new XAttribute("creator", typeof(GpxExporter).Assembly.GetName().Name));
		}

		/// <summary>
		/// Writes one flight log to a GPX file of its own.
		/// </summary>
		public static void Export(FlightLog flightLog, string path)
		{
			var exporter = new GpxExporter();
			exporter.AddFlightLog(flightLog, null, null);
			exporter.SaveToFile(path);
		}

		/// <summary>
		/// The route, named, with one rtept per waypoint (its name and height).
		/// </summary>
		public void AddRouteAsRte(Route route)
		{
			var rte = new XElement(Gpx + "rte", new XElement(Gpx + "name", route.Name));
			foreach (Waypoint waypoint in route)
			{
				rte.Add(Point("rtept", waypoint, waypoint.Name));
			}
			_root.Add(rte);
		}

		/// <summary>
		/// The flight log as a track of its fixes (position, height, time). With no fixes given they
		/// are read from the log's file; with no name given the track takes the log's name.
		/// </summary>
		public void AddFlightLog(FlightLog flightLog, IList<GpsData> gpsData, string name)
		{
			if (gpsData == null)
				gpsData = FlightLogService.GetFlightLogDataForFlightLog(flightLog);

			var segment = new XElement(Gpx + "trkseg");
			foreach (var fix in gpsData)
			{
				var point = Point("trkpt", fix, null);
				point.Add(new XElement(Gpx + "time", XmlConvert.ToString(fix.Date, XmlDateTimeSerializationMode.Utc)));
				segment.Add(point);
			}
			_root.Add(new XElement(Gpx + "trk", new XElement(Gpx + "name", name ?? flightLog.Name), segment));
		}

		public void SaveToFile(string path)
		{
			new XDocument(new XDeclaration("1.0", "utf-8", null), _root).Save(path);
		}

		static XElement Point(string elementName, Location location, string name)
		{
			var point = new XElement(Gpx + elementName,
				new XAttribute("lat", location.Latitude.ToString(CultureInfo.InvariantCulture)),
				new XAttribute("lon", location.Longitude.ToString(CultureInfo.InvariantCulture)),
				new XElement(Gpx + "ele", location.AltitudeMetres.ToString(CultureInfo.InvariantCulture)));
			if (!string.IsNullOrEmpty(name))
				point.Add(new XElement(Gpx + "name", name));
			return point;
		}
	}
}
