using System;
using System.Collections.Generic;
using System.IO;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Charts
{
    /// <summary>
    /// The tiles of one chart series: which tiles cover a region at a scale, and the image data
    /// of each tile while the chart connection is open.
    /// </summary>
    public interface IChartProvider : IDisposable
    {
        /// <summary>Gets the tiles required to display the specified region, at the specified scale.</summary>
        /// <param name="pixelWidth">The map scale, in metres per pixel.</param>
        /// <param name="projectedExtent">The region as projected on to the 2d plane.</param>
        [NotNull]
        IList<MapTileInfo> GetTiles(double pixelWidth, [NotNull] PrecisionRectangle projectedExtent);

        int MapSeriesId { get; }

        void OpenChartConnection();

        void CloseChartConnection();

        Stream GetTileStream(long tileIndex);
    }
}
