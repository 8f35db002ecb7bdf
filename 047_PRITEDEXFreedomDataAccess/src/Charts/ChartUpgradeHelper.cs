/*
 * Converts a map series' legacy tile bitmaps, listed in the chart-source database, into one
 * secured int-keyed archive plus one layout file per zoom level, and can also write an Info.xml
 * describing the series. UpgradeRequired checks each zoom level's .bin layout and the series'
 * .abxa archive. UpgradeMapSeries then runs UpgradeMapGroup for each zoom level, which queries the
 * group's tiles, places each one in pixels relative to the group's top-left point, saves the
 * layout and queues the tile. StartTileUpgrade drains that queue on ten thread-pool workers that
 * redraw each bitmap and add it to the archive under a lock on the builder, while the calling
 * thread polls the archive's entry count for progress. When it finishes, the temporary archive
 * replaces the old one and emptied subdirectories are removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PRITEDEX.FileFormat.Image;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.DataAccess.Mappers;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.IO;
using Garvelin.IO.Archive;
using Garvelin.IO.Serialisation;
using Garvelin.Security.ArchiveReader;
using IMapProjection = Garvelin.Components.Common.IMapProjection;
using NativeBitmap = PRITEDEX.Freedom.UI.Drawing.NativeBitmap;
using NativeDeviceContext = PRITEDEX.Freedom.UI.Drawing.NativeDeviceContext;
using ImageFormat = PRITEDEX.Freedom.UI.Drawing.ImageFormat;
using System.Security;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
    /// <summary>
    /// Handles VRC charts upgrades.
    /// </summary>
    public class ChartUpgradeHelper
    {
        /// <summary>
        /// Projection used to turn tile corners into positions; the constructor may replace it with
        /// the series' own projection.
        /// </summary>
        private readonly IMapProjection _projection;
        private readonly MapSeries _mapSeries;
        /// <summary>
        /// Manual-reset handle created unset.
        /// </summary>
        private readonly EventWaitHandle _resetEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// IDs of every tile queued by this instance, so a tile shared by several groups is
        /// converted once; its count is also the target entry count of the archive.
        /// </summary>
        private readonly List<int> _upgradedTiles = new List<int>();

        [NotNull]
        private readonly string _rootDir;
        private int _processedMapGroupsCount;
        /// <summary>
        /// Last percentage raised, shared by both progress types; -1 makes the first report always
        /// fire.
        /// </summary>
        private int _lastPercent = -1;

        /// <summary>
        /// Raised when upgrade progress is made.
        /// </summary>
        public event ProgressEventHandler UpgradeProgress;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="projection">Map projection.</param>
        /// <param name="mapSeries">Map series to upgrade.</param>
        public ChartUpgradeHelper([NotNull] IMapProjection projection, [NotNull] MapSeries mapSeries)
        {
            _projection = projection;
            _mapSeries = mapSeries;

            // When the series was built with a different projection than the one passed in, the
            // series' own projection wins.
            if (mapSeries.ProjectionId != projection.Id)
            {
                _projection = mapSeries.Projection;
            }

            // All layout and archive files of the series live in a folder named after the series
            // code under the charts directory.
            _rootDir = Path.Combine(SystemSettings.Current.ChartsDirectory, mapSeries.Code);
        }

        private void ReportProgress(int tile, int tileCount, string chartCode, ProgressType progressType)
        {
            if (UpgradeProgress != null)
            {
                // Integer percentage, e.g. tile 3 of 8 gives 300 / 8 = 37. Both callers only get
                // here with a positive tileCount.
                var percent = (tile * 100) / tileCount;

                // Repeated calls at the same percentage raise nothing, which keeps event traffic
                // low in tight loops.
                if (percent != _lastPercent)
                {
                    UpgradeProgress(new ProgressEventArgs(percent, 100, progressType, ProgressUnits.Percentage,
                        VocabularyService.Instance.GetText(chartCode)));
                    _lastPercent = percent;
                }
            }
        }

        /// <summary>
        /// The root directory of the map series.
        /// </summary>
        public string RootDir
        {
            get { return _rootDir; }
        }

        /// <summary>
        /// Returns true if an upgrade was performed on this map series.
        /// </summary>
        public bool UpgradePerformed { get; private set; }

        private bool UpgradeRequired([NotNull] IMapGroup group)
        {
            // If loading throws, the default-constructed info is kept and its IsValid decides the
            // result.
            var mapGroupInfo = new MapGroupInfoV1();

            try
            {
                mapGroupInfo = LoadMapGroup(_rootDir, group);
            }
            catch (Exception)
            {
            }

            // A group needs work if its layout is not valid or the series archive file is missing.
            return !mapGroupInfo.IsValid || !File.Exists(GenerateMapGroupArchivePath(_rootDir, _mapSeries));
        }

        internal static MapGroupInfoV1 LoadMapGroup(string rootDir, [NotNull] IMapGroup group)
        {
            string path = GenerateMapGroupPath(rootDir, group);

            // A missing layout file yields a placeholder with zero columns and rows, a 256 tile
            // size and no tile entries.
            if (!File.Exists(path))
            {
                return new MapGroupInfoV1(0, 0, 256,
                    new PrecisionPoint(double.MinValue, double.MinValue), // Top-left will never be double.MinValue
                    new SizeF((float)group.PixelWidthInMetres, (float)group.PixelHeightInMetres), new int[0][]);
            }

            return MapGroupInfoV1.FromFile(path);
        }

        private static string GenerateMapGroupPath(string rootDir, [NotNull] IMapGroup group)
        {
            return Path.Combine(rootDir, group.PathId + ".bin");
        }

        internal static string GenerateMapGroupArchivePath(string rootDir, MapSeries series)
        {
            // One archive per series, shared by all of its zoom levels.
            return Path.Combine(rootDir, series.Code + ".abxa");
        }

        /// <summary>
        /// Indicates whether any upgrade would need to be performed on the map
        /// series.
        /// </summary>
        /// <returns><c>True</c> if an upgrade needs to be performed.</returns>
        public bool UpgradeRequired()
        {
            var upgradeRequired = false;

            for (var i = 0; i < _mapSeries.ZoomLevels.Count; i++)
            {
                var mapGroup = _mapSeries.ZoomLevels[i];

                // Uses |= rather than a short-circuit, so every zoom level's layout is still
                // loaded and checked.
                upgradeRequired |= UpgradeRequired(mapGroup);
            }

            // Layouts are all fine, so the archive itself is opened; an archive without
            // UnorderedKeys counts as needing a rebuild.
            if (!upgradeRequired)
            {
                try
                {
                    using (var mapArchive = LoadArchive(GenerateMapGroupArchivePath(_rootDir, _mapSeries)))
                    {
                        upgradeRequired = mapArchive.UnorderedKeys == null;
                    }
                }
                catch (SecurityException)
                {
                    // An archive that fails its security check is rebuilt; any other exception
                    // propagates to the caller.
                    upgradeRequired = true;
                }
            }

            return upgradeRequired;
        }

        /// <summary>
        /// Tiles awaiting conversion; filled on the calling thread and drained by the workers of
        /// StartTileUpgrade.
        /// </summary>
        private readonly Queue<MapTileData> _tilesToUpgrade = new Queue<MapTileData>();

        /// <summary>
        /// Performs the upgrade on the map series.
        /// </summary>
        public void UpgradeMapSeries()
        {
            if (!UpgradeRequired())
            {
                return;
            }

            // Queue must start empty because the workers stop as soon as they see it empty.
            _tilesToUpgrade.Clear();

            // The archive is built in a temporary file and only moved into place after every tile
            // has been added.
            var path = FileHelper.GetTempFileName();

            {
                using (var builder = SecuredArchiveFactory.CreateStructKeyedArchive<int>(path))
                {
                    for (var i = 0; i < _mapSeries.ZoomLevels.Count; i++)
                    {
                        var mapGroup = _mapSeries.ZoomLevels[i];

                        // True when at least one zoom level's layout was written.
                        UpgradePerformed |= UpgradeMapGroup(mapGroup, builder);

                        _processedMapGroupsCount++;
                    }

                    var count = 0;

                    // Workers start only after all groups have queued their tiles, since a worker
                    // exits on the first empty queue it finds.
                    StartTileUpgrade(builder);

                    // Polls until the archive holds one entry per queued tile ID; Sleep(0) yields
                    // the time slice and DoEvents keeps the UI pumping.
                    while (count < _upgradedTiles.Count)
                    {
                        Thread.Sleep(0);

                        // Workers add entries under the same lock, so the count is read while no
                        // entry is being added.
                        lock (builder)
                        {
                            count = builder.ContentsCount;
                        }

                        ReportProgress(count, _upgradedTiles.Count, _mapSeries.Code,
                            ProgressType.UpgradingChart);
                        Application.DoEvents();
                    }
                }

                // The temporary archive is only kept if some group was upgraded.
                if (UpgradePerformed)
                {
                    var bitmapArchive = GenerateMapGroupArchivePath(_rootDir, _mapSeries);

                    if (File.Exists(bitmapArchive))
                    {
                        // File.Move throws when the destination exists, so the old archive is
                        // removed first.
                        File.Delete(bitmapArchive);
                    }

                    File.Move(path, bitmapArchive);

                    // Workers delete each legacy bitmap after archiving it, so fully converted
                    // tile folders are empty; a folder still holding files is logged and left in
                    // place.
                    var dirs = Directory.GetDirectories(_rootDir);

                    foreach (var dir in dirs)
                    {
                        var dirInfo = new DirectoryInfo(dir);

                        if (dirInfo.GetFiles("*.*", SearchOption.AllDirectories).Length != 0)
                        {
                            Logging.Instance.LogError("Directory is not empty after upgrade", dirInfo);
                        }
                        else
                        {
                            dirInfo.Delete(true);
                        }
                    }
                }
                else
                {
                    Logging.Instance.LogError(string.Format(
                        "Failed to upgrade map series: {0} ({1})",
                        _mapSeries.Code, _mapSeries.Id));
                }
            }
        }

        public void UpgradeToSelfStandingChart()
        {
            string rootPath = Path.Combine(SystemSettings.Current.ChartsDirectory, _mapSeries.Code);
            // Approach plate series are skipped; the check ignores case.
            if (rootPath.ToLower().EndsWith("approachplates"))
            {
                return;
            }

            // An existing Info.xml means the series was already written and is left untouched.
            if (File.Exists(Path.Combine(rootPath, "Info.xml")))
            {
                return;
            }

            if (_mapSeries != null)
            {
                var mapGrpMapper = new MapGroupMapper();
                var groups = new List<MapGroupInfo>();
                // The cast requires the mapper to hand back a List of IMapGroup; any other
                // collection type throws InvalidCastException.
                var origGroups = (List<IMapGroup>)mapGrpMapper.GetMapGroups(_mapSeries.Id);
                foreach (IMapGroup origGroup in origGroups)
                {
                    groups.Add(new MapGroupInfo()
                                   {
                                       Id = origGroup.Id,
                                       PixelHeightInMetres = origGroup.PixelHeightInMetres,
                                       PixelWidthInMetres = origGroup.PixelWidthInMetres,
                                       ZoomLevel = origGroup.ZoomLevel
                                   });
                }

                // Latitudes come from the Y and longitudes from the X of the series extent
                // corners.
                var info = new MapInfo()
                               {
                                   Code = _mapSeries.Code,
                                   BottomLatitude = _mapSeries.Extent.BottomSouthEast.Y,
                                   TopLatitude = _mapSeries.Extent.TopNorthWest.Y,
                                   LeftLongitude = _mapSeries.Extent.TopNorthWest.X,
                                   RightLongitude = _mapSeries.Extent.BottomSouthEast.X,
                                   StartupZoom = _mapSeries.StartupZoom,
                                   Projection = new MapProjectionInfo()
                                                    {
                                                        Code = _projection.Code,
                                                        Datum = _projection.Datum,
                                                        FalseEasting = _projection.FalseEasting,
                                                        FalseNorthing = _projection.FalseNorthing,
                                                        OriginalLatitude = _projection.OriginalLatitude,
                                                        OriginalLongitude = _projection.OriginalLongitude,
                                                        ParallelOne = _projection.ParallelOne,
                                                        ParallelTwo = _projection.ParallelTwo,
                                                        ProjectionType = _projection.Type,
                                                        ScaleFactor = _projection.ScaleFactor
                                                    },
                                   Groups = groups
                               };
                XmlSerialisationSupport.SerialiseToFile(info, Path.Combine(rootPath, "Info.xml"));
                // Marks the helper as having performed an upgrade even when the series archive was
                // not touched.
                UpgradePerformed = true;
            }
        }

        private void StartTileUpgrade(IKeyedArchiveBuilder<int> builder)
        {
            // Ten workers share one queue; each loops until it finds the queue empty and then
            // ends.
            for (var i = 0; i < 10; i++)
            {
                ThreadPool.QueueUserWorkItem(a =>
                {
                    while (true)
                    {
                        MapTileData item;

                        lock (_tilesToUpgrade)
                        {
                            if (_tilesToUpgrade.Count == 0)
                            {
                                break;
                            }

                            item = _tilesToUpgrade.Dequeue();
                        }

                        // The legacy bitmap is drawn at the origin of a new square bitmap of the
                        // tile's ExpectedSize, so narrower tiles are padded out to the group's
                        // size.
                        using (var legacyImage = NativeBitmap.FromFile(item.FullFilePath))
                        using (var newImage = NativeBitmap.FromScreen(item.ExpectedSize, item.ExpectedSize))
                        {
                            using (var context = NativeDeviceContext.FromBitmap(newImage))
                            {
                                context.DrawBitmap(legacyImage, Point.Empty, legacyImage.Bounds);
                            }

                            // The converted image is serialised to memory first so the builder
                            // lock is held only for the AddStream call.
                            var image = ImageFormat.FromNativeBitmap(newImage, true);

                            using (var stream = new MemoryStream())
                            {
                                image.WriteToStream(stream);

                                lock (builder)
                                {
                                    builder.AddStream(item.MapTileId, stream);
                                }
                            }
                        }

                        // The legacy file is deleted only after its image has been added, which is
                        // what lets emptied folders be removed later.
                        File.Delete(item.FullFilePath);
                    }
                });
            }
        }

        private bool UpgradeMapGroup([NotNull] IMapGroup group, IKeyedArchiveBuilder<int> archiveBuilder)
        {
            // Returns false, meaning no work, when this zoom level's layout and the archive are
            // already in order.
            if (!UpgradeRequired(group))
            {
                return false;
            }

            // Selects every map row linked to this group, with inner and outer extents; the group
            // ID is concatenated into the SQL text.
            var command = "select MAP_Longitude_Left, MAP_Longitude_Right, MAP_Latitude_Top, MAP_Latitude_Bottom, MAP_File_Path, MAP_Map_Id, MAP_Longitude_Left_Outer, MAP_Longitude_Right_Outer, MAP_Latitude_Top_Outer, MAP_Latitude_Bottom_Outer" +
                            @"
                from	MAP
				        join    MAP_GROUP_MAP on MAP.MAP_Map_Id = MAP_GROUP_MAP.MGM_Map_Id
                where   MGM_MPG_GROUP_ID = " + group.Id;

            // Starts at the largest X and smallest Y so the first tile replaces both; LoadMapTile
            // then keeps the smallest X and largest Y seen.
            var topLeft = new PrecisionPoint(double.MaxValue, double.MinValue);

            // Every row is read before the loop below, so topLeft covers all of the group's tiles
            // when positions are worked out.
            var mapTiles = DatabaseConnector.ExecuteReader(DataType.VrcChartSource, command, false, reader => LoadMapTile(reader, group, ref topLeft));
            var maxXValue = 0;
            var maxYValue = 0;

            // Grows to the widest bitmap seen so far; tiles handled before a wider one was met
            // keep the smaller size.
            var expectedTileSize = 0;
            var minPixelTopX = double.MaxValue;
            var minPixelTopY = double.MaxValue;
            var mapTilesData = new List<MapTileData.ExtendedTileData>();

            for (var i = 0; i < mapTiles.Count; i++)
            {
                // Tiles whose bitmap file is missing are left out of both the layout and the
                // conversion queue.
                if (File.Exists(mapTiles[i].FullFilePath))
                {
                    // Reposition map within the map group.
                    var tile = new MapTileData.ExtendedTileData(_projection, mapTiles[i], topLeft, ref expectedTileSize);

                    // Queued with the tile size known at this point in the loop.
                    UpgradeMapTile(mapTiles[i], expectedTileSize);

                    if (tile.XPixel > maxXValue)
                    {
                        maxXValue = tile.XPixel;
                    }

                    if (tile.YPixel > maxYValue)
                    {
                        maxYValue = tile.YPixel;
                    }

                    if (tile.TopLeftLat < minPixelTopX)
                    {
                        minPixelTopX = tile.TopLeftLat;
                    }

                    if (tile.TopLeftLon < minPixelTopY)
                    {
                        minPixelTopY = tile.TopLeftLon;
                    }

                    mapTilesData.Add(tile);
                }

                // Reports on i = 0, 256, 512 and so on, keeping progress events and message
                // pumping cheap on large groups.
                if ((i & 255) == 0)
                {
                    ReportProgress(i, mapTiles.Count, _mapSeries.Code, ProgressType.MapGroup);
                    Application.DoEvents();
                }
            }

            // A group with no bitmap files on disk is logged as failed and no layout is saved.
            if (mapTilesData.Count == 0)
            {
                Logging.Instance.LogError(string.Format("Chart map group upgrade failed: {0}:{1}", _mapSeries.Code, group.Id));
                return false;
            }

            // Columns and rows come from the furthest tile origin, e.g. a largest XPixel of 1600
            // with 800-pixel tiles gives 1600 / 800 + 1 = 3 columns.
            var mapGroupInfo = new MapGroupInfoV1(
                maxXValue / expectedTileSize + 1,
                maxYValue / expectedTileSize + 1,
                expectedTileSize,
                topLeft,
                mapTilesData);

            var mapGroupPath = GenerateMapGroupPath(_rootDir, group);

            mapGroupInfo.Save(mapGroupPath);

            return true;
        }

        private void UpgradeMapTile(MapTileData tile, int expectedTileSize)
        {
            // A tile already queued by any group of this series is not queued again, and keeps the
            // ExpectedSize it was first queued with.
            if (_upgradedTiles.Contains(tile.MapTileId))
            {
                return;
            }

            tile.ExpectedSize = expectedTileSize;

            _upgradedTiles.Add(tile.MapTileId);
            _tilesToUpgrade.Enqueue(tile);
        }

        private MapTileData LoadMapTile(IDataReader reader, IMapGroup mapGroup, ref PrecisionPoint topLeft)
        {
            // ID is unboxed as long and narrowed to int, coordinates are unboxed as decimal and
            // narrowed to float; a column of any other type throws InvalidCastException.
            var tile = new MapTileData
                ((int)(long)reader["MAP_Map_Id"], (string)reader["MAP_File_Path"],
                (float)(decimal)reader["MAP_Longitude_Left"], (float)(decimal)reader["MAP_Longitude_Right"],
                (float)(decimal)reader["MAP_Latitude_Top"], (float)(decimal)reader["MAP_Latitude_Bottom"],
                 (float)(decimal)reader["MAP_Longitude_Left_Outer"], (float)(decimal)reader["MAP_Longitude_Right_Outer"],
                (float)(decimal)reader["MAP_Latitude_Top_Outer"], (float)(decimal)reader["MAP_Latitude_Bottom_Outer"]);

            // Travel North West from the chart top corner along the projection to discover the most top-left position.
            var topLeftLatLon = _projection.ProjectionToGeodetic(tile.LonLeft, tile.LatTop);

            // Keeps the smallest X and largest Y of the tiles' top-left corners, which may come
            // from different tiles.
            if (topLeftLatLon.X <= topLeft.X)
            {
                topLeft.X = topLeftLatLon.X;
            }

            if (topLeftLatLon.Y >= topLeft.Y)
            {
                topLeft.Y = topLeftLatLon.Y;
            }

            return tile;
        }

        private string GenerateTilePath(string filename)
        {
            return Path.Combine(_rootDir, filename + ".bmp");
        }

        /// <summary>
        /// Caller owns and must dispose the returned reader, as UpgradeRequired does with a using
        /// block.
        /// </summary>
        public static IKeyedArchiveReader<int> LoadArchive(string archivePath)
        {
            return SecuredArchiveFactory.OpenStructKeyedArchive<int>(archivePath);
        }

        #region Nested type: MapTileData

        /// <summary>
        /// Bounds, file path and target size of one legacy tile as stored in the chart-source
        /// database.
        /// </summary>
        internal class MapTileData
        {
            public readonly float LonLeft, LonRight, LatTop, LatBottom;
            public readonly float LonLeftOuter, LonRightOuter, LatTopOuter, LatBottomOuter;
            public readonly int MapTileId;
            public readonly string FilePath;
            public string FullFilePath;
            /// <summary>
            /// 800 until UpgradeMapTile sets the group's tile size.
            /// </summary>
            public int ExpectedSize = 800;

            public MapTileData(
                int mapTileId, string filePath,
                float lonLeft, float lonRight, float latTop, float latBottom,
                float lonLeftOuter, float lonRightOuter, float latTopOuter, float latBottomOuter)
            {
                MapTileId = mapTileId;
                FilePath = filePath;
                LonLeft = lonLeft;
                LonRight = lonRight;
                LatTop = latTop;
                LatBottom = latBottom;
                LonLeftOuter = lonLeftOuter;
                LonRightOuter = lonRightOuter;
                LatTopOuter = latTopOuter;
                LatBottomOuter = latBottomOuter;

                // Database paths are relative to the charts directory.
                FullFilePath = Path.Combine(SystemSettings.Current.ChartsDirectory, FilePath);
            }

            /// <summary>
            /// Equality and hash use the tile ID alone, so two rows for the same map compare equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is MapTileData &&
                    ((MapTileData) obj).MapTileId == MapTileId;
            }

            public override int GetHashCode()
            {
                return MapTileId;
            }

            public string GeneratePath()
            {
                // Keeps the first folder of FilePath and names the file with a number from a
                // Random seeded with the ID, so the same ID always yields the same name; a
                // FilePath without a backslash makes Substring throw.
                var randomPath = FilePath.Substring(0, FilePath.IndexOf('\\')) + "\\" + new Random(MapTileId).Next() +
                    ".bmp";

                return Path.Combine(SystemSettings.Current.ChartsDirectory, randomPath);
            }

            /// <summary>
            /// Position and scale of one tile within its map group, as saved in the group layout.
            /// </summary>
            internal class ExtendedTileData
            {
                public readonly int XPixel, YPixel;
                public readonly float TopLeftLat, TopLeftLon;
                public readonly string FileName;
                public readonly uint Width, Height;
                public readonly int Id;

                public readonly double MetersPerPixelX, MetersPerPixelY;

                public ExtendedTileData(IMapProjection projection, MapTileData tile, PrecisionPoint topLeft, ref int expectedTileSize)
                {
                    // Bitmap width and height are read from the DIB header of the legacy file.
                    var tileMetaData = LightWeightBitmap.MetaDataForBitmap(tile.FullFilePath);

                    var topLeftProjection = projection.ProjectionToGeodetic(tile.LonLeft, tile.LatTop);
                    // Both corners become offsets from the group's top-left point.
                    topLeftProjection.X = topLeftProjection.X - topLeft.X;
                    topLeftProjection.Y = topLeftProjection.Y - topLeft.Y;
                    var bottomRightProjection = projection.ProjectionToGeodetic(tile.LonRight, tile.LatBottom);
                    bottomRightProjection.X = bottomRightProjection.X - topLeft.X;
                    bottomRightProjection.Y = bottomRightProjection.Y - topLeft.Y;

                    // Scale is the corner-to-corner span divided by the bitmap size in pixels.
                    MetersPerPixelX = (bottomRightProjection.X - topLeftProjection.X) / tileMetaData.DibV3Header.Width;
                    MetersPerPixelY = (bottomRightProjection.Y - topLeftProjection.Y) / tileMetaData.DibV3Header.Height;

                    if (tileMetaData.DibV3Header.Width > expectedTileSize)
                    {
                        expectedTileSize = (int)tileMetaData.DibV3Header.Width;
                    }

                    Id = tile.MapTileId;

                    FileName = Id.ToString();

                    TopLeftLat = tile.LatTop;
                    TopLeftLon = tile.LonLeft;

                    // X offsets are measured from the smallest X, so they are zero or positive.
                    XPixel = (int)Math.Round(topLeftProjection.X / MetersPerPixelX);
                    // Only tiles exactly as wide as the current tile size are snapped to the tile
                    // grid.
                    if (tileMetaData.DibV3Header.Width == expectedTileSize)
                    {
                        XPixel = RoundPixel(XPixel, expectedTileSize);
                    }

                    // Y offsets are measured from the largest top Y, so they are zero or negative;
                    // if the bottom corner has a smaller Y than the top, MetersPerPixelY is
                    // negative too and YPixel comes out non-negative. Ceiling is used here where X
                    // uses Round.
                    YPixel = (int)Math.Ceiling(topLeftProjection.Y / MetersPerPixelY);
                    if (tileMetaData.DibV3Header.Height == expectedTileSize)
                    {
                        YPixel = RoundPixel(YPixel, expectedTileSize);
                    }

                    Width = tileMetaData.DibV3Header.Width;
                    Height = tileMetaData.DibV3Header.Height;
                }

                /// <summary>
                /// Round an int to the nearest multiple of roundToNearest.
                /// </summary>
                /// <param name="numberToRound">The value to round.</param>
                /// <param name="roundToNearest">The multiple to round to.</param>
                /// <returns>The rounded value.</returns>
                private static int RoundPixel(int numberToRound, int roundToNearest)
                {
                    // E.g. 1203 with 800 leaves 403, which is at least 400, giving 1203 + 800 -
                    // 403 = 1600; 1150 leaves 350 and gives 800.
                    int remainder = numberToRound % roundToNearest;

                    // A negative input leaves a negative remainder, so it takes this path's else
                    // branch, e.g. -10 gives 0.
                    if (remainder >= roundToNearest / 2)
                    {
                        return numberToRound + roundToNearest - remainder;
                    }

                    return numberToRound - remainder;
                }

                public override string ToString()
                {
                    return string.Format(
                        "TopLeftLat: {0}, TopLeftLon: {1}, FileName: {2}",
                        TopLeftLat, TopLeftLon, FileName);
                }
            }
        }

        #endregion
    }
}
