/*
 * Loads map series through the data mappers, keeps only those with a chart folder, and chooses
 * which series to draw for a screen region. The constructor reads SystemSettings and
 * DeviceSettings and creates the mappers. LoadAllMapSeries then filters the series, fetches each
 * one's zoom levels and related groups, sets user and system defaults, and drops related-group ids
 * that match no kept zoom level. GetMapSeries scores the user default's projection, then the
 * system default's, then the rest, using GetBestMatch and UnionByArrays. It falls back to
 * MapSeriesService for a chosen series that has no zoom levels. One instance is shared through
 * Instance.
 */
namespace PRITEDEX.Freedom.Service;

using System;
using System.Collections.Generic;
using System.IO;

using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;

using Garvelin.Components.Common;
using Garvelin.Components.Common.Units;


/// <summary>
/// Only built through Instance. The class has no reset member, so the first load is kept.
/// </summary>
public class MapSeriesServiceOld
{
    private readonly MapSeriesMapper _mapper;
    private readonly MapGroupMapper _mapGroupMapper;
    private readonly ProjectionMapper _projectionMapper;
    private readonly SystemSettings _sysSettings;
    private readonly DeviceSettings _deviceSettings;
    private MapSeriesList? _mapSeriesList;
    /// <summary>
    /// Filled on the first read of AllProjections.
    /// </summary>
    private ProjectionCollection _projectionList;

    private static volatile MapSeriesServiceOld? _instance;
    private static object _lock = new();
    static public MapSeriesServiceOld Instance
    {
        get
        {
            // The check outside the lock avoids locking once the instance is built. The ??= inside
            // the lock keeps racing threads from each building an instance.
            if (_instance == null)
                lock (_lock)
                {
                    _instance ??= new MapSeriesServiceOld();
                }
            return _instance;
        }
    }

    private MapSeriesServiceOld()
    {
        _sysSettings = SystemSettings.Current;
        _deviceSettings = DeviceSettings.Current;

        _mapper = new MapSeriesMapper();
        _mapGroupMapper = new MapGroupMapper();
        _projectionMapper = new ProjectionMapper();
        // Runs last because it uses the mappers and settings assigned above.
        LoadAllMapSeries();
    }

    public ProjectionCollection AllProjections
    {
        get
        {
            // Fetched from ProjectionMapper only on the first read, but SetDefault is reapplied on
            // every read.
            _projectionList ??= _projectionMapper.GetAllProjections();

            _projectionList.SetDefault(_deviceSettings.DefaultMapSeriesCode);
            return _projectionList;
        }
    }

    public MapSeriesList AllMapSeries => _mapSeriesList;

