/*
 * Builds a route briefing. GenerateRoutePresentationData turns the route, vehicle and current
 * settings into header, leg, hold and footer cell text. GenerateHtml renders that data, together
 * with airfield and navaid frequency tables and an en-route airspace table, into HtmlTemplate
 * through String.Format. Leg rows follow route order. A hold row is inserted after each leg that
 * reaches a holding waypoint, and before the first leg when the departure waypoint holds.
 * _currentFuelLoad is shared running state: it is reset at the start of each generation and
 * reduced as leg and hold rows are built, so those rows must be produced in route order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Garvelin.Components.Common.Extensions;
using Garvelin.Core;
using Garvelin.KML;

using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Service.Classes;
using PRITEDEX.Freedom.Settings;
using Garvelin.Weather;
using System.Web;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.DataAccess;
using Garvelin.Vector.Domain;
using PRITEDEX.Freedom.DataAccess.Obstructions;

namespace Garvelin.RoutePlan
{
	/// <summary>
	/// Generates route briefing/navlog data for presentation.
	/// </summary>
	public class RouteBriefingGenerator
	{
		#region Internal Data

		/// <summary>
		/// Format string for the whole page, filled by String.Format in GenerateHtml. CSS braces
		/// are doubled so String.Format emits them literally. The placeholders are {0} route legs
		/// table, {1} airfield frequencies, {2} navaid frequencies, {3} airspace table, {4} image
		/// URL, {5} encoded vehicle and route title, and {6} the wind scope text. The embedded
		/// script writes the browser's current date unless GenerateHtml substitutes a departure
		/// time.
		/// </summary>
		private const string HtmlTemplate =
			"<html>\r\n" +
			"<head><meta http-equiv='x-ua-compatible' content='ie=edge'>\r\n" +
			"\t<meta name='viewport' content='width=device-width, initial-scale=1'>\r\n" +
			"<link rel='StyleSheet' HREF='normalize.css'/>\r\n" +
			"<style>\r\n" +
			"\t\tbody {{\r\n" +
			"\t\t\tfont-family:Helvetica;\r\n" +
			"\t\t\tmargin:0px;\r\n" +
			"\t\t\tpadding:0px;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.pagetitle {{\r\n" +
			"\t\t\tfont-weight:bold;\r\n" +
			"\t\t\tfont-size:larger;\r\n" +
			"\t\t\tbackground-color:#000;\r\n" +
			"\t\t\tcolor:white;\r\n" +
			"\t\t\tpadding-left:22px;\r\n" +
			"\t\t\tpadding-top:7px;\r\n" +
			"\t\t\tpadding-bottom:7px;\r\n" +
			"\t\t\tmargin-bottom:12px;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.sectiontitle {{\r\n" +
			"\t\t\tfont-weight:bold;\r\n" +
			"\t\t\tfont-size:large;\r\n" +
			"\t\t\tbackground-color:#000;\r\n" +
			"\t\t\tcolor:white;\r\n" +
			"\t\t\tpadding-left:22px;\r\n" +
			"\t\t\tpadding-top:7px;\r\n" +
			"\t\t\tpadding-bottom:7px;\r\n" +
			"\t\t\tmargin-bottom:12px;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.date {{\r\n" +
			"\t\t\ttext-align:center;\r\n" +
			"\t\t\tvertical-align:middle;\r\n" +
			"\t\t\tmargin-right:12px;\r\n" +
			"\t\t\tmargin-top:10px;\r\n" +
			"\t\t\tpadding-right:5px;\r\n" +
			"\t\t\tpadding-left:5px;\r\n" +
			"\t\t\tfont-weight:bold;\r\n" +
			"\t\t\tbackground-color:#66ccfe;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.title {{\r\n" +
			"\t\t\ttext-align:center;\r\n" +
			"\t\t\tvertical-align:middle;\r\n" +
			"\t\t\tborder:1px solid gray;\r\n" +
			"\t\t\tdisplay:table-cell;\r\n" +
			"\t\t\tpadding-right:5px;\r\n" +
			"\t\t\tpadding-left:5px;\r\n" +
			"\t\t\tfont-weight:bold;\r\n" +
			"\t\t\tbackground-color:#66ccfe;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.text {{\r\n" +
			"\t\t\tcolor:#111;\r\n" +
			"\t\t\ttext-align:center;\r\n" +
			"\t\t\tvertical-align:middle;\r\n" +
			"\t\t\tborder:1px solid gray;\r\n" +
			"\t\t\tdisplay:table-cell;\r\n" +
			"\t\t\tpadding-right:5px;\r\n" +
			"\t\t\tpadding-left:5px;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.textbold {{\r\n" +
			"\t\t\tcolor:#111;\r\n" +
			"\t\t\ttext-align:center;\r\n" +
			"\t\t\tvertical-align:middle;\r\n" +
			"\t\t\tborder:1px solid gray;\r\n" +
			"\t\t\tdisplay:table-cell;\r\n" +
			"\t\t\tpadding-right:5px;\r\n" +
			"\t\t\tpadding-left:5px;\r\n" +
			"\t\t\tfont-weight:bold;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.plogtable {{\r\n" +
			"\t\t\tdisplay:inline-table;\r\n" +
			"\t\t\tpadding-left:10px;\r\n" +
			"\t\t\tpadding-right:10px;\r\n" +
			"\t\t\tpadding-bottom:10px;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.plogtablesidebyside {{\r\n" +
			"\t\t\tdisplay:inline-table;\r\n" +
			"\t\t\tvertical-align:top;\r\n" +
			"\t\t\tpadding-left:10px;\r\n" +
			"\t\t\tpadding-bottom:10px;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.row {{\r\n" +
			"\t\t\tdisplay:table-row;\r\n" +
			"\t\t\t/*margin-top:auto;*/\r\n" +
			"\t\t\t/*break-after:always;*/\r\n" +
			"\t\t\t/*break-inside: avoid;*/\r\n" +
			"\t\t}}\r\n" +
			"\t\t.rowalternate {{\r\n" +
			"\t\t\tdisplay:table-row;\r\n" +
			"\t\t\tbackground-color:#d6d6e0;\r\n" +
			"\t\t\t/*margin-top:auto;*/\r\n" +
			"\t\t\t/*break-after:always;*/\r\n" +
			"\t\t\t/*break-inside: avoid;*/\r\n" +
			"\t\t}}\r\n" +
			"\t\t.heading {{\r\n" +
			"\t\t\tdisplay:table-row;\r\n" +
			"\t\t\t/*margin-top:auto;*/\r\n" +
			"\t\t\tbackground-color:#d6d6e1;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.footer {{\r\n" +
			"\t\t\t/*margin-top:auto;*/\r\n" +
			"\t\t\tdisplay:table-row;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.foot {{\r\n" +
			"\t\t\ttext-align:center;\r\n" +
			"\t\t\tborder:1px solid gray;\r\n" +
			"\t\t\tdisplay:table-cell;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.footbold {{\r\n" +
			"\t\t\ttext-align:center;\r\n" +
			"\t\t\tborder:1px solid gray;\r\n" +
			"\t\t\tdisplay:table-cell;\r\n" +
			"\t\t\tfont-weight:bold;\r\n" +
			"\t\t}}\r\n" +
			"\t\t.footblank {{\r\n" +
			"\t\t\ttext-align:center;\r\n" +
			"\t\t\tdisplay:table-cell;\r\n" +
			"\t\t}}\r\n" +
			"\t\t#legtablecontainer {{\r\n" +
			"\t\t\ttext-align:center;\r\n" +
			"\t\t\twidth:100%\r\n" +
			"\t\t}}\r\n" +
			"\t\t@media print {{\r\n" +
			"\t\t\ttable {{ display: block; page-break-inside:auto }}\r\n" +
			"    \t\ttr    {{ display: block; page-break-inside:avoid; page-break-after:auto }}\r\n" +
			"   \t\t\tthead {{ display: block; display:table-header-group }}\r\n" +
			"    \t\ttfoot {{ display: block; display:table-footer-group }}\r\n" +
			"    \t}}\r\n" +
			"\t</style>\r\n" +
			"</head>\r\n" +
			"<body>\r\n" +
			"\t<div class='pagetitle'>{5}</div>\r\n" +
			"\t\r\n" +
			"\t<span class='plogtablesidebyside'>\r\n" +
			"\t\t<div>\r\n" +
			"\t\t\t<img src='{4}' style='height:68px' />\r\n" +
			"\t\t</div>\r\n" +
			"\t</span>\r\n" +
			"\t<span class='plogtablesidebyside'>\r\n" +
			"\t\t<div class='row'>\r\n" +
			"\t\t\t<!--<div class='title'>Engine Start</div><div class='text' style='width:110px;height:35px;'></div>\r\n" +
			"\t\t\t<div class='title'>Takeoff</div><div class='text' style='width:110px;height:35px;'></div>-->\r\n" +
			"\t\t\t<div data>\r\n" +
			"\t\t\t\t<br/>\r\n" +
			"\t\t\t\tRoute Briefing for <script language=\"javascript\">\r\n" +
			"\t\t\t\t\tvar today = new Date();\r\n" +
			"\t\t\t\t\tdocument.write(today);\t\t\t\t\t\r\n" +
			"\t\t\t\t</script>\r\n" +
			"\t\t\t\t<br/>\r\n" +
			"\t\t\t\tUsing {6}\r\n" +
			"\t\t\t</div>\r\n" +
			"\t\t</div>\r\n" +
			"\t\t<!--<div class='row'>\r\n" +
			"\t\t\t<div class='title'>Landing</div><div class='text' style='width:110px;height:35px;'></div>\r\n" +
			"\t\t\t<div class='title'>Engine Stop</div><div class='text' style='width:110px;height:35px;'></div>\r\n" +
			"\t\t</div>-->\r\n" +
			"\t</span>\r\n" +
			"\t<br /><br />\r\n" +
			"\t\r\n" +
			"\t<div class='sectiontitle'>Route Legs</div>\r\n" +
			"\t{0}\r\n" +
			"\t<br />\r\n" +
			"\t\r\n" +
			"\t<div class='sectiontitle'>Frequencies</div>\r\n" +
			"\t{1}&nbsp;&nbsp;{2}\r\n" +
			"\t<br /><br />\r\n" +
			"\t\r\n" +
			"\t<div class='sectiontitle'>Enroute Airspace</div>\r\n" +
			"\t{3}\r\n" +
			"</body></html>";

		/// <summary>
		/// Serialises calls to the shared TerrainMapper's ProfileRoute while minimum safe altitudes
		/// are computed.
		/// </summary>
		private readonly object _terrainMapperLock = new object();
		private TerrainMapper _terrainMapper = TerrainMapper.Instance;

		/// <summary>
		/// The route being briefed; waypoint order and IndexOf lookups drive hold-row placement and
		/// MSA indexing.
		/// </summary>
		private readonly Route _route;

		private readonly Vehicle _vehicle;

		/// <summary>
		/// Combined with _useWindForecast to decide whether the wind service is passed to
		/// RouteBriefingData.Generate.
		/// </summary>
		private readonly bool _hasInternetConnection;

		private readonly string _imageFileUrl;

		private readonly PointOfInterestManager _pointOfInterestManager;

		private readonly bool _useWindForecast;

		/// <summary>
		/// Null until SetTargetArrivalTime is called; while null, every arrival-time cell in
		/// time-on-target mode shows "--:--:--".
		/// </summary>
		private DateTime? _targetArrivalTime;

		/// <summary>
		/// Running fuel total in the vehicle's fuel units; leg and hold rows subtract from it when
		/// the RemainingFuel column is selected.
		/// </summary>
		private float _currentFuelLoad;

		private WindVelocity _windVelocity;

		/// <summary>
		/// Selects how arrival times are shown: from target-time scheduling when true, otherwise as
		/// _departureTime plus elapsed route time.
		/// </summary>
		private bool _isTimeOnTarget;

		/// <summary>
		/// Recomputed at the start of each GenerateRoutePresentationData call from settings or the
		/// clock.
		/// </summary>
		private DateTime _departureTime;

		#endregion

		#region Public Members

		/// <summary>
		/// Initializes a new <c>RouteBriefingGenerator</c>.
		/// </summary>
		public RouteBriefingGenerator(PointOfInterestManager pointOfInterestManager, Route route, Vehicle vehicle, bool hasInternetConnection, string imageFileUrl, bool useWindForecast, WindVelocity windVelocity, bool isToT)
		{
			_pointOfInterestManager = pointOfInterestManager;
			_route = route;
			_vehicle = vehicle;
			_hasInternetConnection = hasInternetConnection;
			_imageFileUrl = imageFileUrl;
			_useWindForecast = useWindForecast;
			// A null wind falls back to WindVelocity.Calm, so later wind use never sees null.
			_windVelocity = windVelocity ?? WindVelocity.Calm;
			// Start fuel is converted into the vehicle's own fuel units, the unit every later fuel
			// subtraction uses.
			_currentFuelLoad = _vehicle.StartFuel.GetValue(vehicle.FuelUnits);
			// -1 marks that no target waypoint has been chosen yet.
			TargetWaypointIndex = -1;
			_isTimeOnTarget = isToT;
		}

		/// <summary>
		/// Sets the expected arrival time at the target waypoint.
		/// </summary>
		public void SetTargetArrivalTime(DateTime arrivalTime, int targetWaypointIndex)
		{
			// Both values are stored together; the arrival time is then passed to
			// RouteBriefingData.Generate on the next generation.
			_targetArrivalTime = arrivalTime;
			TargetWaypointIndex = targetWaypointIndex;
		}

		/// <summary>
		/// Gets and sets the route waypoint number chosen to arrive at a desired time.
		/// </summary>
		public int TargetWaypointIndex { get; set; }

		/// <summary>
		/// Gets the presentation data.
		/// </summary>
		public RouteBriefingPresentationData PresentationData { get; private set; }

		/// <summary>
		/// Generates a presentation-ready object from the route briefing data.
		/// </summary>
		public RouteBriefingPresentationData GenerateRouteBriefingData(RouteBriefingLegColumnType[] legColumns)
		{
			// Runs the same pipeline as GenerateHtml but returns only the cell data; the airfield
			// and navaid lists it produces are discarded.
			IList<PRITEDEX.Freedom.DataAccess.Airfields.AirfieldWrapper> airfields;
			IList<PRITEDEX.Freedom.DataAccess.Navaids.NavaidWrapper> navaids;
			return GenerateRoutePresentationData(legColumns, out airfields, out navaids);
		}

		/// <summary>
		/// Generates all the HTML.
		/// </summary>
		public string GenerateHtml(DateTime departureTime)
		{
			var legColumns = SettingsManager.ActiveRouteBriefingLegColumns.Convert(lc => (RouteBriefingLegColumnType)lc);

			IList<PRITEDEX.Freedom.DataAccess.Airfields.AirfieldWrapper> airfields;
			IList<PRITEDEX.Freedom.DataAccess.Navaids.NavaidWrapper> navaids;
			// Setting values are cast to the column enum. Their order sets the column order of the
			// header, leg, hold and footer rows.
			var legColumnsType = SettingsManager.ActiveRouteBriefingLegColumns.Convert(lc => (RouteBriefingLegColumnType)lc).ToArray();
			var presentationData = GenerateRoutePresentationData(legColumnsType,
				out airfields,
				out navaids);

			// Presentation data must be generated first, because it also fills the airfield and
			// navaid lists used by the two frequency tables.
			var routeContent = GenerateRouteLegsHtml(presentationData);
			var frequenciesContent = GenerateFrequencyTableHtml(airfields);
			var frequenciesNavaidsContent = GenerateNavaidFrequencyTableHtml(navaids);
			var airspaceContent = GenerateAirspaceTableHtml();
			// Placed in slot {6}, shown after "Using" in the page heading.
			var windscope = $"wind: {SettingsManager.WindScope}";

			// When departureTime is not equal to DateTime.Now at this moment, the script's
			// document.write(today) is replaced with the departure time's ToString text before
			// formatting. The title is HTML-encoded; the table fragments are inserted as built.
			return String.Format(
				departureTime == DateTime.Now ? HtmlTemplate : HtmlTemplate.Replace("document.write(today);", $"document.write(\"{departureTime.ToString()}\");"),
				routeContent,
				frequenciesContent,
				frequenciesNavaidsContent,
				airspaceContent,
				_imageFileUrl,
				HttpUtility.HtmlEncode(string.Format("{0}: {1}", _vehicle.Name, RouteManager.GenerateRouteName(_route))),
				windscope
				);
		}

		#endregion

		#region Internal Members

		private string GenerateRouteLegsHtml(RouteBriefingPresentationData presentationData)
		{
			// Body rows alternate between "row" and "rowalternate" styles. Hold rows are entries
			// too, so they take part in the alternation.
			StringBuilder routeRowsHtml = new StringBuilder();
			bool alternateRow = false;
			foreach (RouteBriefingLegPresentationData legData in presentationData.RouteLegData)
			{
				GenerateRouteLegHtml(routeRowsHtml, legData, alternateRow);
				alternateRow = !alternateRow;
			}

			StringBuilder routeHeadingHtml = new StringBuilder();
			StringBuilder routeFooterHtml = new StringBuilder();

			// FuelBurningRate never gets a heading, which keeps header cells aligned with leg
			// cells that also skip it.
			foreach (var legColumn in presentationData.HeaderData.CellData)
			{
				if (legColumn.ColumnType != RouteBriefingLegColumnType.FuelBurningRate)
				{
					routeHeadingHtml.Append(RouteBriefingHtmlTemplates.RouteLegTableHeading(legColumn.Text));
				}
			}

			// Footer cells are all rendered bold and already exclude FuelBurningRate because the
			// footer builder skips it.
			foreach (var legColumn in presentationData.FooterData.CellData)
			{
				routeFooterHtml.Append(RouteBriefingHtmlTemplates.RouteFooterCellBold(legColumn.Text));
			}

			return RouteBriefingHtmlTemplates.RouteLegTable(routeHeadingHtml.ToString(), routeRowsHtml.ToString(), routeFooterHtml.ToString());
		}

		private void GenerateRouteLegHtml(StringBuilder html, RouteBriefingLegPresentationData legData, bool alternateRow)
		{
			// Builds one table row; cell order is the order of legData.CellData.
			StringBuilder rowHtml = new StringBuilder();

			foreach (RouteBriefingCellData cellData in legData.CellData)
			{
				// Target rows are bolded across every cell.
				bool doBold = (legData.Flags & RouteBriefingFlags.IsTarget) > 0;
				// Hold rows bold only their arrival-time cell, unless they are also the target.
				if ((legData.Flags & RouteBriefingFlags.IsHold) > 0 &&
						cellData.ColumnType == RouteBriefingLegColumnType.ArrivalTimeAtWaypoint)
				{
					doBold = true;
				}
				bool doPadding = true;
				string text = cellData.Text;
				// For normal legs, the name cell shows the encoded from and to names on two lines
				// with no padding. Hold rows keep their "Hold" text.
				if (cellData.ColumnType == RouteBriefingLegColumnType.LegName && (legData.Flags & RouteBriefingFlags.IsHold) == 0)
				{
					text = String.Format("{0}<br />{1}", HttpUtility.HtmlEncode(legData.LegData.FromName), HttpUtility.HtmlEncode(legData.LegData.ToName));
					doPadding = false;
				}
				if (doBold)
				{
					rowHtml.Append(RouteBriefingHtmlTemplates.RouteRowCellBold(text, doPadding));
				}
				else
				{
					rowHtml.Append(RouteBriefingHtmlTemplates.RouteRowCell(text, doPadding));
				}
			}

			// The row wrapper class picks the plain or shaded style from CSS in HtmlTemplate.
			html.Append(RouteBriefingHtmlTemplates.DivOfClass(alternateRow ? "rowalternate" : "row", rowHtml.ToString()));
		}

		private string GenerateFrequencyTableHtml(IList<PRITEDEX.Freedom.DataAccess.Airfields.AirfieldWrapper> airfields)
		{
			var rows = new StringBuilder();
			var altRow = false;

			// Emits one row per frequency. All rows of one airfield share a shade; for example, an
			// airfield with three frequencies gives three "row" lines and the next airfield starts
			// on "rowalternate".
			for (int i = 0; i < airfields.Count; i++)
			{
				var airfield = airfields[i];
				foreach (var freq in airfield.Frequencies)
				{
					rows.AppendFormat(@"<div class='{0}'>
	<span class='text'>{1}</span><span class='text'>{2}</span><span class='text'>{3}</span>
</div>", altRow ? "rowalternate" : "row", HttpUtility.HtmlEncode(airfield.Name),
		HttpUtility.HtmlEncode(Vocab.GetEnumText(freq.Type, false)), freq.Value.ToString("0.000"));
				}

				// Airfields without frequencies add no rows, so the shading is not toggled for
				// them and alternation stays unbroken.
				if (airfield.Frequencies.Count > 0)
					altRow = !altRow;
			}

			return string.Format(@"<span id='airfieldfrequencies' class='plogtablesidebyside'>
		<div class='heading'>
			<span class='title'>Name</span><span class='title'>Type</span><span class='title'>Frequency</span>
		</div>
		{0}
	</span>", rows.ToString());
		}

		private string GenerateNavaidFrequencyTableHtml(IList<PRITEDEX.Freedom.DataAccess.Navaids.NavaidWrapper> navaids)
		{
			var rows = new StringBuilder();
			// Builds the dot-dash rendering of each identifier shown in the Morse Code column.
			var morseCodeGenerator = new MorseCodeGenerator();
			var altRow = false;

			for (int i = 0; i < navaids.Count; i++)
			{
				var navaid = navaids[i];
				// Type =>  TACAN = 1, VOR_DME =2, VOR=4, NDB_DME=8, INT=16, Marker=32, LOM=64, MOM=128, IM=256, OM=512, NDB=1024, OM_NDB=2048, CIV_NDB=4096, DME=8192, DME_I=16384, DME_NDB=32768, DME_Normal=65536, DME_Only=131072, DME_Accurate=262144
				// Frequency = 0 then no show. Not valid for display
				if (navaid.Frequency != 0 &&
					navaid.NavaidType != NAVAIDType.IfrIntersection &&
					navaid.NavaidType != NAVAIDType.NDB_DME)
				{
					// TACAN frequencies are labelled in kHz; every other shown type is labelled in
					// mHz. The number itself is printed to three decimals either way.
					var freqUnits = navaid.NavaidType == NAVAIDType.TACAN ? FrequencyUnit.kHz : FrequencyUnit.mHz;
					rows.AppendFormat(@"<div class='{0}'>
	<span class='text'>{1}</span><span class='text'>{2}</span><span class='text'>{3}</span><span class='text'>{4}</span>
</div>", altRow ? "rowalternate" : "row",
		HttpUtility.HtmlEncode(navaid.Identifier),
		morseCodeGenerator.StringToMorseCode(navaid.Identifier),
		HttpUtility.HtmlEncode(Vocab.GetEnumText(navaid.NavaidType, false)),
		navaid.Frequency.ToString("0.000")+ " " + Vocab.GetEnumText(freqUnits));

					// Shading toggles only for rows actually written, so skipped navaids leave no
					// gaps in the alternation.
					altRow = !altRow;
				}
			}

			return string.Format(@"<span id='navaidfrequencies' class='plogtablesidebyside'>
		<div class='heading'>
			<span class='title'>Name</span>
			<span class='title'>Morse Code</span>
			<span class='title'>Type</span>
			<span class='title'>Frequency</span>
		</div>
		{0}
	</span>", rows.ToString());
		}

		private string GenerateAirspaceTableHtml()
		{
			StringBuilder rows = new StringBuilder();
			bool alternate = false;
			// The service is disposed when the using block ends, after all en-route airspaces have
			// been read.
			using (AirspaceInfoService airspaceService = new AirspaceInfoService())
			{
				foreach (AirspaceInfo airspace in airspaceService.GetAirspaceEnRoute(this._route))
				{
					// Newlines are turned into HTML breaks after encoding. In the name the newline
					// is kept before the break; in the description it is replaced by it.
					rows.AppendFormat(@"<div class='{0}'>
	<span class='text'>{1}</span><span class='text'>{2}</span><span class='text'>{3}</span>
</div>", alternate ? "rowalternate" : "row",
		HttpUtility.HtmlEncode(airspace.Name).Replace("\n", "\n<br />"),
		HttpUtility.HtmlEncode(Vocab.GetEnumText(airspace.Class, false)),
		HttpUtility.HtmlEncode(airspace.Description).Replace("\n", "<br />"));

					alternate = !alternate;
				}
			}

			return String.Format(@"<div id='waypoints' class='plogtable'>
		<div class='heading'>
			<span class='title'>Name</span>
			<span class='title'>Class</span>
			<span class='title'>Description</span>
		</div>
		{0}
	</div>", rows.ToString());
		}

		private RouteBriefingPresentationData GenerateRoutePresentationData(RouteBriefingLegColumnType[] legColumns,
			out IList<PRITEDEX.Freedom.DataAccess.Airfields.AirfieldWrapper> airfields,
			out IList<PRITEDEX.Freedom.DataAccess.Navaids.NavaidWrapper> navaids)
		{
			// The departure time comes from settings when enabled, otherwise from the clock. It
			// anchors every non-target arrival time.
			if (SettingsManager.UseDepartureTime)
			{
				_departureTime = SettingsManager.DepartureTime;
			}
			else
			{
				_departureTime = DateTime.Now;
			}

			RouteBriefingPresentationData presentationData = new RouteBriefingPresentationData();

			#region Header Row

			// The header always starts with leg number and leg name, followed by the selected
			// columns in setting order, minus FuelBurningRate.
			List<RouteBriefingCellData> cells = new List<RouteBriefingCellData>();
			cells.Add(new RouteBriefingCellData(RouteBriefingLegColumnType.LegNumber, Vocab.GetEnumText(RouteBriefingLegColumnType.LegNumber)));
			cells.Add(new RouteBriefingCellData(RouteBriefingLegColumnType.LegName, Vocab.GetEnumText(RouteBriefingLegColumnType.LegName)));

			foreach (var legColumn in legColumns)
			{
				if (legColumn != RouteBriefingLegColumnType.FuelBurningRate)
				{
					cells.Add(new RouteBriefingCellData(legColumn, Vocab.GetEnumText(legColumn)));
				}
			}

			// Header and footer rows use leg number 0, null leg data and their own flag.
			presentationData.HeaderData = new RouteBriefingLegPresentationData(0, cells, null, RouteBriefingFlags.IsHeader);

			#endregion

			#region Generate Leg Rows

			// Wind forecasts are consulted only when both an internet connection and forecast use
			// are enabled; otherwise null is passed.
			WindService windService = this._hasInternetConnection && _useWindForecast ? WindService.Instance : null;
			// A 3000 m distance passed to RouteBriefingData.Generate as the proximity distance.
			var proximityDistance = new Distance(3000, DistanceUnit.Metres);
			RouteBriefingData routeBriefingData = RouteBriefingData.Generate(this._route,
				this._vehicle,
				windService,
				_pointOfInterestManager,
				proximityDistance,
				_targetArrivalTime, _windVelocity, true);
			// These out lists are filled from the briefing data and later feed the two frequency
			// tables.
			airfields = routeBriefingData.Airfields;
			navaids = routeBriefingData.Navaids;

			#region Calculate MSA

			var processingCancelled = false;
			// One entry per waypoint, but only entries 0 to Count-2 are written, one for each leg
			// from waypoint i-1 to i. The last entry stays 0.
			int[] waypointMeasuredMinimumSafeAltitudeFeet = new int[_route.Count];
			for (int i = 1; i < this._route.Count; i++)
			{
				Waypoint wp1 = this._route[i - 1];
				Waypoint wp2 = this._route[i];

				IList<Distance> elevationDatapoints;
				// ProfileRoute runs on the shared mapper under the lock.
				lock (_terrainMapperLock)
				{
					elevationDatapoints = _terrainMapper.ProfileRoute(wp1.Location, wp2.Location);
				}

				// Starting at 0 means negative elevations never lower the datum; the highest
				// profile point is rounded up to whole feet.
				int minAltitudeDatum = 0;
				for (int dpi = 0; dpi < elevationDatapoints.Count; dpi++)
				{
					if (elevationDatapoints[dpi].Feet > minAltitudeDatum)
					{
						minAltitudeDatum = (int)Math.Ceiling(elevationDatapoints[dpi].Feet);
					}
				}

				// The circle radius is half the configured check width.
				var routeWidth = new Distance((float)(SettingsManager.MSAEnrouteCheckWidth.Metres / 2), DistanceUnit.Metres);
				var wp2Bearing = CalculationService.GetBearing(wp1.Location, wp2.Location);
				var gcLength = CalculationService.DistanceBetween(wp1.Location, wp2.Location);
				// Sample spacing equals the radius. For example, a 10,000 m leg with a 2000 m
				// check width gives a 1000 m radius, 10 segments and 11 sample points at 0, 1000,
				// ... 10,000 m from wp1.
				var gcNumberSegments = Math.Ceiling(gcLength.Metres / routeWidth.Metres);
				var gcSourceDistance = CalculationService.DistanceBetween(wp1.Location.Longitude, wp1.Location.Latitude,
					wp2.Location.Longitude, wp2.Location.Latitude);

				for (int gci = 0; gci < gcNumberSegments + 1; gci++)
				{
					// Each sample point lies along the initial bearing from wp1 at an equal
					// fraction of the leg length; the result uses X as longitude and Y as
					// latitude.
					var sectionWaypoint = CalculationService.PointInDirectionAtDistance(wp1.Location, wp2Bearing, (gcSourceDistance / gcNumberSegments) * gci);
					Distance highestValueInCircle = this._terrainMapper.GetHighestValueInCircle(new Location(sectionWaypoint.Y, sectionWaypoint.X, new Distance(minAltitudeDatum, DistanceUnit.Feet)), routeWidth, out processingCancelled);

					if (processingCancelled && highestValueInCircle.Feet > minAltitudeDatum)
					{
						minAltitudeDatum = (int)Math.Ceiling(highestValueInCircle.Feet);
					}

					if (!processingCancelled)
					{
						minAltitudeDatum = int.MaxValue;
					}
				}

				// When obstruction data is installed, obstructions between the waypoints can raise
				// the datum further.
				if (SettingsManager.ObstructionsInstalled)
				{
					// The final leg checks obstructions out to 10 NM beyond its end waypoint;
					// other legs use 1000 m.
					Distance endProximity = wp2 == this._route.Last() ? new Distance(10, DistanceUnit.NauticalMiles) : Distance.FromMeters(1000);
					IList<VectorWrapper<ObstructionDefinition2>> resultList = ObstructionAlert.Instance.EvaluateBetweenLocations(wp1, wp2, endProximity, SettingsManager.MSAEnrouteCheckWidth, Distance.FromMeters(SettingsManager.ObstructionMinHeightMetres));
					foreach (var obstruction in resultList)
					{
						// The obstruction top is converted from metres to feet and truncated to
						// whole feet. It replaces the datum only when higher, so an int.MaxValue
						// datum is never replaced.
						if (Distance.FromMeters(obstruction.WrappedEntity.TopMetres).Feet > minAltitudeDatum)
						{
							minAltitudeDatum = (int)Distance.FromMeters(obstruction.WrappedEntity.TopMetres).Feet;
						}
					}
				}

				// Adds the safety allowance, rounded up to feet, except when the datum is the
				// int.MaxValue no-data marker; skipping the addition avoids overflow and lets the
				// MSA cell show "No Data".
				waypointMeasuredMinimumSafeAltitudeFeet[i - 1] = minAltitudeDatum != int.MaxValue ? minAltitudeDatum + (int)Math.Ceiling(SettingsManager.MSASafetyNetAllowance.Feet) : minAltitudeDatum;
			}

			#endregion

			// Calculate the current fuel amount too.
			_currentFuelLoad = this._vehicle.StartFuel.GetValue(this._vehicle.FuelUnits);

			// legIndex maps each leg to its MSA entry, so the leg count must not exceed the
			// route's waypoint count.
			int legIndex = 0;
			foreach (var leg in routeBriefingData.LegData)
			{
				// Leg numbers are 1-based. Each call may also append hold rows, so RouteLegData
				// can hold more entries than there are legs.
				GenerateRouteLegPresentationData(legIndex + 1, presentationData, leg, legColumns, waypointMeasuredMinimumSafeAltitudeFeet[legIndex]);
				legIndex++;
			}

			#endregion

			#region Generate Footer Row

			// The footer mirrors the header's columns and holds route totals; columns without a
			// total get an empty cell.
			DistanceUnit distanceUnit = UnitSettings.Current.DistanceUnit;
			string distanceSuffix = Vocab.GetEnumText(distanceUnit);
			cells = new List<RouteBriefingCellData>();
			cells.Add(new RouteBriefingCellData(RouteBriefingLegColumnType.LegNumber, ""));
			cells.Add(new RouteBriefingCellData(RouteBriefingLegColumnType.LegName, ""));
			for (int i = 0; i < legColumns.Length; i++)
			{
				RouteBriefingLegColumnType legColumn = legColumns[i];
				if (legColumn != RouteBriefingLegColumnType.FuelBurningRate)
				{
					string cellText;
					switch (legColumn)
					{
						case RouteBriefingLegColumnType.Distance:
							cellText = String.Concat(routeBriefingData.Distance.GetValue(distanceUnit).ToString("0.0"), distanceSuffix);
							break;
						// A negative route time is shown as dashes instead of a formatted
						// duration.
						case RouteBriefingLegColumnType.Time:
							var routeTime = routeBriefingData.RouteTime;
							if (routeTime.Ticks < 0)
							{
								cellText = "--:--:--";
							}
							else
							{
								cellText = routeTime.RoundSeconds().ToFormattedString(true, false);
							}
							break;
						// Negative total fuel is shown as dashes; otherwise it is converted to the
						// vehicle's fuel units.
						case RouteBriefingLegColumnType.FuelConsumed:
							if (routeBriefingData.Fuel.Litres < 0)
							{
								cellText = "---";
							}
							else
							{
								cellText = string.Concat(routeBriefingData.Fuel.GetValue(_vehicle.FuelUnits).ToString("0.0"), " ", Vocab.GetEnumText(_vehicle.FuelUnits));
							}
							break;
						// In time-on-target mode this shows the computed completion time, or
						// dashes without a target time. Otherwise it is departure plus total route
						// time; for example, 09:00:00 plus 01:12:30 gives 10:12:30.
						case RouteBriefingLegColumnType.ArrivalTimeAtWaypoint:
							if (_isTimeOnTarget)
							{
								cellText = !_targetArrivalTime.HasValue ? "--:--:--" : routeBriefingData.RouteCompletionTime.ToString("HH:mm:ss");
							}
							else
							{
								cellText = (_departureTime + routeBriefingData.RouteTime).ToString("HH:mm:ss");
							}
							break;
						// This reads the running total after every leg and hold row has subtracted
						// from it. Those rows only subtract when this same column is selected, so
						// the value is consistent.
						case RouteBriefingLegColumnType.RemainingFuel:
							if (_currentFuelLoad < 0)
							{
								cellText = "---";
							}
							else
							{
								cellText = string.Format("{0:0.0} {1}", _currentFuelLoad, Vocab.GetEnumText(_vehicle.FuelUnits));
							}
							break;
						default:
							cellText = "";
							break;
					}
					cells.Add(new RouteBriefingCellData(legColumn, cellText));
				}
			}

			presentationData.FooterData = new RouteBriefingLegPresentationData(0, cells, null, RouteBriefingFlags.IsFooter);

			#endregion

			return presentationData;
		}

		private void GenerateRouteLegPresentationData(int legNumber, RouteBriefingPresentationData presentationData, LegData legData, RouteBriefingLegColumnType[] legColumns, int minimumSafeAltitudeFeet)
		{
			// Holds at the departure waypoint belong before the first leg row, so they are added
			// here, ahead of that leg.
			if (_route.IndexOf(legData.FromWaypoint) == 0)
			{
				AddHoldRowPresentationData(legNumber, presentationData, legColumns, legData,
					legData.FromWaypointHoldData, legData.FromWaypointArriveTime);
			}

			DistanceUnit distanceUnit = UnitSettings.Current.DistanceUnit;
			string distanceSuffix = Vocab.GetEnumText(distanceUnit);
			List<RouteBriefingCellData> cells = new List<RouteBriefingCellData>();
			cells.Add(new RouteBriefingCellData(RouteBriefingLegColumnType.LegNumber, legNumber.ToString()));
			// The newline-joined name is kept in the cell data; GenerateRouteLegHtml rebuilds it
			// with an HTML break for display.
			cells.Add(new RouteBriefingCellData(RouteBriefingLegColumnType.LegName, legData.FromName + "\n" + legData.ToName));
			for (int i = 0; i < legColumns.Length; i++)
			{
				RouteBriefingLegColumnType legColumn = legColumns[i];
				if (legColumn != RouteBriefingLegColumnType.FuelBurningRate)
				{
					string cellText;
					switch (legColumn)
					{
						case RouteBriefingLegColumnType.Altitude:
							cellText = string.Format("{0:0} {1}", legData.AverageAltitude.GetValue(UnitSettings.Current.AltitudeUnit), Vocab.GetEnumText(UnitSettings.Current.AltitudeUnit));
							break;
						case RouteBriefingLegColumnType.TrackTrue:
							cellText = legData.Bearing.Degrees.ToString("000°");
							break;
						case RouteBriefingLegColumnType.Wind:
							cellText = string.Format("{0:000}/{1:00}", legData.WindVelocity.Direction.Degrees,
								legData.WindVelocity.Speed.GetValue(UnitSettings.Current.AirspeedUnit));
							break;
						case RouteBriefingLegColumnType.HeadingMagnetic:
							Bearing hmBearing = legData.RequiredHeading;
							// The magnetic heading is the required heading minus the magnetic
							// correction; for example, 100° with a correction of 5 gives 095°.
							hmBearing = new Bearing (hmBearing.Degrees - legData.MagneticCorrectionDegrees, BearingUnit.Degrees);
							cellText = hmBearing.Degrees.ToString("000°");
							break;
						case RouteBriefingLegColumnType.Distance:
							cellText = String.Concat(legData.Distance.GetValue(distanceUnit).ToString("0.0"), distanceSuffix);
							break;
						case RouteBriefingLegColumnType.GroundSpeed:
							cellText = string.Format("{0:0} {1}", legData.Groundspeed.GetValue(UnitSettings.Current.AirspeedUnit), Vocab.GetEnumText(UnitSettings.Current.AirspeedUnit));
							break;
						// A negative leg time means it could not be computed, and dashes are
						// shown.
						case RouteBriefingLegColumnType.Time:
							if (legData.LegTime.Ticks < 0)
							{
								cellText = "--:--:--";
							}
							else
							{
								cellText = legData.LegTime.RoundSeconds().ToFormattedString(true, false);
							}
							break;
						case RouteBriefingLegColumnType.FuelConsumed:
							if (legData.FuelConsumed.Litres < 0)
							{
								cellText = "---";
							}
							else
							{
								cellText = string.Format("{0:0.0} {1}", legData.FuelConsumed.GetValue(_vehicle.FuelUnits), Vocab.GetEnumText(_vehicle.FuelUnits));
							}
							break;
						case RouteBriefingLegColumnType.FuelPerHour:
							cellText = string.Format("{0:0} {1}", legData.FuelHourlyConsumption.GetValue(_vehicle.FuelUnits), Vocab.GetEnumText(_vehicle.FuelUnits));
							break;
						case RouteBriefingLegColumnType.Airspeed:
							cellText = string.Format("{0:0} {1}", legData.Airspeed.GetValue(UnitSettings.Current.AirspeedUnit), Vocab.GetEnumText(UnitSettings.Current.AirspeedUnit));
							break;
						// In time-on-target mode, without a target time this shows dashes;
						// otherwise it shows the rounded departure time from the leg's start
						// waypoint.
						case RouteBriefingLegColumnType.ArrivalTimeAtWaypoint:
							if (_isTimeOnTarget)
							{
								if (_targetArrivalTime == null)
								{
									cellText = "--:--:--";
								}
								else
								{
									var departTime = legData.FromWaypointDepartTime.RoundSeconds();
									cellText = departTime.ToString("HH:mm:ss");
									if ((legData.FromWaypoint.WaypointTime == null || legData.FromWaypoint.WaypointTime.Offset == null))
									{
										break;
									}
								}
							}
							else
							{
								// Outside time-on-target mode, the planned departure is offset by
								// the elapsed time to the leg's start waypoint; for example,
								// 09:00:00 plus 00:25:30 gives 09:25:30.
								cellText = (_departureTime + legData.FromWaypointArriveTimeSpan).ToString("HH:mm:ss");
							}
							break;
						case RouteBriefingLegColumnType.LatitudeLongitude:
							cellText = String.Format("{0} - {1}",
								FormatService.FormatCoordinate(UnitSettings.Current.CoordinateFormat, 2,
									legData.FromWaypoint.Location),
								FormatService.FormatCoordinate(UnitSettings.Current.CoordinateFormat, 2, legData.ToWaypoint.Location));
							break;
						case RouteBriefingLegColumnType.RemainingFuel:
							// The subtraction happens before the sign check, so the running total
							// includes this leg's value even when the cell shows dashes.
							_currentFuelLoad -= legData.FuelConsumed.GetValue(this._vehicle.FuelUnits);
							if (legData.FuelConsumed.Litres < 0)
							{
								cellText = "---";
							}
							else
							{
								cellText = string.Format("{0:0.0} {1}", _currentFuelLoad, Vocab.GetEnumText(_vehicle.FuelUnits));
							}
							break;
						// int.MaxValue is the no-data marker from the MSA pass; other values are
						// converted from feet to the user's altitude unit.
						case RouteBriefingLegColumnType.MSA:
							if (minimumSafeAltitudeFeet != int.MaxValue)
							{
								cellText = $"{new Distance(minimumSafeAltitudeFeet, DistanceUnit.Feet).GetValue(UnitSettings.Current.AltitudeUnit):0} {Vocab.GetEnumText(UnitSettings.Current.AltitudeUnit)}";
							}
							else
							{
								cellText = "No Data";
							}
							break;
						default:
							cellText = "";
							break;
					}
					cells.Add(new RouteBriefingCellData(legColumn, cellText));
				}
			}

			RouteBriefingFlags flags = 0;
			// The target flag goes on the leg row only when its start waypoint has no hold;
			// otherwise the hold row carries it.
			if (((_route.TargetWaypoint == legData.FromWaypoint) &&
					legData.FromWaypoint.HoldTime == TimeSpan.Zero))
			{
				flags |= RouteBriefingFlags.IsTarget;
			}

			// The TimeAdjusted flag is set when the start waypoint has a time offset value.
			if (legData.FromWaypoint.WaypointTime != null)
			{
				if (legData.FromWaypoint.WaypointTime.Offset.HasValue)
								{
									flags |= RouteBriefingFlags.TimeAdjusted;
								}
			}

			presentationData.RouteLegData.Add(new RouteBriefingLegPresentationData(legNumber, cells, legData, flags));

			// Any hold at the leg's end waypoint follows the leg row, giving the order leg, hold,
			// next leg.
			AddHoldRowPresentationData(legNumber, presentationData, legColumns, legData,
				legData.ToWaypointHoldData, legData.ToWaypointArriveTime);
		}

		private void AddHoldRowPresentationData(int legNumber, RouteBriefingPresentationData presentationData,
			RouteBriefingLegColumnType[] legColumns, LegData legData, HoldWaypointData data, DateTime arrivalTimeAtWaypoint)
		{
			Waypoint holdWaypoint = data.Waypoint;
			// A zero hold time adds no row and leaves the running fuel unchanged.
			if (holdWaypoint.HoldTime != TimeSpan.Zero)
			{
				TimeSpan holdSpan = TimeSpan.FromSeconds((float)holdWaypoint.HoldTime.TotalSeconds);
				Volume hourlyFuelBurn = holdWaypoint.HoldHourlyFuelBurn;
				// A hold burn rate of zero litres falls back to the vehicle's hourly fuel.
				if (hourlyFuelBurn.Litres == 0)
				{
					hourlyFuelBurn = _vehicle.HourlyFuel;
				}

				// Hold fuel is the rate in litres times hold hours; for example, 30 L/h for 30
				// minutes gives 15 L.
				float fuel = hourlyFuelBurn.Litres * (float)holdWaypoint.HoldTime.TotalHours;
				List<RouteBriefingCellData> holdCells = new List<RouteBriefingCellData>();
				holdCells.Add(new RouteBriefingCellData(RouteBriefingLegColumnType.LegNumber, ""));
				holdCells.Add(new RouteBriefingCellData(RouteBriefingLegColumnType.LegName, "Hold"));
				#region Hold Route Leg Cells

				foreach (RouteBriefingLegColumnType legColumn in legColumns)
				{
					if (legColumn == RouteBriefingLegColumnType.FuelBurningRate)
					{
						continue;
					}
					string cellText;
					switch (legColumn)
					{
						case RouteBriefingLegColumnType.Altitude:
							cellText = holdWaypoint.AltitudeDistance.GetValue(UnitSettings.Current.AltitudeUnit).ToString("0") + Vocab.GetEnumText(UnitSettings.Current.AltitudeUnit);
							break;
						case RouteBriefingLegColumnType.Time:
							cellText = holdSpan.RoundSeconds().ToFormattedString(true, false);
							break;
						case RouteBriefingLegColumnType.FuelConsumed:
							cellText = string.Format("{0:0.0} {1}", new Volume(fuel, VolumeUnit.Litres).GetValue(_vehicle.FuelUnits), Vocab.GetEnumText(this._vehicle.FuelUnits));
							break;
						case RouteBriefingLegColumnType.FuelPerHour:
							cellText = string.Format("{0} {1}", hourlyFuelBurn.GetValue(this._vehicle.FuelUnits).ToString("0"), Vocab.GetEnumText(this._vehicle.FuelUnits));
							break;
						// This depends only on whether a target time exists, not on the
						// time-on-target mode, unlike leg rows.
						case RouteBriefingLegColumnType.ArrivalTimeAtWaypoint:
							if (_targetArrivalTime == null)
							{
								cellText = "--:--:--";
							}
							else
							{
								cellText = arrivalTimeAtWaypoint.RoundSeconds().ToString("HH:mm:ss");
							}
							break;
						case RouteBriefingLegColumnType.RemainingFuel:
							// The hold's burn is subtracted in the vehicle's fuel units. It shares
							// the running total with leg rows, so hold and leg rows must be
							// produced in route order.
							_currentFuelLoad -= hourlyFuelBurn.GetValue(this._vehicle.FuelUnits) * (float)holdWaypoint.HoldTime.TotalHours;
							if (_currentFuelLoad < 0)
							{
								cellText = "---";
							}
							else
							{
								cellText = string.Format("{0:0.0} {1}", _currentFuelLoad, Vocab.GetEnumText(this._vehicle.FuelUnits));
							}
							break;
						default:
							cellText = "";
							break;
					}
					holdCells.Add(new RouteBriefingCellData(legColumn, cellText));
				}

				#endregion

				// Hold rows carry no leg data, repeat the leg number and have an empty number
				// cell. They are marked as holds and as the target when the holding waypoint is
				// the route's target.
				var holdFlags = RouteBriefingFlags.IsHold;
				if (data.Waypoint == _route.TargetWaypoint)
				{
					holdFlags |= RouteBriefingFlags.IsTarget;
				}

				presentationData.RouteLegData.Add(new RouteBriefingLegPresentationData(legNumber, holdCells, null, holdFlags));
			}
		}

		#endregion
	}
}
