using Garvelin.Components.Common;
using System.Collections.Generic;

namespace Garvelin.RoutePlan.Search
{
    /// <summary>
    /// Models a basic interface for all searchers to operate under.
    /// </summary>
    public interface ISearcher
    {
        /// <summary>
        /// Performs a search.
        /// </summary>
        /// <param name="searchStr">The search string</param>
        /// <param name="currentLocation">The search location.</param>
        /// <param name="maximumSearchRadius">A limit on the search radius.</param>
        /// <returns>All the search results.</returns>
        IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchRadius);

        /// <summary>
        /// The type of search that this searcher provides.
        /// </summary>
        SearchableItem SearchableItemType { get; }
    }
}
