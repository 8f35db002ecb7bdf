/*
 * Finds points of interest from the PointOfInterestManager given at construction whose title
 * starts with the search text, ignoring case, and returns them nearest first, with no distance
 * limit applied.
 */
using System.Collections.Generic;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Core;

namespace Garvelin.RoutePlan.Search {
	public class PointsOfInterestSearcher : ISearcher {
		readonly PointOfInterestManager _pointOfInterestManager;
		/// <summary>
		/// Holds the matches of the latest call; each Search replaces it.
		/// </summary>
		IList<PointOfInterest> _foundPointsOfInterest = new List<PointOfInterest>();

		#region Constructor

		public PointsOfInterestSearcher(PointOfInterestManager pointOfInterestManager) {
			_pointOfInterestManager = pointOfInterestManager;
		}

		#endregion

		#region ISearcher Members

		public IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchDistance) {
            _foundPointsOfInterest = _pointOfInterestManager.Search(poi => !string.IsNullOrEmpty(poi.Title) && poi.Title.ToLower().StartsWith(searchStr.ToLower()));
			_foundPointsOfInterest = _foundPointsOfInterest.OrderBy(poi => CalculationService.DistanceBetween(currentLocation, poi.Location).Metres).ToList();

			// Null when no title matched, otherwise one result per match tagged with its
			// PointOfInterest.
			if(_foundPointsOfInterest.Count > 0) {
				return _foundPointsOfInterest.Convert(poi => new SearchResult(poi.Title, poi.Location, poi));
			} else {
				return null;
			}
		}

		public SearchableItem SearchableItemType {
			get { return SearchableItem.PointsOfInterest; }
		}

		#endregion
	}
}
