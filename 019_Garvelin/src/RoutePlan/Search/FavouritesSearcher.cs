/*
 * Looks up saved favourites whose title starts with the search text, ignoring case, and returns
 * those within the search distance, nearest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Common;
using Garvelin.Components.Common;

namespace Garvelin.RoutePlan.Search {
	public class FavouritesSearcher : ISearcher {
		#region ISearcher Members

		public IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchDistance) {
			FavouritesManager favouritesManager = new FavouritesManager();
			IList<PointOfInterest> favourites = favouritesManager.Search(poi => !string.IsNullOrEmpty(poi.Title) && poi.Title.ToLower().StartsWith(searchStr.ToLower()));
			favourites = favourites.OrderBy(poi => CalculationService.DistanceBetween(currentLocation, poi.Location).Metres).ToList();

			// Null means no title matched; an empty list means matches existed but all lay beyond
			// the maximum distance.
			if(favourites.Count > 0) {
				List<SearchResult> results = new List<SearchResult>();
				foreach (PointOfInterest poi in favourites) {
					if (CalculationService.DistanceBetween(poi.Location, currentLocation) <= maximumSearchDistance) {
						// Each kept favourite is changed in place to hide its type before it is
						// wrapped as a result.
						poi.HideType = true;
						results.Add(new SearchResult(poi.Title, poi.Location, poi));
					}
				}
				return results;
			} else {
				return null;
			}
		}

		public SearchableItem SearchableItemType {
			get { return SearchableItem.Favourites; }
		}

		#endregion
	}
}
