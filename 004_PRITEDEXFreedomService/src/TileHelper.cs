/*
 * Returns map tile images for a tile descriptor, reading raw tile data from a chart provider
 * chosen by map series. Both providers and decoded tiles are kept in fixed-size caches. Each call
 * first sizes one shared screen-compatible bitmap to the tile size, then fetches and caches any
 * tile not yet held. PNG and JPEG tiles are returned through ToNativeBitmap. Other formats are
 * drawn into the shared buffer, so a later call overwrites the bitmap an earlier call returned.
 */
using PRITEDEX.Freedom.DataAccess.Charts;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.UI.Drawing;
using Garvelin.Common;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Service
{
    public static class TileHelper
    {
        private static int ImageCacheSize => 128; //最多缓存128张切片
        private static int ProviderCacheSize => 32; //最多打开32个地图系列

        private static readonly BubbleCache<MapTileInfo, ImageFormat> TileCache =
            new BubbleCache<MapTileInfo, ImageFormat>(ImageCacheSize);

        private static readonly BubbleCache<int, IChartProvider> ProviderCache =
            new BubbleCache<int, IChartProvider>(ProviderCacheSize);

        /// <summary>
        /// Shared output bitmap for tiles that are neither PNG nor JPEG. Its width follows the most
        /// recent tile size.
        /// </summary>
        private static NativeBitmap _buffer;

        [CanBeNull]
        public static NativeBitmap GetMapTileImage(MapTileInfo info, out double scaleFactor)
        {
            EnsureBufferValid(info.TileSize);
            scaleFactor = info.ScaleFactor;

            if (!TileCache.ContainsKey(info))
            {
                if (!ProviderCache.ContainsKey(info.MapSeriesId))
                    ProviderCache.Add(info.MapSeriesId,
                        ChartProviderFactory.GetChartProvider(info.MapSeriesId, MapSeriesService.Instance.AllMapSeries));

                var provider = ProviderCache[info.MapSeriesId];
                provider.OpenChartConnection();
                using (var stream = provider.GetTileStream(info.Index))
                {
                    // An empty stream is cached as null, so the caller gets null and the tile is
                    // not fetched again.
                    if (stream.Length > 0)
                        TileCache.Add(info, ImageFormat.FromStream(stream));
                    else
                        TileCache.Add(info, null);
                }
            }

            var bitmap = TileCache[info];
            if (bitmap == null) return null;
            if (bitmap is PngFormat || bitmap is JpegFormat)
            {
                return bitmap.ToNativeBitmap(false);
            }

            bitmap.CopyToImage(_buffer, true);
            return _buffer;
        }

        private static void EnsureBufferValid(int tileSize)
        {
            if (_buffer != null && _buffer.Width != tileSize)
            {
                _buffer.Dispose();
                _buffer = null;
                // Sizes the cache to about the pixels of 128 tiles at 800x800; e.g. tileSize 256
                // gives 81,920,000 / 65,536 = 1250 entries. This runs only when an existing buffer
                // is replaced, so the first size keeps 128.
                TileCache.MaxItems = ImageCacheSize * 800 * 800 / (tileSize * tileSize);
                TileCache.Clear();
            }

            if (_buffer == null)
                using (NativeDeviceContext.FromScreen())
                    _buffer = NativeBitmap.FromScreen(tileSize, tileSize);
        }

        public static void ClearCache()
        {
            // Only tiles are dropped; opened providers stay cached.
            TileCache.Clear();
        }
    }
}
