/*
 * Runs waypoint searches for a view. The constructor registers one searcher for each flag set in
 * itemFilter. Search runs those searchers on the view's current text and hands the view one flat
 * result list. Helper methods turn a result or coordinate text into display text or a waypoint.
 * Dispose detaches the view, so results that arrive afterwards are dropped.
 */
using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using Garvelin.Components.Common;
using Garvelin.KML;
using Garvelin.RoutePlan;
using Garvelin.RoutePlan.Search;
using PRITEDEX.Freedom.Settings;
using Garvelin.Core;
using WaypointService = PRITEDEX.Freedom.Service.WaypointService;
using SearchResult = Garvelin.RoutePlan.Search.SearchResult;

namespace PRITEDEX.Freedom.Presentation.Classes
{
    public class SearchPresenter : IDisposable
    {
        #region Class level declarations
        
        private IWaypointSearchView _view;
        private readonly WaypointSearchService _waypointSearch;
        private readonly SearchManager _searchManager;
        private const int SEARCH_DISPOSE_TIMEOUT = 10000; // 10 second timeout
        
        #endregion Class level declarations

        #region Constructor

        /// <summary>
        /// Each SearchableItem flag that is set adds its searcher; Online adds the one asynchronous
        /// searcher among them.
        /// </summary>
        public SearchPresenter(IWaypointSearchView view, SearchableItem itemFilter, PointOfInterestManager pointOfInterestManager, KmlManager kmlManager)
        {
            _view = view;
            _waypointSearch = new WaypointSearchService();

            _searchManager = new SearchManager();            
            if ((itemFilter & SearchableItem.OrbatGroup) > 0) _searchManager.AddSearcher(new OrbatGroupSearcher());
            if ((itemFilter & SearchableItem.OrbatPlayer) > 0) _searchManager.AddSearcher(new OrbatPlayerSearcher());
            if ((itemFilter & SearchableItem.Coordinates) > 0) _searchManager.AddSearcher(new CoordinateSearcher());
            if ((itemFilter & SearchableItem.PointsOfInterest) > 0) _searchManager.AddSearcher(new PointsOfInterestSearcher(pointOfInterestManager));
            if ((itemFilter & SearchableItem.Airfields) > 0) _searchManager.AddSearcher(new AirfieldSearcher());
            if ((itemFilter & SearchableItem.Navaids) > 0) _searchManager.AddSearcher(new NavaidSearcher());
            if ((itemFilter & SearchableItem.Favourites) > 0) _searchManager.AddSearcher(new FavouritesSearcher());
            if ((itemFilter & SearchableItem.Kml) > 0) _searchManager.AddSearcher(new KmlSearcher(kmlManager));
			if ((itemFilter & SearchableItem.Online) > 0) _searchManager.AddAsynchronousSearcher(new GoogleAddressSearcher());
            if ((itemFilter & SearchableItem.What3Words) > 0) _searchManager.AddSearcher(new What3WordsSearcher());
        }

        #endregion Constructor

        #region Public methods

        public void Initialise()
        {
        }

        public void Search()
        {
            // The filter argument is All and the location is fixed at 0,0 with zero altitude;
            // which kinds are searched depends on the searchers registered in the constructor.
            _searchManager.Search(_view.SearchText, SearchableItem.All, new Location(0d, 0d, 0f), oSearchResults =>
                                                                                                {
                                                                                                    List<SearchResult> results = new List<SearchResult>();
                                                                                                    WaypointCollection waypointResults = new WaypointCollection();
                                                                                                    // Results arrive grouped by item kind; each result
                                                                                                    // is stamped with its group key as ItemType before
                                                                                                    // the groups are merged in enumeration order.
                                                                                                    foreach (var keyValuePair in oSearchResults.Results)
                                                                                                    {
                                                                                                        IList<SearchResult> res = keyValuePair.Value;
                                                                                                        foreach (var r in res)
                                                                                                        {
                                                                                                            r.ItemType = keyValuePair.Key;
                                                                                                        }
                                                                                                            
                                                                                                        results.AddRange(res);
                                                                                                    }
                                                                                                    // The view is read once into a local, so a Dispose
                                                                                                    // that clears the field after the null check cannot
                                                                                                    // cause a null call; once disposed, results are
                                                                                                    // discarded.
                                                                                                    IWaypointSearchView view = _view;
                                                                                                    if (view != null) view.SearchResults(results);
                                                                                                });
        }

        public string GetDetails(Waypoint waypoint)
        {
            return WaypointService.GetDetailedInfo(waypoint);
        }

        /// <summary>
        /// Returns a fixed label for Orbat group or player tags and an empty string for every other
        /// result.
        /// </summary>
        public string GetDetails(SearchResult result)
        {
            if (result.Tag is OrbatGroup)
            {
                return "Orbat Group";
            }
            else if (result.Tag is OrbatPlayer)
            {
                return "Orbat Player";
            }
            else return "";
        }

        public Waypoint GetWaypointFromText(CoordinateFormat coordinateFormat, string latitude, string longitude)
        {
            // Parses the two strings in the given coordinate format; the factory builds the
            // waypoint from the resulting latitude and longitude, with zeros for its other
            // arguments.
            Location location = FormatService.CoordinateFromCoordinateFormattedString(coordinateFormat, latitude, longitude);
            return DomainFactory.GetWayPoint(0, location.Latitude, location.Longitude, 0.0f, 0);
        }
        
        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Only clears the view reference; results from a search still in progress are then not
        /// passed to any view.
        /// </summary>
        public void Dispose()
        {
            _view = null;
        }

        #endregion
    }
}
