/*
 * Finds airfields for a search string through the shared AirfieldService instance, drops repeated
 * ICAO codes, keeps those within the given distance and returns them nearest first, each tagged
 * with its Airfield.
 */
using System.Collections.Generic;
using System.Linq;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.Service;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.RoutePlan.Search {
	public class AirfieldSearcher : ISearcher {
		AirfieldService _airfieldService = AirfieldService.Instance;

		#region ISearcher Members

		public IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchDistance) {
			IList<AirfieldWrapper> airfields = _airfieldService.SearchForAirfieldVectorWrappers(searchStr, 50);


			// ignore duplicates
			List<AirfieldWrapper> noDups =
						airfields.Where(x => x.Icao.ToUpper() != "EGZZ").GroupBy(x => x.Icao).Select(grp => Enumerable.First(grp)).ToList();

			// Grouping keeps only the first entry for each exact Icao, while every EGZZ entry
			// (matched ignoring case) skips grouping and is appended after the rest; e.g. A, B, A,
			// EGZZ, EGZZ becomes A, B, EGZZ, EGZZ.
			var EGZZ = airfields.Where(x => x.Icao.ToUpper() == "EGZZ");
			noDups.AddRange(EGZZ);
			airfields = noDups;


			airfields = airfields
				.Where(aw => CalculationService.DistanceBetween(aw.CenterLocation, currentLocation).Metres <= maximumSearchDistance.Metres)
				.ToList();

			IList<Airfield> airfieldsAsAirfields = airfields.Convert(x => x.ToAirfield());
			// Sorting happens after conversion, on Airfield.Location, so results come nearest
			// first; no airfield in range gives null rather than an empty list.
			airfieldsAsAirfields = airfieldsAsAirfields.OrderBy(af => CalculationService.DistanceBetween(currentLocation, af.Location).Metres).ToList();
			if(airfieldsAsAirfields.Count > 0) {
				return airfieldsAsAirfields.Convert(af => new SearchResult(af.Name, af.Location, af));
			} else {
				return null;
			}
		}

		public SearchableItem SearchableItemType {
			get { return SearchableItem.Airfields; }
		}

		#endregion
	}
}
