/*
 * Creates chart providers for map series and caches each one by series Id in a static dictionary,
 * so later requests for the same Id get the same instance. The provider type follows the series'
 * ChartProvider setting. A series whose provider fails to construct gets a DummyProvider that
 * serves no tiles. Every call of the series overload also stores the given chart list in
 * AllMapSeries, which providers read when they look for related charts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRITEDEX.Freedom.Domain;
using Garvelin.Common;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
    public static class ChartProviderFactory
    {
        public static List<MapSeries> AllMapSeries;

        private static readonly Dictionary<int, IChartProvider> Providers = new Dictionary<int, IChartProvider>();
        [NotNull]
        public static IChartProvider GetChartProvider([NotNull]MapSeries series, List<MapSeries> allCharts)
        {
            // Stored before the cache check, so even a cached lookup replaces the shared list.
            AllMapSeries = allCharts;
            if (Providers.ContainsKey(series.Id))
            {
                return Providers[series.Id];
            }
            try
            {
                if (series.ChartProvider == ChartProviderType.ExploreAerialOSM)
                {
                
                    Providers.Add(series.Id, new OsmChartFormatProvider(series));
                }
                else
                {
                    // this is a v1 format chart
                    Providers.Add(series.Id, new ChartFormatV1Provider(series));
                }
                
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("Failed to load chart series.", e, series);
                // The dummy is cached too, so a failed series is not retried or logged again on
                // later calls.
                Providers.Add(series.Id, new DummyProvider(series));
            }
            return Providers[series.Id];
        }

        public static IChartProvider GetChartProvider(int mapSeriesId, [NotNull]MapSeriesList allMapSeries)
        {
            if (Providers.ContainsKey(mapSeriesId))
            {
                return Providers[mapSeriesId];
            }
            // When no series matches the id, Find yields null and no provider is returned.
            var series = allMapSeries.Find(chart => chart.Id == mapSeriesId);
            if (series == null)
            {
                return null;
            }
            // Passes the stored AllMapSeries rather than allMapSeries, so the shared list stays as
            // it was.
            return GetChartProvider(series, AllMapSeries);
        }

        /// <summary>
        /// Stands in for a series that could not be loaded: it returns no tiles, its connection
        /// methods do nothing, and asking for a tile stream throws.
        /// </summary>
        public class DummyProvider : IChartProvider
        {
            #region Members

            private readonly MapSeries _series;

            #endregion //Members

            public DummyProvider(MapSeries series)
            {
                _series = series;
            }

            public void Dispose()
            {
            }

            public IList<MapTileInfo> GetTiles(double pixelWidth, PrecisionRectangle projectedExtent)
            {
                return new List<MapTileInfo>();
            }

            public int MapSeriesId
            {
                get { return _series.Id; }
            }

            public void CloseChartConnection()
            {
            }

            public void OpenChartConnection()
            {
            }

            public Stream GetTileStream(long tileIndex)
            {
                throw new NotImplementedException("No charts available in this format.");
            }
        }
    }
}
