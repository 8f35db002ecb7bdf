/*
 * Tests that the search presenter runs the searchers for the item kinds asked for and hands the
 * view one list of results. Each result is tagged with the kind that found it. The fake view
 * stores the list and sets an event, and the test waits up to 30 seconds on that event before
 * checking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Garvelin.Components.Common;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.RoutePlan.Search;
using PRITEDEX.Freedom.Presentation;
using PRITEDEX.Freedom.Presentation.Classes;
using Xunit;
using SearchResult = Garvelin.RoutePlan.Search.SearchResult;

namespace Garvelin.MissionControl.Tests.Presentation
{
    /// <summary>
    /// The search screen's presenter over the Perth airfield and navaid of the data stores.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class SearchPresenterTests
    {
        /// <summary>The search screen: what is typed, and the results the presenter hands back.</summary>
        private class SearchView : IWaypointSearchView
        {
            /// <summary>
            /// Set by SearchResults, which may be called off the test thread, so the test waits on
            /// it instead of reading Found straight away.
            /// </summary>
            public readonly ManualResetEventSlim Answered = new ManualResetEventSlim();
            public List<SearchResult> Found;

            public string SearchText { get; set; }
            public Waypoint SelectedWaypoint => null;
            public void Results(WaypointCollection result) { }
            public void WaypointDetails(string details) { }

            public void SearchResults(List<SearchResult> result)
            {
                Found = result;
                Answered.Set();
            }
        }

        [Fact]
        public void NameTypedIsFoundByTheSearchersOfTheItemsAskedForAndEachResultSaysWhichItIs()
        {
            var view = new SearchView { SearchText = "perth" };
            using (var presenter = new SearchPresenter(view, SearchableItem.Airfields | SearchableItem.Navaids, null, null))
            {
                presenter.Search();

                Assert.True(view.Answered.Wait(TimeSpan.FromSeconds(30)));
                // One result for each kind. Sorting the kinds keeps the check independent of which
                // searcher answers first.
                Assert.Equal(new[] { SearchableItem.Airfields, SearchableItem.Navaids }, view.Found.Select(r => r.ItemType).OrderBy(t => t).ToArray());
                // Zero decimals: both results must round to latitude 56.
                Assert.All(view.Found, r => Assert.Equal(56.4, r.Location.Latitude, 0));
                // The details for the first result are an empty string.
                Assert.Equal("", presenter.GetDetails(view.Found[0]));
            }
        }
    }
}
