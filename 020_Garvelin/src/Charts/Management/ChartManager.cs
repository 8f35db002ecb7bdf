/*
 * Builds and holds a single registry of installed chart series grouped by zoom level, and converts
 * between latitude/longitude, projected coordinates and world pixels. Construction opens each
 * series once to read its zoom extents and fills one ZoomLevelInfo per level. It then derives
 * per-level projected corners and tile pixel sizes, fixes the world pixel size and projected
 * bounds, and applies the saved display order. Rebuild swaps in a freshly built instance and
 * disposes the old one between the PreRebuild and PostRebuild events. Reordering refills both the
 * flat chart list and every level's chart list under a lock on the manager, then saves the result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.DataAccess.Charts;
using Garvelin.Common;
using PRITEDEX.Freedom.Service;
using Garvelin.Charts;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Charts.Management
{
    /// <summary>
    /// Reached through Instance; the constructor is private, so new managers come only from the
    /// lazy getter and from Rebuild.
    /// </summary>
    public class ChartManager : IDisposable
    {
        /// <summary>
        /// Maps place names, with several spellings per place, to flag image file names; lookups
        /// use the default case-sensitive comparer, so a lower-case name finds nothing.
        /// </summary>
        public static readonly Dictionary<string, string> CountryFlags = new Dictionary<string, string>
        {
            { "Australia", "Australia.png" },
            { "Austria", "Austria.png" },
            { "Bahrain", "Bahrain.png" },
            { "Belgium", "Belgium.png" },
            { "Brazil", "Brazil.png" },
            { "Canada", "Canada.png" },
            { "China", "China.png" },
            { "England", "England.png" },
            { "Europe", "European-Union.png" },
            { "European", "European-Union.png" },
            { "Finland", "Finland.png" },
            { "France", "France.png" },
            { "GPS-32", "GPS-32.png" },
            { "Germany", "Germany.png" },
            { "Greece", "Greece.png" },
            { "Iceland", "Iceland.png" },
            { "Italy", "Italy.png" },
            { "NATO", "NATO.png" },
			{ "Netherlands.",      "Netherlands.png"      },
            { "New-Zealand",       "New-Zealand.png"      },
			{ "NewZealand",		   "New-Zealand.png"	  },
			{ "New Zealand",	   "New-Zealand.png"	  },
            { "Norway", "Norway.png" },
            { "Poland", "Poland.png" },
            { "Romania", "Romania.png" },
            { "Saudi-Arabia",      "Saudi-Arabia.png"     },
            { "Scotland", "Scotland.png" },
            { "Slovakia", "Slovakia.png" },
            { "Spain", "Spain.png" },
            { "Sweden", "Sweden.png" },
            { "Switzerland", "Switzerland.png" },
            { "United-Arab-Emirates", "United-Arab-Emirates.png" },
            { "United-Kingdom", "United-Kingdom.png" },
			{ "UnitedKingdom",     "United-Kingdom.png"   },
			{ "United Kingdom",    "United-Kingdom.png"   },
            { "United-States", "United-States.png" },
			{ "UnitedStates",	   "United-States.png"	  },
			{ "United States",     "United-States.png"    },
			{ "Wales", "Wales.png" }
        };

        /// <summary>
        /// Created on first access to Instance and replaced by Rebuild.
        /// </summary>
        private static ChartManager s_instance;

        private readonly MapSeriesList _mapSeriesList;
        /// <summary>
        /// Flat list of opened charts; its order is the display order set by OrderCharts, and
        /// Charts hands out this same list.
        /// </summary>
        private readonly IList<ChartInfo> _charts;
        /// <summary>
        /// Zoom level to the charts and combined bounds at that level; after construction it holds
        /// an entry for every level from MaxZoomOutLevel through MaxZoomInLevel, placeholders
        /// included.
        /// </summary>
        private readonly IDictionary<int, ZoomLevelInfo> _zoomLevelCharts;

        /// <summary>
        /// Raised with the outgoing manager before a rebuild; PostRebuild is raised with the new
        /// one after the old is disposed.
        /// </summary>
        public static event EventHandler<ChartManagerRebuildEventArgs> PreRebuild;
        public static event EventHandler<ChartManagerRebuildEventArgs> PostRebuild;

        /// <summary>
        /// Floor of the level range filled by the constructor and walked by the scale methods; the
        /// constructor can only lower it.
        /// </summary>
        private readonly int _maxZoomOutLevel = -1;
        /// <summary>
        /// Scale 1 and the world pixel size are both defined at this level.
        /// </summary>
        private readonly int _maxZoomInLevel = 20; 

        public static ChartManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    // Settings from runs before version 12 make the installed-chart cleanup run
                    // before the first build.
                    if (Core.SettingsManager.InitialRunSettingsVersion < 12)
                    {
                        var icm = new InstalledChartManager();
                        icm.DeleteObbetixVectorCharts();
                    }
                    // The true argument deletes any series that fails to open.
                    s_instance = new ChartManager(true);
                }
                return s_instance;
            }
        }

        public static void PrintChartBoudaries(ChartInfo chartInfo)
        {
            // Max and Min throw InvalidOperationException for a series with no zoom levels.
            int max = chartInfo.MapSeries.ZoomLevels.Max(zl => zl.ZoomLevel);
            int min = chartInfo.MapSeries.ZoomLevels.Min(zl => zl.ZoomLevel);

            Console.WriteLine(chartInfo.ChartFormatProvider);
            for (int i = min; i <= max; i++)
            {
                Console.WriteLine("---- Zoom Level ---- " + i);
                Console.WriteLine("FirstX:\t\t" + chartInfo.GetExtentForZoomLevel(i).FirstX);
                Console.WriteLine("LastX:\t\t" + chartInfo.GetExtentForZoomLevel(i).LastX);
                Console.WriteLine("FirstY:\t\t" + chartInfo.GetExtentForZoomLevel(i).FirstY);
                Console.WriteLine("Height:\t\t" + chartInfo.GetExtentForZoomLevel(i).Height);
                Console.WriteLine("TileCount:\t\t" + chartInfo.GetExtentForZoomLevel(i).TileCount);
                Console.WriteLine();
                Console.WriteLine();
            }
        }

        /// <summary>
        /// PreRebuild sees the old instance, and MapSeriesService is rebuilt before the new manager
        /// reads AllMapSeries. The old manager's providers are disposed only after s_instance
        /// points at the replacement, so Instance already returns the new manager by then.
        /// </summary>
        public static void Rebuild(bool deleteUnopenableCharts)
        {
            if (PreRebuild != null)
            {
                // Instance creates a manager if none exists, so the sender and the event argument
                // are the same non-null manager.
                PreRebuild(Instance, new ChartManagerRebuildEventArgs(s_instance));
            }
            var oldInstance = s_instance;

            MapSeriesService.Rebuild();
                
            s_instance = new ChartManager(deleteUnopenableCharts);

			if (oldInstance != null)
            {
                oldInstance.Dispose();
            }

            if (PostRebuild != null)
            {
                PostRebuild(Instance, new ChartManagerRebuildEventArgs(s_instance));
            }
        }

        /// <summary>
        /// With deleteUnopenableCharts false, a series whose provider fails to open is only logged
        /// and left out of Charts and every level.
        /// </summary>
        private ChartManager(bool deleteUnopenableCharts)
        {
            Console.WriteLine ("Building ChartManager");

            _mapSeriesList = MapSeriesService.Instance.AllMapSeries;
            _charts = new List<ChartInfo>(_mapSeriesList.Count);
            _zoomLevelCharts = new Dictionary<int, ZoomLevelInfo>();

            for (int i = 0; i < _mapSeriesList.Count; i++)
            {
                MapSeries current = _mapSeriesList[i];				
				if (current.Id != 0)   // Skip the 'None' entry
				{ 										
					OsmChartFormatProvider chartFormatProvider;
					try
					{
						chartFormatProvider = new OsmChartFormatProvider(current);
					}
					catch (Exception e)
					{
						Logging.Instance.LogError("ChartManager..ctor()", e);
						if (deleteUnopenableCharts)
						{
							var chartManager = new InstalledChartManager();
							chartManager.DeleteChart(current.Code);
						}

						// The failed series gets no ChartInfo and no zoom-level entries.
						continue;
					}

					var chartArchiveKeyProvider = chartFormatProvider.KeyProvider;
					var info = new ChartInfo(current, chartArchiveKeyProvider.ZoomExtents);
					_charts.Add(info);

					for (int j = 0; j < chartArchiveKeyProvider.ZoomExtents.Length; j++)
					{
						ZoomExtent extent = chartArchiveKeyProvider.ZoomExtents[j];

						// Extents with a negative level stay on the ChartInfo but are not
						// registered under any level.
						if (extent.ZoomLevel >= 0)
						{
							if (extent.ZoomLevel < _maxZoomOutLevel)
							{
								_maxZoomOutLevel = extent.ZoomLevel;
							}
							// The first chart seen at a level creates its ZoomLevelInfo; later
							// charts are added in series order, which OrderCharts rearranges
							// afterwards.
							if (!_zoomLevelCharts.ContainsKey(extent.ZoomLevel))
							{
								_zoomLevelCharts.Add(extent.ZoomLevel, new ZoomLevelInfo(extent.ZoomLevel));
							}
							_zoomLevelCharts[extent.ZoomLevel].AddChart(info, extent);
						}
					}
					// The provider is needed here only for its extents, so it is disposed once
					// they are registered.
					chartFormatProvider.Dispose();
				}
            }

			// Running union of every level's projected bounds, seeded from copies of the first
			// level's points, so later updates leave that level's own points as they are.
			PrecisionPoint pred_topLeft = null;
			PrecisionPoint pred_bottomRight = null;
            foreach (ZoomLevelInfo zli in _zoomLevelCharts.Values)
            {
                // The top-left comes from the first tile, and the bottom-right uses FirstX + Width
                // and FirstY + Height, the corner just past the last tile: FirstX 10 with Width 3
                // gives tile column 13.
                zli.ProjectedTopLeft = SphericalMercator.GetProjectedCoordinate(new OsmIndex(zli.ZoomLevel, zli.Bounds.FirstX, zli.Bounds.FirstY));
                zli.ProjectedBottomRight = SphericalMercator.GetProjectedCoordinate(new OsmIndex(zli.ZoomLevel, zli.Bounds.FirstX + zli.Bounds.Width, zli.Bounds.FirstY + zli.Bounds.Height));

				if (pred_topLeft == null)
                {
					pred_topLeft = new PrecisionPoint(zli.ProjectedTopLeft.X, zli.ProjectedTopLeft.Y);
					pred_bottomRight = new PrecisionPoint(zli.ProjectedBottomRight.X, zli.ProjectedBottomRight.Y);
                }

                zli.PixelWidth = SphericalMercator.GetPixelWidth(zli.ZoomLevel);
                                
                if (pred_topLeft.X > zli.ProjectedTopLeft.X)
                {
                    pred_topLeft.X = zli.ProjectedTopLeft.X;
                }

                if (pred_topLeft.Y > zli.ProjectedTopLeft.Y)
                {
                    pred_topLeft.Y = zli.ProjectedTopLeft.Y;
                }

                if (pred_bottomRight.X < zli.ProjectedBottomRight.X)
                {
                    pred_bottomRight.X = zli.ProjectedBottomRight.X;
                }

                if (pred_bottomRight.Y < zli.ProjectedBottomRight.Y)
                {
                    pred_bottomRight.Y = zli.ProjectedBottomRight.Y;
                }
            }

			// CalculateWorldPixelSize, called below, overwrites this union with the projected
			// bounds of the whole world.
			ProjectedTopLeft = pred_topLeft;
			ProjectedBottomRight = pred_bottomRight;            
                        
            // Every level in the range gets an entry; missing ones get a zero-area placeholder at
            // the projection of 0,0, so lookups by level inside the range do not fail.
            for (int i = _maxZoomOutLevel; i <= _maxZoomInLevel; i++)
            {
                ZoomLevelInfo zoomLevelInfo;
                if (!_zoomLevelCharts.ContainsKey(i))
                {
                    zoomLevelInfo = new ZoomLevelInfo(i);
                    zoomLevelInfo.ProjectedTopLeft = SphericalMercator.LatLonToProjection(0, 0, true);
                    zoomLevelInfo.ProjectedBottomRight = SphericalMercator.LatLonToProjection(0, 0, true);
                    _zoomLevelCharts.Add(i, zoomLevelInfo);
                }
                else
                {
                    zoomLevelInfo = _zoomLevelCharts[i];
                }
                // Tile pixel size doubles per level below the most zoomed-in level, computed
                // with FastMaths.Pow. At level 20 the exponent is 1, giving 256x256.
                zoomLevelInfo.TilePixelSize = new Size(FastMaths.Pow(TileSize.Width, (_maxZoomInLevel - zoomLevelInfo.ZoomLevel) + 1),
                    FastMaths.Pow(TileSize.Height, (_maxZoomInLevel - zoomLevelInfo.ZoomLevel) + 1));
                // The level's tile count in each direction times its tile pixel size.
                zoomLevelInfo.TotalPixelSize = new Size(zoomLevelInfo.TilePixelSize.Width*zoomLevelInfo.Bounds.Width,
                                                               zoomLevelInfo.TilePixelSize.Height * zoomLevelInfo.Bounds.Height);
            }

			// Must follow the tile size loop because it reads the TilePixelSize of MaxZoomInLevel;
			// it also resets ProjectedTopLeft and ProjectedBottomRight.
			WorldPixelSize = CalculateWorldPixelSize();

			WorldPixelSizeF = new SizeF (WorldPixelSize.Width, WorldPixelSize.Height);
          
            // Relies on the world ProjectedTopLeft set just above: each level's origin is its
            // projected top-left divided component-wise by the world's, then scaled by the world
            // pixel size.
            foreach (ZoomLevelInfo zoomLevelInfo in _zoomLevelCharts.Values)
            {
              zoomLevelInfo.TopLeftPixelOrigin = new PointF(
                    (float)((zoomLevelInfo.ProjectedTopLeft.X / ProjectedTopLeft.X) * WorldPixelSize.Width),
                    (float)((zoomLevelInfo.ProjectedTopLeft.Y / ProjectedTopLeft.Y) * WorldPixelSize.Height));
			}		

            // Runs last so the saved order is applied to the fully built lists.
            ProcessChartOrders();            
        }

        /// <summary>
        /// Returns the tile span at MaxZoomInLevel between the corners at latitude
        /// ±85.05113220214844 and longitude ±180, times that level's TilePixelSize.
        /// </summary>
        private Size CalculateWorldPixelSize()
        {
            var zoomLevelInfo = _zoomLevelCharts[_maxZoomInLevel];

            var topLeft = SphericalMercator.LatLonToProjection(85.05113220214844, -180, false);
            var bottomRight = SphericalMercator.LatLonToProjection(-85.05113220214844, 180, false);

            // These world bounds become the reference for every pixel conversion below.
            ProjectedTopLeft = topLeft;
            ProjectedBottomRight = bottomRight;

            OsmIndex topLeftTileIndex = SphericalMercator.GetTileIndex(_maxZoomInLevel, topLeft);
            OsmIndex bottomRightTileIndex = SphericalMercator.GetTileIndex(_maxZoomInLevel, bottomRight);

            // The world's top-left tile at MaxZoomInLevel.
            TopLeftTile = topLeftTileIndex;
            return new Size((bottomRightTileIndex.X - topLeftTileIndex.X) * zoomLevelInfo.TilePixelSize.Width,
                            (bottomRightTileIndex.Y - topLeftTileIndex.Y) * zoomLevelInfo.TilePixelSize.Height);
        }

        public void Dispose()
        {
            DisposeChartFormatProviders();
        }

        /// <summary>
        /// Each chart's lock is held across the loaded check and the disposal, so other code
        /// locking the same chart sees both happen together.
        /// </summary>
        public void DisposeChartFormatProviders()
        {
            foreach (ChartInfo chart in _charts)
            {
                lock (chart)
                {
                    if (chart.IsChartFormatProviderLoaded)
                    {
                        chart.DisposeChartFormatProvider();
                    }
                }
            }
        }

        /// <summary>
        /// The live list, not a copy; OrderCharts clears and refills it under lock(this).
        /// </summary>
        public IList<ChartInfo> Charts 
        {
            get { return _charts; }                                                
        }

        public IDictionary<int, ZoomLevelInfo> ZoomLevelCharts
        {
            get { return _zoomLevelCharts; }
        }

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for a level outside the filled range.
        /// </summary>
        public ZoomLevelInfo GetZoomLevelCharts(int zoomLevel)
        {
            return _zoomLevelCharts[zoomLevel];
        }

        public PointF TopLeftPixels { get; private set; }

        public PointF BottomRightPixels { get; private set; }

        public Size WorldPixelSize { get; private set; }

        public SizeF WorldPixelSizeF { get; private set; }

        public OsmIndex TopLeftTile { get; private set; }

        public int MaxZoomOutLevel
        {
            get { return _maxZoomOutLevel; }
        }

        public int MaxZoomInLevel
        {
            get { return _maxZoomInLevel; }
        }

        /// <summary>
        /// The reciprocal of the level count: 4 levels give 0.25.
        /// </summary>
        public float MostZoomedOutScale
        {
            get { return 1.0f/ZoomLevelCount; }
        }

        public int ZoomLevelCount
        {
            get { return _zoomLevelCharts.Count; }
        }

        /// <summary>
        /// A new 256 by 256 size on each call.
        /// </summary>
        public Size TileSize
        {
            get { return new Size(256, 256); }
        }

        public PrecisionPoint ProjectedTopLeft { get; private set; }

        public PrecisionPoint ProjectedBottomRight { get; private set; }

		public double ProjectedWidth { get { return ProjectedBottomRight.X - ProjectedTopLeft.X; } }

		public double ProjectedHeight { get { return ProjectedBottomRight.Y - ProjectedTopLeft.Y; } }

        public void OrderCharts(ChartDisplayOrder chartDisplayOrder)
        {            
            OrderCharts(chartDisplayOrder.Flatten());
        }        

        /// <summary>
        /// Rebuilds both orders from scratch: named codes are appended in the given order, then
        /// every unnamed chart is inserted at the front of the flat list. For charts A, B and C
        /// with order [C, A], Charts becomes B, C, A, while each level lists C, A, B, because level
        /// lists are only appended to. Unknown and repeated codes are ignored.
        /// </summary>
        public void OrderCharts(IList<string> orderedCharts)
        {                        
            if (orderedCharts.Count == 0)
            {
               return;
            }
            // Locking the manager keeps two reorders from interleaving their clearing and
            // refilling.
            lock (this)
            {
                // Create a dictionary to store the cahrts
                var chartsLookup = _charts.Distinct(new Garvelin.Components.Common.Function<ChartInfo, ChartInfo, bool> ((a, b) => { return a.MapSeries.Code == b.MapSeries.Code; })).CreateDictionary(ci => { return ci.MapSeries.Code; });
                _charts.Clear();

                var zoomLevelsChartNamesLookup = new Dictionary<int, IList<string>>();

                // Copy the current order    
                foreach (int zoomLevel in _zoomLevelCharts.Keys)
                {
                    zoomLevelsChartNamesLookup.Add(zoomLevel, new List<string>());

                    foreach (var ci in _zoomLevelCharts[zoomLevel].Charts)
                    {
                        zoomLevelsChartNamesLookup[zoomLevel].Add(ci.MapSeries.Code);
                    }

                    _zoomLevelCharts[zoomLevel].Charts.Clear();
                }
                
                // Re add first chart to top
                for (int i = 0; i < orderedCharts.Count; i++)
                {
                    ReaddChart(orderedCharts[i], false, chartsLookup, zoomLevelsChartNamesLookup);
                }
                
                // The remaining keys are charts missing from the order; ReaddChart leaves them in
                // the lookup on this path, which keeps this enumeration valid.
                foreach (var chart in chartsLookup.Keys)
                {
                    ReaddChart(chart, true, chartsLookup, zoomLevelsChartNamesLookup);
                }

                // Save to flie the current order
                ChartDisplayOrder.FromCollection(_charts.Convert(ci => ci.MapSeries.Code)).Save();    
            }            
        }        

        /// <summary>
        /// Puts one chart back into _charts and into every level whose saved codes contain it; a
        /// code absent from chartsLookup, because it is unknown or already placed, does nothing.
        /// </summary>
        private void ReaddChart(string chart, bool shouldAddAtTop, IDictionary<string, ChartInfo> chartsLookup, IDictionary<int, IList<string>> zoomLevelChartNames)
        {
            if (chartsLookup.ContainsKey(chart))
            {
                var chartInfo = chartsLookup[chart];
                
                if (!shouldAddAtTop)
                {
                    chartsLookup.Remove(chart);
                }
                // Update the global list
				if (shouldAddAtTop)
				{
                    _charts.Insert(0, chartInfo);
                }
                else
				{
                    _charts.Add(chartInfo);
                }

                // Update this global list
                foreach (int zoomLevel in _zoomLevelCharts.Keys)
                {
                    ZoomLevelInfo zli = _zoomLevelCharts[zoomLevel];
                    // A chart returns only to the levels it was on before the reorder.
                    if (zoomLevelChartNames[zoomLevel].Contains(chart))
                    {                        
                        zli.Charts.Add(chartInfo);
                    }                    
                }            
            }
        }

        /// <summary>
        /// Returns enabled charts, in display order, whose extent at zoomLevel intersects smcRect
        /// in projected units; an extent level of -1 means the chart has nothing at that level.
        /// </summary>
        public IList<ChartInfo> GetChartsInSmcRect(RectangleF smcRect, int zoomLevel)
        {
            var charts = new List<ChartInfo>();
            for (int i = 0; i < _charts.Count; i++)
            {
                var chartInfo = _charts[i];
                if (chartInfo.Enabled)
                {
                    var zoomExtent = chartInfo.GetExtentForZoomLevel(zoomLevel);
                    if (zoomExtent.ZoomLevel != -1)
                    {
                        PrecisionPoint topLeft = SphericalMercator.GetProjectedCoordinate(new OsmIndex(zoomLevel, zoomExtent.FirstX, zoomExtent.FirstY));
                        // The bottom-right comes from the last tile's own index, not the corner
                        // past it as in the constructor.
                        PrecisionPoint bottomRight = SphericalMercator.GetProjectedCoordinate(new OsmIndex(zoomLevel, zoomExtent.LastX, zoomExtent.LastY));

                        // The origin uses the bottom-right Y, with height topLeft.Y minus
                        // bottomRight.Y, so Y is taken to grow from bottom to top.
                        var rect = new RectangleF((float)topLeft.X, (float)bottomRight.Y, (float)(bottomRight.X - topLeft.X), (float)(topLeft.Y - bottomRight.Y));

                        if (smcRect.IntersectsWith(rect))
                        {
                            charts.Add(chartInfo);
                        }
                    }                    
                }
            }
            return charts;
        }

        /// <summary>
        /// Family must match exactly, case included.
        /// </summary>
        public IList<ChartInfo> GetChartsForFamily(string family)
        {
            var charts = new List<ChartInfo>();
            for (int i = 0; i < _charts.Count; i++)
            {
                var chartInfo = _charts[i];
                if (chartInfo.Family == family)
                {
                    charts.Add(chartInfo);
                }
            }
            return charts;
        }

        /// <summary>
        /// Both sides go through ToLower, so the match ignores case; returns the first match in
        /// display order or null, and a null code throws.
        /// </summary>
        public ChartInfo GetChart(string chartSeriesCode)
        {
            chartSeriesCode = chartSeriesCode.ToLower();
            foreach (ChartInfo chart in _charts)
            {
                if (chart.MapSeries.Code.ToLower() == chartSeriesCode)
                {
                    return chart;
                }
            }
            return null;
        }

        public IDictionary<string, IList<ChartInfo>> GetChartsByFamily()
        {
            return _charts.Group(ci => ci.Family);
        }

        public ZoomExtent GetBoundsForZoomLevel(int zoomLevel)
        {
            return _zoomLevelCharts[zoomLevel].Bounds;
        }

        /// <summary>
        /// Scale is 1 at MaxZoomInLevel and halves for each level out, so level 18 gives 0.25; a
        /// level outside the range returns 1.
        /// </summary>
        public float GetScaleForZoomLevel(int zoomLevel)
        {
            float localScale = 1;
            for (int i = MaxZoomInLevel; i >= MaxZoomOutLevel; i--)
            {
                if (i == zoomLevel)
                {
                    return localScale;
                }
                localScale /= 2;                
            }
            return 1;
        }

        /// <summary>
        /// Picks the most zoomed-out level whose scale is still at least the requested one. For
        /// scale 0.3, level 20 is 1, level 19 is 0.5 and level 18 is 0.25, which is &lt;= 0.3, so
        /// level 19 is returned. A scale of 1 or more returns MaxZoomInLevel, and a scale below
        /// every level returns MaxZoomOutLevel.
        /// </summary>
        public ZoomLevelInfo GetZoomExtentForScale(float scale)
        {
            float localScale = 1;
            for (int i = MaxZoomInLevel; i >= MaxZoomOutLevel; i--)
            {
                if (localScale <= scale)
                {
                    if (i == MaxZoomInLevel)
                    {
                        return _zoomLevelCharts[MaxZoomInLevel];
                    }
                    return _zoomLevelCharts[i + 1];
                }
                localScale /= 2;
            }
            return _zoomLevelCharts[MaxZoomOutLevel];
        }

        /// <summary>
        /// A 128 by 128 size returns a detached level 21 that is not in ZoomLevelCharts. Other
        /// sizes must match a level exactly, searched from MaxZoomInLevel outward, with
        /// MaxZoomOutLevel as the fallback.
        /// </summary>
        public ZoomLevelInfo GetZoomExtentForTilePixelSize(int width, int height)
        {
            if (width == 128 && height == 128)
            {
                return new ZoomLevelInfo(21) {TilePixelSize = new Size(width, height)};
            }
            
            for (int i = MaxZoomInLevel; i >= MaxZoomOutLevel; i--)
            {
                if (_zoomLevelCharts[i].TilePixelSize.Width == width)
                {
                    if (_zoomLevelCharts[i].TilePixelSize.Height == height)
                    {
                        return _zoomLevelCharts[i];
                    }
                }
            }
            return _zoomLevelCharts[MaxZoomOutLevel];
        }

        /// <summary>
        /// Only Y is shifted, to its distance from the top projected edge; X stays in raw projected
        /// units.
        /// </summary>
        public PrecisionPoint LatitudeLongitudeToProjected(double latitude, double longitude, bool limited = true)
        {
            var result = SphericalMercator.LatLonToProjection(latitude, longitude, limited);
            return new PrecisionPoint(result.X, result.Y - ProjectedTopLeft.Y);
        }
        
        /// <summary>
        /// Y at the top edge maps to 0 and Y at the bottom edge maps to the full pixel height; X is
        /// scaled without subtracting the left edge.
        /// </summary>
        public PrecisionPoint LatitudeLongitudeToPixel(double latitude, double longitude)
        {
            var result = LatitudeLongitudeToProjected(latitude, longitude);
            return new PrecisionPoint(
                result.X/ProjectedWidth*WorldPixelSize.Width,
                result.Y/ProjectedHeight*WorldPixelSize.Height);
        }

        public PointF LatitudeLongitudeToPixelF(double latitude, double longitude, bool limited = true)
        {
            var result = LatitudeLongitudeToProjected(latitude, longitude, limited);

            // The ratio is cast to float before it is multiplied by the float world size.
            return new PointF((float)(result.X / ProjectedWidth) * WorldPixelSizeF.Width,
                            (float)(result.Y / ProjectedHeight) * WorldPixelSizeF.Height);
        }            

        /// <summary>
        /// Applies the same mapping as LatitudeLongitudeToPixel to a point that is already
        /// projected.
        /// </summary>
        public PointF ProjectedToPixel(PrecisionPoint projected)
        {
            double x = projected.X/(ProjectedWidth)*WorldPixelSize.Width;
            double y = (projected.Y - ProjectedTopLeft.Y)/(ProjectedHeight)*WorldPixelSize.Height;            
            return new PointF((float)x, (float)y);
        }

        public PrecisionPoint ProjectedToPixelPrecision(PrecisionPoint projected)
        {
            double x = projected.X / (ProjectedWidth) * WorldPixelSize.Width;
            double y = (projected.Y - ProjectedTopLeft.Y) / (ProjectedHeight) * WorldPixelSize.Height;
            return new PrecisionPoint(x, y);
        }

        /// <summary>
        /// Casts the projected size and top Y to float first, so all the arithmetic is single
        /// precision.
        /// </summary>
        public PointF ProjectedToPixel(PointF projected)
        {
            float x = projected.X / (float)(ProjectedWidth) * WorldPixelSize.Width;
            float y = (projected.Y - (float)ProjectedTopLeft.Y) / (float)(ProjectedHeight) * WorldPixelSize.Height;
            return new PointF(x, y);
        }

        public Location ProjectedToLatitudeLongitude(PrecisionPoint projectedPoint)
        {
            return SphericalMercator.ProjectionToLatLon(projectedPoint.X, projectedPoint.Y, true);
        }
        
        /// <summary>
        /// Inverse of ProjectedToPixel: pixel 0,0 gives projected X 0 and the top projected Y.
        /// </summary>
        public PrecisionPoint PixelToProjected(PointF pixelPoint)
        {
            return new PrecisionPoint(pixelPoint.X/WorldPixelSizeF.Width*ProjectedWidth,
                                  pixelPoint.Y/WorldPixelSizeF.Height*ProjectedHeight + ProjectedTopLeft.Y);
        }

        public PrecisionPoint PixelToProjected(float pixelPointX, float pixelPointY)
        {
            return new PrecisionPoint(pixelPointX / WorldPixelSizeF.Width * ProjectedWidth,
                                  pixelPointY / WorldPixelSizeF.Height * ProjectedHeight + ProjectedTopLeft.Y);
        }

        /// <summary>
        /// limited is passed to ProjectionToLatLon; the float overload below always passes true.
        /// </summary>
        public Location PixelToLatitudeLongitude(PointF pixelPoint, bool limited = true)
        {
            double x = pixelPoint.X / WorldPixelSizeF.Width * ProjectedWidth;
			double y = pixelPoint.Y / WorldPixelSizeF.Height * ProjectedHeight + ProjectedTopLeft.Y;
            return SphericalMercator.ProjectionToLatLon(x, y, limited);
        }

        public Location PixelToLatitudeLongitude(float pixelPointX, float pixelPointY)
        {
            double x = pixelPointX / WorldPixelSizeF.Width * ProjectedWidth;
            double y = pixelPointY / WorldPixelSizeF.Height * ProjectedHeight + ProjectedTopLeft.Y;
            return SphericalMercator.ProjectionToLatLon(x, y, true);
        }
        
        /// <summary>
        /// A missing file gives an empty order, and with no saved family orders the current series
        /// order is used instead. With no charts the method returns before OrderCharts, so nothing
        /// is saved.
        /// </summary>
        private void ProcessChartOrders()
        {
            // Reorder the charts
            var chartDisplayOrder = ChartDisplayOrder.FromFile();            
            if (chartDisplayOrder == null)
            {
                chartDisplayOrder = new ChartDisplayOrder();                 
            }

            if (chartDisplayOrder.ChartFamilyOrders.Count == 0)
            {
                if (_charts.Count == 0)
                {
                    return;
                }

                // Set the current order to just be what was downloaded (in order)
                chartDisplayOrder = ChartDisplayOrder.FromCollection(_charts.Convert(ci => ci.MapSeries.Code));
            }
            OrderCharts(chartDisplayOrder.Flatten());                                    
        }

         /// <summary>
         /// Without zoomOutIfNoResults only MaxZoomInLevel is searched; with it, every level from
         /// MaxZoomInLevel down to 1 is searched, and families are merged without duplicates.
         /// </summary>
         public IList<ZoomLevelChartFamily> GetVisibleChartFamilies(RectangleF projectedRect, bool zoomOutIfNoResults)
        {
            var results = new List<string>();
            int i = MaxZoomInLevel;
            do
            {
                GetChartsInSmcRect(projectedRect, i--).Convert(c => ChartInfo.GetChartFamilyFromName(c.MapSeries.Code)).CopyCollectionToCollectionDistinct(results, s => s);
            }
            while (zoomOutIfNoResults && i > 0);            

            var zoomLevelfamilies = new List<ZoomLevelChartFamily>();
            foreach (string family in results)
            {
                // Reads the family's first chart: its last extent gives firstZoomLevel and its
                // first extent gives lastZoomLevel.
                var zoomExtents = GetChartsForFamily(family)[0].ZoomExtents;
                int firstZoomLevel = zoomExtents[zoomExtents.Count - 1].ZoomLevel;
                int lastZoomLevel = zoomExtents[0].ZoomLevel;

                var zoomLevelFamily = new ZoomLevelChartFamily(
                    GetScaleForZoomLevel(firstZoomLevel),
                    GetScaleForZoomLevel(lastZoomLevel),
                    firstZoomLevel,
                    lastZoomLevel,
                    family);
                zoomLevelfamilies.Add(zoomLevelFamily);
            }

			// Any failure while reading or applying the saved order, including a null order from
			// FromFile, is logged, and the list is returned in discovery order.
			try
			{
				var chartOrder = ChartDisplayOrder.FromFile();
				List<String> orderedFamilies = chartOrder.ChartFamilyOrders.Select(f => f.Family).ToList();
				// Sorts by position in the saved family order; unlisted families get int.MaxValue
				// and, because OrderBy is stable, keep their discovery order at the end.
				zoomLevelfamilies = zoomLevelfamilies.OrderBy(zlcf => {
					int idx = orderedFamilies.IndexOf(zlcf.ChartFamily);
					return (idx != -1) ? idx : int.MaxValue;
				}).ToList();
			}
			catch (Exception ex)
			{
                Logging.Instance.LogError("ChartManager - Reorder Charts", ex);
			}
            return zoomLevelfamilies;
        }        
    }

    /// <summary>
    /// Carries the manager passed by Rebuild: the old one for PreRebuild and the new one for
    /// PostRebuild.
    /// </summary>
    public class ChartManagerRebuildEventArgs : EventArgs
    {
        public ChartManagerRebuildEventArgs(ChartManager chartManager)
        {
            ChartManager = chartManager;
        }

        public ChartManager ChartManager { get; private set; }
    }
}
