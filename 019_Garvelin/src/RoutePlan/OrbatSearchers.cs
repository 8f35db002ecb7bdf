/*
 * Two search providers scan every force in the shared OrbatManager orbat and turn matching,
 * unfiltered players or groups into SearchResult entries tagged with their item type. Both ignore
 * the location and distance arguments. Both return null instead of an empty list when nothing
 * matches, so callers must check for null.
 */
using System.Collections.Generic;
using Garvelin.RoutePlan.Search;
using Garvelin.Components.Common;
using Garvelin.Core;

namespace Garvelin.RoutePlan
{
	public class OrbatPlayerSearcher : ISearcher
	{
		public OrbatPlayerSearcher ()
		{
		}
		
		#region ISearcher implementation
		
		public IList<SearchResult> Search (string searchStr, Location currentLocation, Distance maximumSearchDistance)
		{
			IList<SearchResult> results = new List<SearchResult>();
			foreach (OrbatForce force in OrbatManager.Instance.Orbat.Forces)
			{
				foreach (OrbatPlayer player in force.GetAllPlayers())
				{
					// Players are filtered through the manager, whereas groups carry their own
					// Filtered flag.
					if (!OrbatManager.Instance.IsPlayerFiltered(player) && player.IsSearchMatch(searchStr))
					{
						SearchResult result = new SearchResult(player.Callsign, player.Location, player);
						result.ItemType = SearchableItem.OrbatPlayer;
						results.Add(result);
					}
				}
			}
			return results.Count > 0 ? results : null;
		}

		public SearchableItem SearchableItemType {
			get {
				return SearchableItem.OrbatPlayer;
			}
		}
		
		#endregion
	}

	public class OrbatGroupSearcher : ISearcher
	{
		public OrbatGroupSearcher ()
		{
		}
		
		#region ISearcher implementation
		
		public IList<SearchResult> Search (string searchStr, Location currentLocation, Distance maximumSearchDistance)
		{
			IList<SearchResult> results = new List<SearchResult>();
			foreach (OrbatForce force in OrbatManager.Instance.Orbat.Forces)
			{
				foreach (OrbatGroup group in force.Groups)
				{
					if (!group.Filtered && group.IsSearchMatch(searchStr))
					{
						// Groups carry no position here, so each group result gets the fixed
						// origin location (0, 0, 0).
						SearchResult result = new SearchResult(group.Name, new Location(0, 0, 0), group);
						result.ItemType = SearchableItem.OrbatGroup;
						results.Add(result);
					}
				}
			}
			return results.Count > 0 ? results : null;
		}

		public SearchableItem SearchableItemType {
			get {
				return SearchableItem.OrbatGroup;
			}
		}
		
		#endregion
	}
}
