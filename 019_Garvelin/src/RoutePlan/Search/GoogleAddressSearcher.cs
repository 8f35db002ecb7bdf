/*
 * Runs an address lookup and a place lookup through GoogleApiAccess at the same time on
 * thread-pool tasks, merges both answers into one list and blocks until both are done before
 * turning them into search results tagged with their PointOfInterest.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.iOS.UI;

namespace Garvelin.RoutePlan.Search
{
    public class GoogleAddressSearcher : ISearcher
    {
        public IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchRadius)
        {
            List<PointOfInterest> pointsOfInterest = new List<PointOfInterest>();
            var lookUpLocationTask = Task.Run(async () => {

                List<PointOfInterest> addresses = await GoogleApiAccess.LookUpLocation(searchStr, currentLocation, maximumSearchRadius);
                // Both tasks append to the same list, so each locks it; the merged order depends
                // on which lookup finishes first.
                lock (pointsOfInterest)
                {
                    pointsOfInterest.AddRange(addresses);
                }
            });
            var lookUpPlaceTask = Task.Run(async () => {

                List<PointOfInterest> places = await GoogleApiAccess.LookUpPlaces(searchStr, currentLocation, maximumSearchRadius);
                lock (pointsOfInterest)
                {
                    pointsOfInterest.AddRange(places);
                }
            });
            // WaitAll blocks the calling thread; a failure inside either task surfaces here as an
            // AggregateException, outside the try below.
            Task.WaitAll(new[] { lookUpLocationTask, lookUpPlaceTask });

            IList<SearchResult> results = new List<SearchResult>();
            // If conversion fails the error is logged and an empty list is returned, never null.
            try
            {
                results = pointsOfInterest.Convert(p => new SearchResult(p.Title, p.Location, p));
            }
            catch (Exception e) { Logging.Instance.LogError("GoogleAddressSearcher.Search() failed to create google search " , e); }
            return results;
        }

        public SearchableItem SearchableItemType
        {
            get { return SearchableItem.Online; }
        }
    }
}
