/*
 * Turns a typed coordinate into a single search result by trying several notations in turn: the
 * general Location parser, OS grid reference, Irish grid (only when that is the chosen coordinate
 * format), MGRS, UTM and OS easting/northing. Each later step runs only while no location has been
 * found, except the Irish grid step, which overwrites any earlier result. The hit is named with
 * the coordinate formatted in the user's current format.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Service.Formatting;
using Garvelin.Components.Common;
using DotNetCoords;
using DotNetCoords.Datum;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.RoutePlan.Search {
	public class CoordinateSearcher : ISearcher {
		#region ISearcher Members

		public IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchDistance) {
			// Strings shorter than six characters are not parsed at all and give null.
			if(searchStr.Length >= 6) {
				Location location = Location.Parse(searchStr);
				if(location == null && OrdnanceSurveyGridConvertor.IsOsGridRef(searchStr)) {
					location = OrdnanceSurveyGridConvertor.Wgs84LatLonFromOsGridRef(searchStr);
				}
				if (UnitSettings.Current.CoordinateFormat == PRITEDEX.Freedom.Domain.CoordinateFormat.IrishGrid) {
					IrishRef ir = new IrishRef(searchStr);
					if (ir.IsValid) {
						LatLng wgs = ir.ToLatLng();
						wgs.ToDatum(Datum<WGS84Datum>.Instance);
						location = new Location(wgs.Latitude, wgs.Longitude, 0f);
					}
				}
				// The pattern is not anchored, so it only has to appear somewhere in the string:
				// 30UXC1234 matches as 30, U, X, C, 1234. A constructor ArgumentException is
				// swallowed so UTM and easting/northing parsing still get their turn.
				if (location == null && Regex.IsMatch(searchStr, @"(\d{1,2})([A-Z])([A-Z])([A-Z])(\d{2,10})")) {
					// MGRS
					try {
						MGRSRef mr = new MGRSRef(searchStr);
						LatLng wgs = mr.ToLatLng();
						location = new Location(wgs.Latitude, wgs.Longitude, 0f);
					} catch (System.ArgumentException) { }
				}
				UTMRef utm;
                if (location == null && UTMRef.TryParse(searchStr, out utm))
                {
					LatLng wgs = utm.ToLatLng();
					location = new Location(wgs.Latitude, wgs.Longitude, 0f);
				}
				OSRef ranged;
				if (location == null && OSRef.TryParseEastingNorthing(searchStr, out ranged))
				{
					LatLng wgs = ranged.ToLatLng();
					wgs.ToWGS84();
					location = new Location(wgs.Latitude, wgs.Longitude, 0f);
				}

				if(location != null) {
					SearchResult result = new SearchResult(FormatService.FormatCoordinate(UnitSettings.Current.CoordinateFormat, 2, location), location);
					return new List<SearchResult>(new[] { result });
				}
			}
			return null;
		}

		public SearchableItem SearchableItemType { get { return SearchableItem.Coordinates; } }

		#endregion
	}
}
