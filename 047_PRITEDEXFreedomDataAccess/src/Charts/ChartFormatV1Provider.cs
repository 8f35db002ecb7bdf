/*
 * Serves map tiles for one map series stored as a single archive file under the charts directory.
 * The constructor builds one MapGroupInfoHelper per zoom level, keyed by PathId. A request's pixel
 * width picks the zoom level, and that level's helper lists the tiles for an extent. When the
 * level does not contain the requested extent and a chart list is given, tiles are gathered from
 * every series with the same projection, with this series added last. Tile bytes come from the
 * archive, which must be opened with OpenChartConnection before GetTileStream and is released by
 * CloseChartConnection or Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.IO.Archive;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
    /// <summary>Exposes functionality to retrieve tiles for display on the map from a given source.</summary>
    internal class ChartFormatV1Provider : IChartProvider
    {
        #region Members

        [NotNull]
        private readonly MapSeries _series;
        [NotNull]
        private readonly string _chartRootPath;
        [NotNull]
        private readonly string _chartArchivePath;
        /// <summary>
        /// Null until OpenChartConnection loads it, and set back to null on close so the connection
        /// can be opened again later.
        /// </summary>
        private IKeyedArchiveReader<int> _chartArchive;
        [NotNull]
        private readonly Dictionary<int, MapGroupInfoHelper> _groupInfos =
            new Dictionary<int, MapGroupInfoHelper>();

        #endregion //Members

        #region Constructors

        public ChartFormatV1Provider([NotNull]MapSeries series)
        {
            _series = series;
            // The archive sits in a folder named after the series code under the configured charts
            // directory; e.g. code X gives ChartsDirectory/X/X.abxa.
            _chartRootPath = Path.Combine(SystemSettings.Current.ChartsDirectory, _series.Code);
            _chartArchivePath = Path.Combine(_chartRootPath, series.Code + ".abxa");

            // Load the group infomation for all the zoom levels.
            for (int i = 0; i < _series.ZoomLevels.Count; i++)
            {
                int pathId = _series.ZoomLevels[i].PathId;
                // Dictionary.Add throws if two zoom levels share a PathId, so construction fails
                // rather than keeping only one of them.
                _groupInfos.Add(pathId, new MapGroupInfoHelper(series, _series.ZoomLevels[i], _chartRootPath));
            }
        }

        #endregion //Constructors

        #region Private Members

        private bool CoversRegion(MapGroup group, PrecisionRectangle projectedExtent)
        {
            // True only when the group exists and its extent wholly contains the requested extent;
            // a partial overlap counts as not covered.
            return (group != null && _groupInfos[group.PathId].Extent.Contains(projectedExtent));
        }

        #endregion //Private Member

        #region IMapTileProvider Members

        /// <summary>Gets the tiles required to display the specified region, at the specified scale.</summary>
        /// <param name="pixelWidth">The current map scale, in pixels per metre.</param>
        /// <param name="projectedExtent">The current region as projected on to the 2d plane.</param>
        [NotNull]
        public IList<MapTileInfo> GetTiles(double pixelWidth, [NotNull]PrecisionRectangle projectedExtent, [CanBeNull]List<MapSeries> allCharts)
        {
            MapGroup mapGroup = GetMapGroup(pixelWidth);

            // No zoom level matches this pixel width, so the series has nothing to draw at this
            // scale.
            if (mapGroup == null)
            {
                return new List<MapTileInfo>();
            }

            return GetTiles(mapGroup, projectedExtent, allCharts);
        }

        public PrecisionRectangle GetProjectedExtent(double pixelWidth)
        {
            MapGroup mapGroup = GetMapGroup(pixelWidth);

            if (mapGroup == null)
            {
                // With no matching zoom level, a fixed rectangle with every value -181 is returned
                // instead of null; GetTilesFromRelatedCharts uses the result in Contains checks.
                return new PrecisionRectangle(-181, -181, -181, -181);
            }

            return _groupInfos[mapGroup.PathId].Extent;
        }

        public IList<MapTileInfo> GetTiles(double pixelWidth, PrecisionRectangle projectedExtent)
        {
            // Uses the list last stored in ChartProviderFactory.AllMapSeries, so related charts
            // come from whatever list the factory was last given.
            return GetTiles(pixelWidth, projectedExtent, ChartProviderFactory.AllMapSeries);
        }

        /// <summary>Gets the map series ID.</summary>
        public int MapSeriesId
        {
            get { return _series.Id; }
        }

        public void CloseChartConnection()
        {
            if (_chartArchive != null)
            {
                _chartArchive.Dispose();
                _chartArchive = null;
            }
        }

        public void OpenChartConnection()
        {
            if (_chartArchive == null)
            {
                _chartArchive = ChartUpgradeHelper.LoadArchive(_chartArchivePath);
            }
        }

        public Stream GetTileStream(long tileIndex)
        {
            if (_chartArchive == null)
            {
                throw new InvalidOperationException("Cannot retrieve data as chart stream is not open.");
            }
            // Guards the narrowing cast below, since the archive is indexed by int.
            if (tileIndex > int.MaxValue)
            {
                throw new IndexOutOfRangeException("'tileIndex' is outside the bounds of the archive.");
            }
            return _chartArchive.GetStream((int)tileIndex);
        }

        #endregion //IMapTileProvider Members

        private MapGroup GetMapGroup(double pixelWidth)
        {
            MapGroup mapGroup = null;
            // Both sides are rounded to three decimals so that small floating-point differences
            // still match; e.g. 2.50049 and 2.5004 both become 2.5. The loop does not stop at a
            // match, so when several levels match, the last one wins.
            pixelWidth = Math.Round(pixelWidth, 3);
            for (int z = 0; z < _series.ZoomLevels.Count; z++)
            {
                if (Math.Round(_series.ZoomLevels[z].PixelWidthInMetres, 3) == pixelWidth)
                {
                    mapGroup = _series.ZoomLevels[z] as MapGroup;
                }
            }
            return mapGroup;
        }

        [NotNull]
        private IList<MapTileInfo> GetTiles([NotNull]MapGroup mapGroup, [NotNull]PrecisionRectangle projectedExtent, [CanBeNull]List<MapSeries> allCharts)
        {
            // A null chart list means the caller wants this series alone.
            // GetTilesFromRelatedCharts passes null so that the nested calls do not gather related
            // charts again.
            if (allCharts == null || CoversRegion(mapGroup, projectedExtent))
            {
                return _groupInfos[mapGroup.PathId].GetMapTiles(projectedExtent);
            }

            return GetTilesFromRelatedCharts(mapGroup, projectedExtent, allCharts);
        }

        [NotNull]
        private IList<MapTileInfo> GetTilesFromRelatedCharts([NotNull]MapGroup mapGroup, [NotNull]PrecisionRectangle projectedExtent, [NotNull]List<MapSeries> allCharts)
        {
            List<IChartProvider> providers = GetRelatedProvider(allCharts);

            List<MapTileInfo> totalTiles = new List<MapTileInfo>();
            for (int i = 0; i < providers.Count; i++)
            {
                ChartFormatV1Provider chart = providers[i] as ChartFormatV1Provider;
                // Providers of other types, such as the factory's dummy or OSM providers, are
                // skipped and add no tiles.
                if (chart == null)
                {
                    continue;
                }

                PrecisionRectangle extent = chart.GetProjectedExtent(mapGroup.PixelWidthInMetres);

                // Collected tiles whose extent lies wholly inside this chart's extent are dropped,
                // so a chart later in the sorted order replaces earlier ones where they overlap.
                // The j-- keeps the loop on the element that moved into the removed slot.
                for (int j = 0; j < totalTiles.Count; j++)
                {
                    if (extent.Contains(totalTiles[j].Extent))
                    {
                        totalTiles.RemoveAt(j--);
                    }
                }

                totalTiles.AddRange(chart.GetTiles(mapGroup.PixelWidthInMetres, projectedExtent, null));
            }

            return totalTiles;
        }

        private List<IChartProvider> GetRelatedProvider(List<MapSeries> allCharts)
        {
            // Only series with the same ProjectionId as this one are used.
            List<MapSeries> relatedMapSeries = allCharts.FindAll(chart => chart.ProjectionId == _series.ProjectionId);

            // The comparison puts this series after all others, so its tiles are added last and
            // replace any overlapping ones. The rest are ordered by top-left corner: larger Y
            // first, and for equal Y, smaller X first.
            relatedMapSeries.Sort(delegate(MapSeries chart1, MapSeries chart2)
            {
                if (chart1.Id != chart2.Id &&
                    chart1.Id == _series.Id)
                {
                    return int.MaxValue;
                }

                if (chart1.Id != chart2.Id &&
                    chart2.Id == _series.Id)
                {
                    return -1;
                }

                if (chart1.Extent.TopLeft.Y < chart2.Extent.TopLeft.Y)
                {
                    return 1;
                }

                if (chart1.Extent.TopLeft.Y == chart2.Extent.TopLeft.Y)
                {
                    if (chart1.Extent.TopLeft.X > chart2.Extent.TopLeft.X)
                    {
                        return 1;
                    }

                    if (chart1.Extent.TopLeft.X == chart2.Extent.TopLeft.X)
                    {
                        return 0;
                    }
                }

                return -1;
            });

            List<IChartProvider> result = new List<IChartProvider>();

            for (int i = 0; i < relatedMapSeries.Count; i++)
            {
                // Providers come from the factory's cache, so each related series is built once
                // and then reused. The stored AllMapSeries list is passed back unchanged.
                result.Add(ChartProviderFactory.GetChartProvider(relatedMapSeries[i], ChartProviderFactory.AllMapSeries));
            }

            return result;
        }

        public void Dispose()
        {
            CloseChartConnection();
        }
    }
}
