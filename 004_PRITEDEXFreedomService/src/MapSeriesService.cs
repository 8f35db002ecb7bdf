/*
 * Keeps one shared set of map series and projections and picks which series to show for a screen
 * region. Construction reads the series from MapSeriesReader, converts each one, and builds a
 * projection list with no repeated codes. LoadAllMapSeries then sets the user and system defaults
 * from DeviceSettings, drops related-group ids that match no zoom level, and appends an
 * approach-plates series. GetMapSeries tries the user default's projection, then the system
 * default's projection, then every other projection. For each, GetBestMatch measures how much of
 * the screen that projection's series cover, and UnionByArrays adds up overlapping rectangles.
 */
namespace PRITEDEX.Freedom.Service;

using System;
using System.Collections.Generic;

using Garvelin.Components.Common.Extensions;

using PRITEDEX.Freedom.DataAccess.Charts;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;

using Garvelin.Components.Common;
/// <summary>
/// Callers reach this class only through Instance, because the constructor is private.
/// </summary>
public class MapSeriesService
{
    private readonly DeviceSettings _deviceSettings;
    /// <summary>
    /// The constructor replaces this initial empty list with the reader's list.
    /// </summary>
    private readonly IList<MapInfo> _mapInfos = new List<MapInfo>();
    private readonly MapSeriesList _mapSeriesList;
    private readonly ProjectionCollection _projectionList;
    /// <summary>
    /// Eighteen power-of-two scale factors from 1/512 up to 256. SmcZoomLevels returns this same
    /// array, so any caller that writes into it changes it for every caller.
    /// </summary>
    private readonly float[] _smcZoomLevels = [1 / 512f, 1 / 256f, 1 / 128f, 1 / 64f, 1 / 32f, 1 / 16f, 1 / 8f, 1 / 4f, 1 / 2f, 1, 2, 4, 8, 16, 32, 64, 128, 256];

    /// <summary>
    /// Declared volatile so that a thread reading a non-null reference outside the lock sees a
    /// fully built instance.
    /// </summary>
    private static volatile MapSeriesService? _instance;
    private static readonly object Lock = new();

