using System;
using System.Collections.Generic;
using Garvelin.Components.Common;
using Garvelin.RoutePlan.Search;

namespace PRITEDEX.Freedom.Presentation
{
    /// <summary>
    /// Waypoint search screen; results arrive as either waypoints or search results.
    /// </summary>
    public interface IWaypointSearchView
    {
        #region UI Properties
        string SearchText { get; }

        Waypoint SelectedWaypoint { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Update the view with the specified search results.
        /// </summary>
        /// <param name="result">The Waypoints to display.</param>
        void Results(WaypointCollection result);

        /// <summary>
        /// Shows results as search entries rather than waypoints.
        /// </summary>
        void SearchResults(List<SearchResult> result);

        /// <summary>
        /// Display detailed information of a Waypoint.
        /// </summary>
        /// <param name="details">The details of the Waypoint to show.</param>
        void WaypointDetails(String details);
        #endregion
    }
}
