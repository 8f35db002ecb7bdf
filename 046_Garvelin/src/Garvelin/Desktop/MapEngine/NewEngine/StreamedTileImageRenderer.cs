/*
 * Paints web map tiles onto the canvas for the visible area. Paint works out which tile indices
 * cover the converter's global pixel bounds at the current zoom. It draws tiles already saved
 * under the streamed tiles directory, and otherwise draws them from the in-memory cache or
 * downloads them. In multi-thread mode, missing tiles are downloaded to disk in parallel and drawn
 * after a wait of up to 60 seconds. The tile source is a name and URL template kept in application
 * settings, and changing it clears the cache. After each paint, the cache is trimmed by oldest
 * LastUsed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using PRITEDEX.Freedom.Settings;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;

namespace Garvelin.Desktop.MapEngine.NewEngine
{
    public class StreamedTileImageRenderer : BackgroundImageRenderer
    {
        /// <summary>
        /// Default source template: {0} takes the subdomain prefix, {1} the zoom, {2} the tile x
        /// and {3} the tile y, matching the String.Format calls below.
        /// </summary>
        private const string HereMapAerialHybridUrl = "https://{0}maps.hereapi.com/v3/base/mc/{1}/{2}/{3}/png8?style=explore.satellite.day&size=256&apiKey=YOUR_HERE_API_KEY";
        private readonly MapEngine _worldRenderer;
        /// <summary>
        /// Set at the start of each Paint. CurrentZoomLevel, the tile size and WorldToScreen all
        /// read it, so they reflect the last painted scale.
        /// </summary>
        private float _scale;

        /// <summary>
        /// Trim limit applied by DisposeOldestTiles, recomputed on each paint from the number of
        /// visible tiles.
        /// </summary>
        private int _cacheMaxSize;

        private OnlineMapSource _onlineMapSource;
        public OnlineMapSource OnlineMapSource
        {
            get { return _onlineMapSource; }
            // Persists the new source name and URL and saves settings. It clears the in-memory
            // cache so tiles from the old source are not drawn; tiles on disk are kept apart by
            // source name in their path.
            set
            {
                _onlineMapSource = value;
                ApplicationSettings.Current.OnlineMapSourceName = value.Name;
                ApplicationSettings.Current.OnlineMapSourceUrl = value.Url;
                ApplicationSettings.Current.Save();
                _cachedTiles.Clear();
            }
        }

        /// <summary>
        /// When true, missing tiles are downloaded to disk by parallel tasks. When false, DrawTile
        /// fetches each tile synchronously into the memory cache.
        /// </summary>
        private bool USE_MULTIPLE_THREAD = true;
        private readonly Dictionary<TileLookup, Image> _cachedTiles = new Dictionary<TileLookup, Image>();

        public StreamedTileImageRenderer(MapEngine worldRenderer)
        {
            // A stored source named "Open Street Map" is cleared here, so the check below falls
            // back to the default source.
            if (ApplicationSettings.Current.OnlineMapSourceName == "Open Street Map")
                ApplicationSettings.Current.OnlineMapSourceName = null;

            // Both a saved name and a saved URL are needed; if either is missing, the default
            // source is used.
            if (!string.IsNullOrEmpty(ApplicationSettings.Current.OnlineMapSourceName) &&
                !string.IsNullOrEmpty(ApplicationSettings.Current.OnlineMapSourceUrl))
            {
                _onlineMapSource = new OnlineMapSource(ApplicationSettings.Current.OnlineMapSourceName,
                                                       ApplicationSettings.Current.OnlineMapSourceUrl);
            }
            else
                _onlineMapSource = new OnlineMapSource("Here Map Aerial Hybrid", HereMapAerialHybridUrl);
            _worldRenderer = worldRenderer;
        }


        public int OsmZoomLevel
        {
            get { return CurrentZoomLevel.ZoomLevel; }
        }

        public ZoomLevelInfo CurrentZoomLevel
        {
            get { return _worldRenderer.ChartManager.GetZoomExtentForScale(_scale); }
        }

        /// <summary>
        /// Tile edge length in global pixels, from FastMaths.Pow of 256 and (MaxZoomInLevel - zoom
        /// + 1). OsmZoomLevelTileSizeF computes the same value as floats.
        /// </summary>
        private Size OsmZoomLevelTileSize
        {
            get
            {
                var zoomSize = FastMaths.Pow(256, _worldRenderer.ChartManager.MaxZoomInLevel - OsmZoomLevel + 1);
                return new Size(zoomSize, zoomSize);
            }
        }

        private SizeF OsmZoomLevelTileSizeF
        {
            get
            {
                var zoomSize = FastMaths.Pow(256, _worldRenderer.ChartManager.MaxZoomInLevel - OsmZoomLevel + 1);
                return new SizeF(zoomSize, zoomSize);
            }
        }

        protected override void Paint(Graphics graphics, AreaCoordinateConvertor coordinateConvertor)
        {
            try
            {
                // The light blue clear is the colour left showing wherever no tile gets drawn.
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.Clear(Color.LightBlue);

                // Must be stored before reading the tile size, because the zoom level used there
                // is looked up from _scale.
                _scale = coordinateConvertor.Scale;

                // calculate which OSM images must be retrieved and where to draw them

                // get the tile size
                var tileSize = OsmZoomLevelTileSizeF;

                // get the screen boundaries in global pixel coords
                PointF topLeft = coordinateConvertor.GlobalPixelBounds.Location;
                PointF bottomRight = new PointF(coordinateConvertor.GlobalPixelBounds.Right, coordinateConvertor.GlobalPixelBounds.Bottom);

                // calculate the starting and ending indices
                int startIdx = (int)(topLeft.X / tileSize.Width);
                int startIdy = (int)(topLeft.Y / tileSize.Height);
                int numX = (int)((bottomRight.X / tileSize.Width) - startIdx) + 1; // this has +1 to get images upto 100% tile width
                int numY = (int)((bottomRight.Y / tileSize.Height) - startIdy) + 1; // this has +1 to get images upto 100% tile height

                // Keeps up to three screens' worth of tiles; a 4 by 3 view allows 36 cached
                // entries.
                _cacheMaxSize = numX * numY * 3;


                int endIdx = startIdx + numX;
                int endIdy = startIdy + numY;

                List<Task> tasks = new List<Task>();
                List<TileLookup> tilesToLoad = new List<TileLookup>();
                for (int y = startIdy; y < endIdy; y++)
                {
                    for (int x = startIdx; x < endIdx; x++)
                    {
                        // get the global pixel coords of the tile
                        float tilePixelX = tileSize.Width * x;
                        float tilePixelY = tileSize.Height * y;

                        // map the global pixel coords into screen space
                        PointF pointOne = WorldToScreen(new PointF(tilePixelX, tilePixelY), topLeft);
                        PointF pointTwo = WorldToScreen(new PointF(tilePixelX + tileSize.Width, tilePixelY + tileSize.Height), topLeft);
                        // Corners are truncated to whole pixels before the draw rectangle is built
                        // from them.
                        Point p1 = new Point((int)pointOne.X, (int)pointOne.Y);
                        Point p2 = new Point((int)pointTwo.X, (int)pointTwo.Y);

                        // build a path to the download directory
                        string imageFile = string.Format(@"{0}\{1}\{2}\{3}.png", _onlineMapSource.Name, CurrentZoomLevel.ZoomLevel, x, y);
                        imageFile = Path.Combine(SystemSettings.Current.StreamedTilesDirectory, imageFile);

                        // build a bitmap with the tile rectangle
                        RectangleF rect = new RectangleF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);

                        // Tiles already on disk are drawn straight from the file, except for the
                        // source name tested here, which always goes on to the cache or download
                        // path.
                        if (File.Exists(imageFile) 
                            && _onlineMapSource.Name != "Here Map Traffic")
                        {
                            // FileShare.ReadWrite lets the file open even while another handle has
                            // it open for writing.
                            using (var file = new FileStream(imageFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            using (var image = Image.FromStream(file, true /* use embedded color management */, false /* don't validate image data */))
                            {
                                graphics.DrawImage(image, rect);
                            }
                            continue;
                        }

                        TileLookup tileLookup = TileLookup.FromOsmIndex(new OsmIndex(CurrentZoomLevel.ZoomLevel, x, y),
                                                                        _onlineMapSource.Name);
                        // In multi-thread mode, a cached tile is drawn at once; otherwise its
                        // index and target rectangle are queued for download.
                        if (USE_MULTIPLE_THREAD)
                        {
                            if (_cachedTiles.ContainsKey(tileLookup) && _onlineMapSource.Name != "Here Map Traffic")
                            {
                                DrawTile(graphics, CurrentZoomLevel, x, y, rect, false);
                            }
                            else
                            {
                                tilesToLoad.Add(new TileLookup(_onlineMapSource.Name,
                                                               x, y, CurrentZoomLevel.ZoomLevel,
                                                               rect));
                            }
                        }
                        else
                            DrawTile(graphics, CurrentZoomLevel, x, y, rect, true);
                    }
                }

                if (USE_MULTIPLE_THREAD)
                {
                    foreach (TileLookup tileLookup in tilesToLoad)
                    {
                        // Each task downloads one queued tile to disk. The foreach variable is
                        // fresh per iteration, so each lambda sees its own tile.
                        var task = Task.Factory.StartNew(() =>
                                                             {
                                                                 DownloadStreamedTile(tileLookup.ZoomLevel, tileLookup.X, tileLookup.Y);
                                                             });

                        tasks.Add(task);
                    }
                    // The 60-second limit is for all tasks together. A tile whose file is not on
                    // disk when the loop below runs is left undrawn.
                    Task.WaitAll(tasks.ToArray(), TimeSpan.FromSeconds(60));

                    // Draws the queued tiles that reached disk, in the rectangles computed before
                    // the downloads.
                    for (int i = 0; i < tilesToLoad.Count; i++)
                    {
                        TileLookup tileLookup = tilesToLoad[i];
                        string imageFile = string.Format(@"{0}\{1}\{2}\{3}.png", _onlineMapSource.Name, tileLookup.ZoomLevel,
                                                         tileLookup.X, tileLookup.Y);
                        imageFile = Path.Combine(SystemSettings.Current.StreamedTilesDirectory, imageFile);
                        if (File.Exists(imageFile))
                        {
                            using (var file = new FileStream(imageFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            using (var image = Image.FromStream(file, true /* use embedded color management */, false /* don't validate image data */))
                            {
                                graphics.DrawImage(image, tileLookup.Rect);
                            }
                        }
                    }
                }

                DisposeOldestTiles();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On a cache hit, draws the tile and stamps LastUsed on the lookup key. With downLoadTile
        /// set, fetches the tile over HTTP, blocking on Result, then caches and draws it.
        /// Otherwise, a missing tile draws nothing.
        /// </summary>
        private void DrawTile(Graphics graphics, ZoomLevelInfo activeZoom, int x, int y, RectangleF rect, bool downLoadTile = false)
        {
            var searchKey = TileLookup.FromOsmIndex(new OsmIndex(activeZoom.ZoomLevel, x, y), _onlineMapSource.Name);
            if (_cachedTiles.ContainsKey(searchKey))
            {
                graphics.DrawImage(_cachedTiles[searchKey], rect);
                searchKey.LastUsed = DateTime.Now.Ticks;
            }
            else if (downLoadTile)
            {
                var client = new HttpClient();
                var uri = String.Format(_onlineMapSource.Url, GetLoadBalancingPrefix(_onlineMapSource.Name, x, y), activeZoom.ZoomLevel, x, y);
                using (var stream = client.GetStreamAsync(uri).Result)
                {
                    _cachedTiles.Add(searchKey, Image.FromStream(stream));
                    graphics.DrawImage(_cachedTiles[searchKey], rect);
                    searchKey.LastUsed = DateTime.Now.Ticks;
                }
            }
        }

        /// <summary>
        /// Removes Count minus _cacheMaxSize entries in ascending LastUsed order, disposing each
        /// image; with 40 cached and a limit of 36, four go. OrderBy reads all keys before yielding
        /// the first, so removing entries inside the loop does not disturb the enumeration.
        /// </summary>
        private void DisposeOldestTiles()
        {
            var sortedTiles = _cachedTiles.Keys.OrderBy(k => k.LastUsed);
            var numOfTilesToDispose = _cachedTiles.Count - _cacheMaxSize;
            var numOfDisposed = 0;
            if (numOfTilesToDispose > 0)
            {
                foreach (var sortedTile in sortedTiles)
                {
                    _cachedTiles[sortedTile].Dispose();
                    _cachedTiles.Remove(sortedTile);
                    if (++numOfDisposed >= numOfTilesToDispose)
                        return;
                }
            }
        }

        /// <summary>
        /// Fills in the source URL template, creates the tile's folder if needed and saves the
        /// response to the same path Paint reads. Any error is swallowed, so a failed tile just
        /// stays missing from disk.
        /// </summary>
        private void DownloadStreamedTile(int zoomLevel, int x, int y)
        {
            try
            {
                WebClient client = new WebClient();

                // build the URL
                string uri = String.Format(_onlineMapSource.Url, GetLoadBalancingPrefix(_onlineMapSource.Name, x, y), zoomLevel, x, y);

                // build a path to the download directory
                string imageFile = string.Format(@"{0}\{1}\{2}\{3}.png", _onlineMapSource.Name, zoomLevel, x, y);
                imageFile = Path.Combine(SystemSettings.Current.StreamedTilesDirectory, imageFile);

                // build folders on the path if not exists
                if (!Directory.Exists(Path.GetDirectoryName(imageFile)))
                    Directory.CreateDirectory(Path.GetDirectoryName(imageFile));

                client.DownloadFile(uri, imageFile);

            }
            catch (Exception)
            {
            }
        }

        // used to map global pixels into screen space
        private PointF WorldToScreen(PointF world, PointF worldPixelTopLeft)
        {
            // Offsets from the view's top-left, then scales. World (1024, 512) with top-left
            // (1000, 500) and scale 2 gives (48, 24).
            float ptX = world.X - worldPixelTopLeft.X;
            float ptY = world.Y - worldPixelTopLeft.Y;

            return new PointF(ptX * _scale, ptY * _scale);
        }

        // some map sources have a required URL subdomain prefix (these are hard-code the additional domains for simplicity)
        private static string GetLoadBalancingPrefix(string tileName, int col, int row)
        {
            // Spreads requests for the named source over three subdomains by (col + row) % 3. Col
            // 5, row 3 gives "c", a negative sum gives "a", and other sources get no prefix.
            if (tileName.StartsWith("Open Street Map"))
            {
                var prefixes = new[] { "a", "b", "c" };
                if (col + row < 0)
                    return prefixes[0];
                else
                    return prefixes[(col + row) % 3];
            }
            else
                return string.Empty;
        }
    }

    /// <summary>
    /// A tile source: Name labels it, selects its disk folder and goes into cache keys; Url is a
    /// format template with four placeholders.
    /// </summary>
    public struct OnlineMapSource
    {
        public string Name;
        public string Url;

        public OnlineMapSource(string name, string url)
        {
            Name = name;
            Url = url;
        }
    }
}