    public static MapSeriesService Instance
    {
        get
        {
            // The outer check avoids locking once the instance exists. The ??= inside the lock
            // stops two threads that both passed this check from each building an instance.
            if (_instance == null)
            {
                lock (Lock)
                {
                    _instance ??= new MapSeriesService();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The next read of Instance builds a new object, which rereads DeviceSettings.Current and the
    /// reader's series. Callers that still hold the previous instance keep using it.
    /// </summary>
    public static void Rebuild() => _instance = null;

    private MapSeriesService()
    {
        _deviceSettings = DeviceSettings.Current;
        _mapInfos = MapSeriesReader.AllMapSeries;
        _mapSeriesList = [];
        // Each MapInfo becomes one MapSeries, in the same order.
        _mapInfos.CopyCollectionToCollection(_mapSeriesList, mi => mi.ToMapSeries());
        _projectionList = [];
        // Projections are deduplicated by Code, keeping the first one seen. Several series that
        // share a projection therefore add it only once.
        foreach (var mapInfo in _mapInfos)
        {
            var projection = mapInfo.Projection.ToMapProjection();
            if (_projectionList.Find(mp => mp.Code == projection.Code) == null)
                _projectionList.Add(projection);
        }
        // Must run after the series list is filled, because it reads each series' zoom levels and
        // the list's defaults.
        LoadAllMapSeries();
    }

    public ProjectionCollection AllProjections
    {
        get
        {
            // The default is reapplied on every read, so it follows DefaultMapSeriesCode even if
            // that setting changes after construction. The collection returned is the shared one.
            _projectionList.SetDefault(_deviceSettings.DefaultMapSeriesCode);
            return _projectionList;
        }
    }

    public MapSeriesList AllMapSeries => _mapSeriesList;

    public float[] SmcZoomLevels => _smcZoomLevels;

    private void LoadAllMapSeries()
    {
        // Holds the ids of every zoom level in every series, used below to drop related-group ids
        // that point at nothing.
        IList<int> zoomIds = [];
        foreach (var series in _mapSeriesList)
        {
            foreach (var zoomLevel in series.ZoomLevels)
            {
                zoomIds.Add(zoomLevel.Id);
                // A null RelatedGroups becomes an empty list, so the pruning loop below can read
                // Count.
                zoomLevel.RelatedGroups ??= [];
            }
            // Each series that shares the current user default's projection is passed to
            // UpdateUserDefault. The device's stored code is applied only after this loop.
            if (series.ProjectionId == _mapSeriesList.UserDefault.ProjectionId)
                _mapSeriesList.UpdateUserDefault(series);
        }

        _mapSeriesList.UpdateUserDefault(_deviceSettings.CurrentMapSeriesCode);
        _mapSeriesList.SetSystemDefault(_deviceSettings.DefaultMapSeriesCode);

        foreach (var mapSeries in _mapSeriesList)
        {
            foreach (var mapGroup in mapSeries.ZoomLevels)
            {
                // Steps back after RemoveAt so the element that shifted into slot i is also
                // checked. For example, with [5, 9, 7] and only 7 known: 5 is removed, index 0
                // (now 9) is checked again and removed, and 7 is kept.
                for (var i = 0; i < mapGroup.RelatedGroups.Count; i++)
                {
                    if (zoomIds.Contains(mapGroup.RelatedGroups[i])) continue;
                    mapGroup.RelatedGroups.RemoveAt(i);
                    i--;
                }
            }
        }
        // Added after the defaults are set and the pruning is done, so this series takes part in
        // neither. Its region runs from Location(90, -180) to Location(-90, 180), and its zoom
        // levels are a MapGroupList built with 0.
        _mapSeriesList.Add(new MapSeries(0, new Region(new Location(90, -180, 0), new Location(-90, 180, 0)), true, 0,
            DateTime.MaxValue, "Approach Plates", "Approach Plates", string.Empty, 0,
            new SphericalMercator()) { ZoomLevels = new MapGroupList(0) });
    }

    public void SetDefaultMapSeries(MapSeries series)
    {
        _mapSeriesList.UpdateUserDefault(series);
        // A series with Id 0 changes only the in-memory user default, not CurrentMapSeriesCode.
        // The settings are saved either way.
        if (series.Id != 0)
            _deviceSettings.CurrentMapSeriesCode = series.Code;
        _deviceSettings.Save();
    }

    /// <summary>
    /// Choose the best mapseries for the screen.
    /// 1. If the user's default mapseries covers most of the screen or contains the center, use the user's default
    /// 2. If not, try the System's default.
    /// 3. The one with  the greatest area.
    /// </summary>
    /// <param name="areaToCover">Current screen</param>
    /// <param name="center"></param>
    /// <returns></returns>
    // ReSharper disable once MemberCanBePrivate.Global
    public MapSeries GetMapSeries(Region areaToCover, Location center)
    {
        var bestSingleMatch = AllMapSeries.UserDefault;
        var defaultMapSeries = AllMapSeries.SystemDefault;

        // look for the areaToCover to be 95% covered.
        var totalAreaNeeded = areaToCover.Area2D * 0.95;
        // A zero-area screen returns the system default without measuring anything.
        if (totalAreaNeeded == 0)
            return defaultMapSeries;   // should never happen
        // The area and series found here are reused in the projection loop below, so this
        // projection is never measured twice.
        GetBestMatch(out double howMuchOfTheScreenIsCovered, out var userDefaultTmpBestMatch,
            bestSingleMatch.ProjectionId, areaToCover, totalAreaNeeded);

        // this is something like 3/4 screen, which should really be a low limit
        if (howMuchOfTheScreenIsCovered >= totalAreaNeeded * 0.75 || userDefaultTmpBestMatch != null && userDefaultTmpBestMatch.Extent.Contains(center))
            return userDefaultTmpBestMatch;

        // The system default's projection must cover the full 95% threshold, a stricter bar than
        // the 75% allowed for the user default.
        GetBestMatch(out var defaultMapSeriesArea, out var systemDefaultTmpBestMatch,
            defaultMapSeries.ProjectionId, areaToCover, totalAreaNeeded);

        if (defaultMapSeriesArea >= totalAreaNeeded)
            return systemDefaultTmpBestMatch;

        // Reading AllProjections also resets the projection default from DeviceSettings.
        var projections = AllProjections;
        var areaOfScreenCovered = new double[projections.Count];

        // start from the system default
        var bestMatchArea = 0d;
        // If no projection scores above zero area, the system default series is returned.
        var bestMatch = defaultMapSeries;

        for (var i = 0; i < projections.Count; i++)
        {
            // Projections with Id 0 or below are skipped.
            if (projections[i].Id <= 0) continue;
            if (projections[i].Id == bestSingleMatch.ProjectionId)
            {
                areaOfScreenCovered[i] = howMuchOfTheScreenIsCovered;
                // Uses >=, so a non-null user-default match is taken even at zero area when this
                // projection comes before any scoring projection.
                if (userDefaultTmpBestMatch != null && howMuchOfTheScreenIsCovered >= bestMatchArea)
                {
                    bestMatchArea = howMuchOfTheScreenIsCovered;
                    bestMatch = userDefaultTmpBestMatch;
                }
                continue;
            }

            if (projections[i].Id == defaultMapSeries.ProjectionId)
            {
                areaOfScreenCovered[i] = defaultMapSeriesArea;
                // Unlike the user default, the system default needs strictly more area than the
                // current best.
                if (systemDefaultTmpBestMatch != null && defaultMapSeriesArea > bestMatchArea)
                {
                    bestMatchArea = defaultMapSeriesArea;
                    bestMatch = systemDefaultTmpBestMatch;
                }
                continue;
            }
            GetBestMatch(out var thisProjectionArea, out var thisProjectionBestMatch,
                projections[i].Id, areaToCover, totalAreaNeeded);
            if (thisProjectionArea > bestMatchArea)
            {
                bestMatchArea = thisProjectionArea;
                bestMatch = thisProjectionBestMatch;
            }
            // A projection that reaches the full threshold ends the search at once, even if a
            // later projection would cover more.
            if (thisProjectionArea >= totalAreaNeeded)
                return thisProjectionBestMatch;
        }
        // A chosen series with no zoom levels is replaced by the entry with the same Id in the
        // singleton's list.
        if (bestMatch.ZoomLevels == null || bestMatch.ZoomLevels.Count == 0)
            bestMatch = Instance.AllMapSeries.FindById(bestMatch.Id);
        return bestMatch;
    }

    /// <param name="areaToCover">95% of the area of the screen</param>
    private void GetBestMatch(out double totalArea, out MapSeries? bestMatch, int projectionId, Region screenBounds, double areaToCover)
    {
        // Among series in projectionId, tracks the one whose intersection with the screen is
        // largest. It returns early with that one area once it reaches areaToCover. Otherwise
        // totalArea becomes the union of all the intersections.
        IList<Region> regions = new List<Region>(_mapSeriesList.Count);
        totalArea = 0;
        bestMatch = null;
        for (var i = 0; i < _mapSeriesList.Count; i++)
        {
            if (_mapSeriesList[i].ProjectionId == projectionId)
            {
                var intersectBounds = _mapSeriesList[i].Extent.Intersects(screenBounds);
                // Series that miss the screen are skipped and add nothing to the union.
                if (intersectBounds == null) continue;
                var area = intersectBounds.Area2D;
                if (area > totalArea)
                {
                    totalArea = area;
                    bestMatch = _mapSeriesList[i];
                    // An early return leaves totalArea as this single series' intersection, not
                    // the union.
                    if (totalArea >= areaToCover)
                        return;
                }
                // Every intersecting series is kept here, not only ones that improve the best, so
                // the union counts overlaps between series once.
                regions.Add(intersectBounds);
            }
        }
        // With no intersections the union is 0, and bestMatch stays null.
        totalArea = UnionByArrays(regions);
    }

    /// <summary>
    /// Finds the area of a union of rectangles by cutting along every edge coordinate and summing
    /// the grid cells that lie inside at least one rectangle. For example, X 0..2 and X 1..3, both
    /// with Y 0..2, give x [0,1,2,3] and y [0,0,2,2]. The three cells in the Y 0..2 band have area
    /// 2 each, total 6, which equals 4 + 4 minus the overlap of 2.
    /// </summary>
    private double UnionByArrays(IList<Region> areas)
    {
        var x = new double[areas.Count * 2];
        var y = new double[areas.Count * 2];
        var jj = 0;
        for (var i = 0; i < areas.Count; i++)
        {
            x[jj] = areas[i].TopLeft.X;
            y[jj++] = areas[i].TopLeft.Y;
            x[jj] = areas[i].BottomRight.X;
            y[jj++] = areas[i].BottomRight.Y;
        }
        Array.Sort(x);
        Array.Sort(y);
        var counts = new int[x.Length, y.Length];
        // A cell is marked when it lies between a rectangle's TopLeft.X and BottomRight.X, and
        // between its BottomRight.Y and TopLeft.Y. The match therefore expects TopLeft.Y to be the
        // larger Y.
        for (var i = 0; i < areas.Count; i++)
        {
            for (var j = 1; j < x.Length; j++)
            {
                for (var k = 1; k < y.Length; k++)
                {
                    //in area
                    //note x and y are swapped for this loop
                    if (x[j - 1] >= areas[i].TopLeft.X && x[j] <= areas[i].BottomRight.X
                                                       && y[k] <= areas[i].TopLeft.Y && y[k - 1] >= areas[i].BottomRight.Y)
                    {
                        counts[j - 1, k - 1]++;
                    }
                }
            }
        }
        double totalArea = 0;
        for (var i = 1; i < x.Length; i++)
        {
            for (var j = 1; j < y.Length; j++)
            {
                // A cell covered by several rectangles is still counted once, which makes the sum
                // a union rather than a plain total.
                if (counts[i - 1, j - 1] <= 0) continue;
                // Both differences are zero or negative because the arrays are sorted ascending.
                // Repeated coordinates give zero-width cells, and the sign test adds the absolute
                // value.
                var area = (x[i - 1] - x[i]) * (y[j - 1] - y[j]);
                if (area < 0) totalArea -= area;
                else totalArea += area;
            }
        }
        return totalArea;
    }
}