    private void LoadAllMapSeries()
    {
        // Holds the mapper's full list first, so its UserDefault can be read while filtering
        // below.
        _mapSeriesList = _mapper.AllMapSeries;
        var mapSeriesList = new MapSeriesList();
        IList<int> zoomIds = new List<int>();

        foreach (var mapSeries in _mapSeriesList)
        {
            // A series is kept when a folder named by its Code exists under ChartsDirectory, or
            // when its Id is -1 whether or not a folder exists.
            if (!(Directory.Exists(Path.Combine(_sysSettings.ChartsDirectory, mapSeries.Code)) ||
                  mapSeries.Id == -1)) continue;

            // Zoom levels and related groups are fetched only for kept series, so zoomIds lists
            // only their zoom levels.
            mapSeries.ZoomLevels = _mapGroupMapper.GetMapGroups(mapSeries.Id);
            foreach (var zoomLevel in mapSeries.ZoomLevels)
            {
                zoomIds.Add(zoomLevel.Id);
                zoomLevel.RelatedGroups = _mapGroupMapper.GetMapGroupsRelatedTo(mapSeries, zoomLevel);
            }

            mapSeriesList.Add(mapSeries);
            // A kept series in the mapper list's user-default projection goes to UpdateUserDefault
            // only while the new list's user default is still in a different projection.
            if (mapSeries.ProjectionId == _mapSeriesList.UserDefault.ProjectionId &&
                mapSeriesList.UserDefault.ProjectionId != _mapSeriesList.UserDefault.ProjectionId) //if there are two with the same id find highest priority
                mapSeriesList.UpdateUserDefault(mapSeries);
        }

        // From here on only kept series remain. The device's stored code and the system default
        // are applied to this filtered list.
        _mapSeriesList = mapSeriesList; //change to maplist with directories
        _mapSeriesList.UpdateUserDefault(_deviceSettings.CurrentMapSeriesCode);
        _mapSeriesList.SetSystemDefault(_deviceSettings.DefaultMapSeriesCode);

        foreach (var mapSeries in _mapSeriesList)
        {
            foreach (var mapGroup in mapSeries.ZoomLevels)
            {
                // Moves back one index after RemoveAt so the element that shifted into slot i is
                // checked too. Without this, one of two unknown ids in a row would survive.
                for (var i = 0; i < mapGroup.RelatedGroups.Count; i++)
                {
                    if (zoomIds.Contains(mapGroup.RelatedGroups[i])) continue;
                    mapGroup.RelatedGroups.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    public void SetDefaultMapSeries(MapSeries series)
    {
        _mapSeriesList!.UpdateUserDefault(series);
        // The code is persisted for every series, whatever its Id.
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
    /// <returns></returns>
    public MapSeries GetMapSeries(Region areaToCover, Location center)
    {
        var bestSingleMatch = AllMapSeries.UserDefault;
        var singleDefaultMapSeries = AllMapSeries.SystemDefault;

        // look for the areaToCover to be 95% covered.
        var totalAreaNeeded = areaToCover.Area2D * 0.95;
        // A zero-area screen returns the system default at once.
        if (totalAreaNeeded == 0)
            return singleDefaultMapSeries; // should never happen
        // This projection's area and series are reused inside the loop below rather than measured
        // again.
        GetBestMatch(out double howMuchOfTheScreenIsCovered, out var userDefaultTmpBestMatch,
            bestSingleMatch.ProjectionId, areaToCover, totalAreaNeeded);

        // this is something like 3/4 screen, which should really be a low limit
        if (howMuchOfTheScreenIsCovered >= totalAreaNeeded * 0.75 || userDefaultTmpBestMatch != null && userDefaultTmpBestMatch.Extent.Contains(center))
            return userDefaultTmpBestMatch;

        // The system default's projection is accepted only at the full 95% threshold.
        GetBestMatch(out var defaultMapSeriesArea, out var systemDefaultTmpBestMatch,
            singleDefaultMapSeries.ProjectionId, areaToCover, totalAreaNeeded);

        if (defaultMapSeriesArea >= totalAreaNeeded)
            return systemDefaultTmpBestMatch;
        
        // Reading AllProjections reloads nothing after the first time, but it resets the
        // projection default.
        var projections = AllProjections;
        var areaOfScreenCovered = new double[projections.Count];

        // start from the system default
        var bestMatchArea = 0d;
        // If no projection reports any area, the system default series is returned.
        var bestMatch = singleDefaultMapSeries;

        for (var i = 0; i < projections.Count; i++)
        {
            // Projections with Id 0 or below are never scored.
            if (projections[i].Id <= 0) continue;
            if (projections[i].Id == bestSingleMatch.ProjectionId)
            {
                areaOfScreenCovered[i] = howMuchOfTheScreenIsCovered;
                // The >= lets a non-null user-default match win ties, including at zero area.
                if (userDefaultTmpBestMatch != null && howMuchOfTheScreenIsCovered >= bestMatchArea)
                {
                    bestMatchArea = howMuchOfTheScreenIsCovered;
                    bestMatch = userDefaultTmpBestMatch;
                }
                continue;
            }

            if (projections[i].Id == singleDefaultMapSeries.ProjectionId)
            {
                areaOfScreenCovered[i] = defaultMapSeriesArea;
                // The system default replaces the current best only with strictly more area.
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
            // The search stops at the first other projection that reaches the full threshold.
            if (thisProjectionArea >= totalAreaNeeded)
                return thisProjectionBestMatch;
        }
        // Looks the Id up in MapSeriesService.Instance, not in this class's own list.
        if (bestMatch.ZoomLevels == null || bestMatch.ZoomLevels.Count == 0)
            bestMatch = MapSeriesService.Instance.AllMapSeries.FindById(bestMatch.Id);
        return bestMatch;
    }

    /// <param name="areaToCover">95% of the area of the screen</param>
    private void GetBestMatch(out double totalArea, out MapSeries bestMatch, int projectionId, Region screenBounds, double areaToCover)
    {
        // Keeps the series with the largest on-screen intersection in projectionId. It returns
        // early with that area once it reaches areaToCover, and otherwise replaces totalArea with
        // the union of all intersections.
        var regions = new List<Region>(_mapSeriesList!.Count);
        totalArea = 0;
        bestMatch = null;
        for (var i = 0; i < _mapSeriesList.Count; i++)
        {
            if (_mapSeriesList[i].ProjectionId == projectionId)
            {
                var intersectBounds = _mapSeriesList[i].Extent.Intersects(screenBounds);
                // Series whose extent does not meet the screen add nothing.
                if (intersectBounds == null) continue;
                var area = intersectBounds.Area2D;
                if (area > totalArea)
                {
                    totalArea = area;
                    bestMatch = _mapSeriesList[i];
                    // After an early return, totalArea is one series' intersection, not a union.
                    if (totalArea >= areaToCover)
                        return;
                }
                // All intersections are gathered, including ones that did not improve the best, so
                // overlapping coverage is counted once.
                regions.Add(intersectBounds);
            }
        }
        // An empty list gives 0, and bestMatch is left null.
        totalArea = UnionByArrays(regions);
    }

    /// <summary>
    /// Sums the area of a union of rectangles over a grid built from every edge coordinate. For
    /// example, disjoint X 0..1 and X 2..3, both with Y 0..1, give x [0,1,2,3] and y [0,0,1,1].
    /// Cells 0..1 and 2..3 are covered, but 1..2 is not, so the result is 2.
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
        // Each rectangle marks the cells lying between its TopLeft.X and BottomRight.X and between
        // its BottomRight.Y and TopLeft.Y, so TopLeft.Y is expected to be the larger Y.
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
                // Cells marked by more than one rectangle are added once, which is what turns the
                // sum into a union.
                if (counts[i - 1, j - 1] <= 0) continue;
                // Sorted ascending, both differences are zero or negative. The sign test adds the
                // absolute value, and cells from repeated coordinates add zero.
                var area = (x[i - 1] - x[i]) * (y[j - 1] - y[j]);
                if (area < 0) totalArea -= area;
                else totalArea += area;
            }
        }
        return totalArea;
    }
}
