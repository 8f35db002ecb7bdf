/*
 * Resolves a three-word address through What3WordsAccess into at most one search result named
 * after the words.
 */
using System;
using System.Collections.Generic;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.iOS.UI;

namespace Garvelin.RoutePlan.Search
{
    public class What3WordsSearcher : ISearcher
    {
        public bool UseAPI = false;
        #region ISearcher Members

        public SearchableItem SearchableItemType
        {
            get { return SearchableItem.What3Words; }
        }

        public IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchRadius)
        {
            // A leading /// is dropped, so ///a.b.c is looked up as a.b.c and the result is named
            // a.b.c.
            if (searchStr.StartsWith("///", StringComparison.InvariantCultureIgnoreCase))
            {
                searchStr = searchStr.Substring(3);
            }
            IList<SearchResult> results = new List<SearchResult>();
            // Lookup errors are logged and give an empty list; this searcher never returns null,
            // and it ignores the location and radius.
            try
            {
                Location loc = null;

                What3WordsAccess w3w = new What3WordsAccess();
                loc = w3w.ForwardLookup(searchStr);

                if (loc != null)
                {
                    results.Add(new SearchResult(searchStr, loc));
                }
            }
            catch (Exception e) { Logging.Instance.LogError("What3WordsSearcher.Search() received a fail message from the API", e); }
            return results;
        }

        #endregion
    }
}
