using System;

namespace Garvelin.RoutePlan.Search
{
    /// <summary>
    /// Specifies which type of an item we are searching for in a <see cref="Search"/> class
    /// </summary>
    [Flags]
    public enum SearchableItem : uint
    {
        /// <summary>
        /// We are searching for airfields
        /// </summary>
        Airfields = 1,
        /// <summary>
        /// We are searching for navigational aids
        /// </summary>
        Navaids = 1 << 1,
        /// <summary>
        /// We are searching for postcodes
        /// </summary>
        Postcodes = 1 << 2,
        /// <summary>
        /// We are searching for points of interest
        /// </summary>
        PointsOfInterest = 1 << 3,
        /// <summary>
        /// We are searching the online database
        /// </summary>
        Online = 1 << 4,
        /// <summary>
        /// We are searching for coordinates
        /// </summary>
        Coordinates = 1 << 5,
        /// <summary>
        /// We are searching for files from the Documents/<see cref="Constants.KmlDirectoryName"/> directory
        /// </summary>
        Kml = 1 << 6,
        /// <summary>
        /// We are searching the IndexedFiles directory for KML/ KMZ files
        /// </summary>
        IndexedFiles = 1 << 7,
        /// <summary>
        /// We are searching for favourites
        /// </summary>
        Favourites = 1 << 8,
        /// <summary>
        /// Searches the local Addresses database using a fuzzy string search
        /// </summary>
        Addresses = 1 << 9,
        /// <summary>
        /// Searchs for an OrbatPlayer as defined in Desktop.Orbat.dll
        /// </summary>
        OrbatPlayer = 1 << 10,
        /// <summary>
        /// Searches for an OrbatGroup as defined in Desktop.Orbat.dll
        /// </summary>
        OrbatGroup = 1 << 11,
        /// <summary>
        /// Searches for What3Words
        /// </summary>
        What3Words = 1 << 12,
        /// <summary>
        /// Searches for military airfields (left out of every search in the civil scope)
        /// </summary>
        MilitaryAirfields = 1 << 13,
        /// <summary>
        /// Include all possible search items
        /// </summary>
        All = 0xFFFFFF7F,
        /// <summary>
        /// Result kinds the sidebar's search tells apart that no searcher of this program yields
        /// (operation assets, sector points, airspaces, obstacles, drone zones and rules, jammers,
        /// schemes, procedures, GPS positions)
        /// </summary>
        Assets = 1 << 14,
        SectorPOI = 1 << 15,
        Airspace = 1 << 16,
        Obstacle = 1 << 17,
        DroneZone = 1 << 18,
        DroneRule = 1 << 19,
        Jammer = 1 << 20,
        Scheme = 1 << 21,
        Procedures = 1 << 22,
        GpsLocations = 1 << 23
    }
}
