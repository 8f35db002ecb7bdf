/*
 * Runs route-plan searches through a SearchManager fitted with airfield, navaid and coordinate
 * searchers over the shared data stores, blocking on a wait handle until its asynchronous callback
 * reports. The tests check that a name is found only within the maximum search radius and that
 * grid references parse to coordinates. A last test uses a searcher of its own to check that, when
 * two searches overlap, the results reported last are those of the later search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garvelin.Components.Common;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.RoutePlan.Search;
using PRITEDEX.Freedom.Domain;
using Xunit;

namespace Garvelin.MissionControl.Tests.RoutePlan
{
    /// <summary>
    /// The places are the Perth airfield and navaid of the data stores.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class SearchTests
    {
        /// <summary>
        /// A new manager is built on each call with a 100 km radius, and every item type is
        /// searched. The caller blocks for up to 30 s, so a callback that never comes fails the
        /// test rather than hanging it. The callback may run on another thread; the Set and Wait
        /// pair makes its write to results visible here before results is returned.
        /// </summary>
        private static SearchResults Search(string text, Location from)
        {
            var manager = new SearchManager { MaximumSearchRadius = Distance.FromMeters(100000) };
            manager.AddSearcher(new AirfieldSearcher());
            manager.AddSearcher(new NavaidSearcher());
            manager.AddSearcher(new CoordinateSearcher());
            var results = default(SearchResults);
            using (var done = new ManualResetEventSlim())
            {
                manager.Search(text, SearchableItem.All, from, r => { results = r; done.Set(); });
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }
            return results;
        }

        [Fact]
        public void APlaceIsFoundByNameWithinTheSearchRadius()
        {
            // The airfield at 56.439, -3.372 lies about 10 km from this point, well inside the 100
            // km radius.
            var results = Search("Perth", new Location(56.5, -3.5, 0f));

            var airfield = Assert.Single(results[SearchableItem.Airfields]);
            // Trim strips NUL and space padding from both ends, so only the code itself is
            // compared.
            Assert.Equal("EGPT", ((Airfield)airfield.Tag).Identification.Trim('\0', ' '));
            Assert.Equal(56.439, airfield.GetWaypoint().Latitude, 3);
            Assert.Equal("PERTH", Assert.Single(results[SearchableItem.Navaids]).Name);
            Assert.False(results.HasResultsOfType(SearchableItem.Coordinates));

            // nothing of that name within 100 km of London
            Assert.Empty(Search("Perth", new Location(51.5, -0.12, 0f)).ResultTypes);
        }

        [Theory]
        [InlineData("30V 477062 6255002")] // UTM
        [InlineData("315503E 728268N")]    // National Grid easting and northing (OSGB36)
        public void APlaceIsFoundByItsGridReference(string reference)
        {
            // Both references are expected to name the same point as the seeded airfield, checked
            // to 3 decimal places.
            var place = Assert.Single(Search(reference, new Location(56.5, -3.5, 0f))[SearchableItem.Coordinates]).Location;

            Assert.Equal(56.439, place.Latitude, 3);
            Assert.Equal(-3.372, place.Longitude, 3);
        }

        /// <summary>Finds the place named by the text, slowly for Zzyzx.</summary>
        private class PlaceSearcher : ISearcher
        {
            /// <summary>
            /// Results are reported as airfields, so the test reads them under
            /// SearchableItem.Airfields.
            /// </summary>
            public SearchableItem SearchableItemType => SearchableItem.Airfields;

            public IList<SearchResult> Search(string searchStr, Location currentLocation, Distance maximumSearchRadius)
            {
                // The one-second delay makes the first search finish after the second if both run
                // at once.
                if (searchStr == "Zzyzx")
                    Thread.Sleep(1000);
                return new List<SearchResult> { new SearchResult(searchStr, currentLocation) };
            }
        }

        [Fact]
        public void TwoQuickSearchesEndWithTheResultsOfTheLast()
        {
            var manager = new SearchManager();
            manager.AddSearcher(new PlaceSearcher());
            var shown = new List<string>();
            using (var done = new CountdownEvent(2))
            {
                // The lock is there because callbacks may arrive on different threads. The
                // countdown of 2 means the test waits for both searches to report, the slow one
                // included.
                Action<SearchResults> show = r => { lock (shown) shown.Add(r[SearchableItem.Airfields].Single().Name); done.Signal(); };
                manager.Search("Zzyzx", SearchableItem.Airfields, new Location(51.75, -1.25, 0f), show);
                manager.Search("Oxford", SearchableItem.Airfields, new Location(51.75, -1.25, 0f), show);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }
            // However the two callbacks are ordered in time, the last name added must be that of
            // the second search.
            Assert.Equal("Oxford", shown.Last());
        }
    }
}
