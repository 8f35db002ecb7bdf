/*
 * Looks up navaids for the search text through NavaidService, passing 50 with the query, sorts
 * them nearest first and keeps those within the search radius.
 */
using System.Collections.Generic;
using System.Linq;
using PRITEDEX.Freedom.Service;
using Garvelin.Components.Common;

namespace Garvelin.RoutePlan.Search {
	public class NavaidSearcher : ISearcher {
		NavaidService _navaidService = new NavaidService();

		#region ISearcher Members

		public IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchRadius) {
            var allFreedomNavaids = _navaidService.SearchNavaids(searchStr, 50);
			allFreedomNavaids = allFreedomNavaids.OrderBy(navaid => CalculationService.DistanceBetween(currentLocation, navaid.CenterLocation).Metres).ToList();
			// Null only when the service found nothing; if every match lies out of range the
			// result is an empty list.
			if(allFreedomNavaids.Count > 0) {
				IList<SearchResult> results = new List<SearchResult>();
				foreach (var navaid in allFreedomNavaids) {
					if (CalculationService.DistanceBetween(navaid.CenterLocation, currentLocation).Metres <= maximumSearchRadius.Metres) {
						results.Add(new SearchResult(navaid.Name, navaid.CenterLocation, navaid));
					}
				}
				return results;
			} else {
				return null;
			}
		}

		public SearchableItem SearchableItemType {
			get { return SearchableItem.Navaids; }
		}

		#endregion
	}
}
