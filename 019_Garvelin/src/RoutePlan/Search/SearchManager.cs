/*
 * Coordinates a set of searchers, one per SearchableItem type, and reports their combined results
 * through a callback. Registered synchronous searchers run in parallel on a background task and
 * report once when all are done; asynchronous searchers run one second later on a timer, one after
 * another, adding to the same SearchResults and reporting again after each hit. Only one
 * synchronous pass runs at a time: a call during a pass just records the newest text and triggers
 * a rerun when that pass ends.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;

namespace Garvelin.RoutePlan.Search {
	public class SearchManager {
		readonly IDictionary<SearchableItem, ISearcher> _searchers;
		readonly IDictionary<SearchableItem, ISearcher> _asyncSearchers;
		/// <summary>
		/// _isSearching marks a running synchronous pass; _rerunSearchOnCompletion asks that pass
		/// to search again with _searchStr when it finishes.
		/// </summary>
		volatile bool _isSearching;
		volatile bool _rerunSearchOnCompletion;
		/// <summary>
		/// Holds the pending one-shot timer for the async searchers so a newer search can cancel
		/// it.
		/// </summary>
		Timer _asyncSearchTimer;

		public Distance MaximumSearchRadius { get; set; }

		public SearchManager() {
			_searchers = new Dictionary<SearchableItem, ISearcher>();
			_asyncSearchers = new Dictionary<SearchableItem, ISearcher>();
			// Defaults to Distance.MaxValue so searchers apply no practical limit until a radius
			// is set.
			MaximumSearchRadius = Distance.MaxValue;
		}

		string _searchStr;
		public void Search(string searchStr, SearchableItem itemsToSearch, Location currentLocation, Action<SearchResults> searchCompletedAction) {

			// Empty text reports empty results at once, on the caller's thread, and clears the
			// stored text.
			if (string.IsNullOrEmpty(searchStr)) {
				_searchStr = string.Empty;
				searchCompletedAction(SearchResults.Create());
				return;
			}
			searchStr = searchStr.Replace("&", "and");

			// The text is stored before the busy check so a rerun uses the newest text, e.g.
			// typing ab then abc during a pass reruns with abc.
			_searchStr = searchStr;
			if(_isSearching) {
				_rerunSearchOnCompletion = true;
				return;
			}

			// In civil scope the MilitaryAirfields flag is cleared so that searcher is not run.
			if(SettingsManager.AppScope == AppScope.Civil) {
				itemsToSearch &= ~(SearchableItem.MilitaryAirfields);
			}

			SearchResults currentResults = SearchResults.Create();
			// Disposing the earlier timer cancels an async search not yet started, so fast typing
			// only triggers async searchers for text left unchanged for one second; the -1 ms
			// period makes the timer fire just once.
			if(_asyncSearchers.Count > 0) {
				if(_asyncSearchTimer != null) {
					_asyncSearchTimer.Dispose();
					_asyncSearchTimer = null;
				}
				Timer ownTimer = null;
				_asyncSearchTimer = ownTimer = new Timer((o => {
					PerformAsyncSearch(searchStr, currentResults, itemsToSearch, currentLocation, searchCompletedAction);

					// Clears the shared field only if it still points at this timer, so a newer
					// search's timer is not dropped.
					Interlocked.CompareExchange(ref _asyncSearchTimer, null, ownTimer);
					if(ownTimer != null) {
						ownTimer.Dispose();
					}
				}), null, TimeSpan.FromSeconds(1.0), TimeSpan.FromMilliseconds(-1.0));
			}

			_isSearching = true;
			Task.Factory.StartNew(() => {
				// A searcher runs only when one is registered for the type and every bit of that
				// type is set in itemsToSearch; e.g. with Airfields|Navaids requested, Navaids
				// runs and Kml does not.
				Parallel.ForEach((SearchableItem[]) Enum.GetValues(typeof (SearchableItem)), searchableItem => {
					if(_searchers.ContainsKey(searchableItem) && ((itemsToSearch & searchableItem) == searchableItem)) {
						try {
							IList<SearchResult> results = _searchers[searchableItem].Search(searchStr, currentLocation, MaximumSearchRadius) as IList<SearchResult>;
							// Results are added under lock(this) because the parallel searchers
							// and the async timer share currentResults; a failing searcher is
							// logged and the others carry on.
							if(results != null && results.Count > 0) {
								lock(this) {
									currentResults.Add(searchableItem, results);
								}
							}
						} catch(Exception e) { Logging.Instance.LogError("Searcher failed", e); }
					}
				});
				// The callback runs on a background thread; a pending rerun starts only after it
				// returns.
				_isSearching = false;
				Console.WriteLine(@"Search callback");
				searchCompletedAction(currentResults);
				if(_rerunSearchOnCompletion) {
					_rerunSearchOnCompletion = false;
					Search(_searchStr, itemsToSearch, currentLocation, searchCompletedAction);
				}
			});
		}

		/// <summary>
		/// Runs async searchers one by one and calls back after each non-empty result with the
		/// same, growing SearchResults, so the caller may get several calls for one search.
		/// </summary>
		void PerformAsyncSearch(string searchStr, SearchResults currentResults, SearchableItem itemsToSearch, Location currentLocation, Action<SearchResults> searchCompletedAction) {
			Console.WriteLine(@"Async for search: " + searchStr);
			foreach(var searchableItem in (SearchableItem[]) Enum.GetValues(typeof (SearchableItem))) {
				if(_asyncSearchers.ContainsKey(searchableItem) && ((itemsToSearch & searchableItem) == searchableItem)) {
					try {
						IList<SearchResult> results = _asyncSearchers[searchableItem].Search(searchStr, currentLocation, MaximumSearchRadius) as IList<SearchResult>;
						if(results != null && results.Count > 0) {
							lock(this) {
								currentResults.Add(searchableItem, results);
							}
							searchCompletedAction(currentResults);
						}
					} catch(Exception e) { Logging.Instance.LogError("Searcher failed", e); }
				}
			}
		}

		/// <summary>
		/// Keyed by the searcher's own type; registering a second searcher of the same type throws
		/// from Dictionary.Add.
		/// </summary>
		public void AddSearcher(ISearcher searcher) {
			_searchers.Add(searcher.SearchableItemType, searcher);
		}

		public void AddAsynchronousSearcher(ISearcher searcher) {
			_asyncSearchers.Add(searcher.SearchableItemType, searcher);
		}
	}

	/// <summary>
	/// Copies of this struct share one dictionary, so results added after a callback also show up
	/// in copies already handed out.
	/// </summary>
	public struct SearchResults {
		public readonly IDictionary<SearchableItem, IList<SearchResult>> Results;

		internal static SearchResults Create() {
			return new SearchResults(new Dictionary<SearchableItem, IList<SearchResult>>());
		}

		SearchResults(IDictionary<SearchableItem, IList<SearchResult>> results) {
			Results = results;
		}

		internal void Add(SearchableItem searchableItem, IList<SearchResult> results) {
			Results.Add(searchableItem, results);
		}

		public bool HasResultsOfType(SearchableItem type) {
			return Results.ContainsKey(type);
		}

		public IList<SearchResult> this[SearchableItem key] {
			get { return Results[key]; }
		}

		public ICollection<SearchableItem> ResultTypes {
			get { return Results.Keys; }
		}
	}

	public class SearchResult {
		public string Name { get; private set; }
		public Location Location { get; private set; }
		public object Tag { get; private set; }

        public SearchableItem ItemType { get; set; }
		
		public SearchResult(string name, Location location) {
			Name = name;
			Location = location;
		}

		public SearchResult(string name, Location location, object tag)
			: this(name, location) {
			Tag = tag;
		}

		/// <summary>
		/// Builds a waypoint from the tag's type: no tag gives a bare waypoint at Location, a
		/// Waypoint is returned as is, navaids convert themselves, PointOfInterest and OrbatPlayer
		/// tags become named waypoints, and KML items use their current position. Any other tag
		/// type, and a KML item with no position, give null.
		/// </summary>
		public Waypoint GetWaypoint() {
            if (Tag == null) {
				return new Waypoint(Location);
            } else if (Tag is Waypoint) {
				return Tag as Waypoint;
			} else if(Tag is PRITEDEX.Freedom.DataAccess.Navaids.NavaidWrapper) {
				return (Tag as PRITEDEX.Freedom.DataAccess.Navaids.NavaidWrapper).ToWaypoint();
			} else if(Tag is PointOfInterest) {
				PointOfInterest tag = Tag as PointOfInterest;
				return new Waypoint(tag.Location) {Name = tag.Title};
			} else if(Tag is OrbatPlayer) {
                OrbatPlayer tag = Tag as OrbatPlayer;
				return new Waypoint(tag.Location) {
					Name = tag.Callsign
				};
			} else if(Tag is KmlSearchableItem) {
				KmlSearchableItem kmlSearchableItem = Tag as KmlSearchableItem;
				Location currentLocation = kmlSearchableItem.GetCurrent();
				Waypoint waypoint = null;
				if(currentLocation != null) {
					waypoint = new Waypoint(currentLocation) {
						Name = kmlSearchableItem.Placemark.name
					};
				}
				return waypoint;
			}
				return null;
		}

		/// <summary>
		/// Prefers the live position of a KML tag and falls back to the Location captured when the
		/// result was made.
		/// </summary>
		public Location GetLocation() {
			Location location = null;
			KmlSearchableItem searchableItem = Tag as KmlSearchableItem;
			if(searchableItem != null) {
				location = searchableItem.GetCurrent();
			}

			if(location == null) {
				location = Location;
			}

			return location;
		}
	}
}
