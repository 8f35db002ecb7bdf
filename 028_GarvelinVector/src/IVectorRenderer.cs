/*
 * The contract for a vector layer. It takes view region, canvas region and zoom through setters,
 * reports the nodes it needs through GetRequiredNodes and accepts them through LoadVectorTile. It
 * draws through RenderScene, supplies menu items and nearby-entity lists, and has separate
 * InvalidateCache and ClearCache calls.
 */
using System.Collections.Generic;
using System.Drawing;
using Garvelin.Components.Common;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Structure;
using PRITEDEX.Freedom.Drawing;
using RectangleF = PRITEDEX.Freedom.Drawing.RectangleF;

namespace Garvelin.Vector
{
    public interface IVectorRenderer
    {
        void InvalidateCache();

        void ClearCache();

        void PopulateContextMenu(IMenuContext menuContext);

        void PopulateFiltersMenu(IMenuContext menuContext);

        List<object> PopulateDeviceContextMenu(Location location);

        List<object> GetEntitiesNearPointDevice(PointF point, float tolerance);

        List<object> GetEntitiesNearPointTooltip(Location location);

        /// <summary>
        /// This is write-only, and CanvasRegion is also write-only, so callers cannot read back the
        /// region they set.
        /// </summary>
        RectangleF SmcViewRegion { set; }

        Rectangle CanvasRegion { set; }

        int ZoomLevel { get; set; }
        
        string Name { get; }

        bool ShouldRender { get; }

        void RenderScene(Graphics g, ICoordinateConverter coordinateConverter, bool isSolidFill = false);

        int LoadPriority { get; }

        [NotNull]
        List<VectorNode> GetRequiredNodes();

        void LoadVectorTile([NotNull] VectorNode tile);
    }
}
