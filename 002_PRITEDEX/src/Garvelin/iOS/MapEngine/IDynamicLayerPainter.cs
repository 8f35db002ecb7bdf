using Garvelin.Components.Common;
using System.Drawing;
using Garvelin.Core;
using CoreGraphics;
using UIKit;
using Garvelin.Charts.Management;

namespace Garvelin.iOS.MapEngine
{
    /// <summary>
    /// Represents the map layer that is drawn above a <see cref="Garvelin.iOS.ChartView"/>.
    /// </summary>
    public interface IDynamicLayerPainter
    {
        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether this layer should be hidden when the map is zoomed out -- commonly true for airspace but false for our
        /// custom vectors.
        /// </summary>
        bool HideWhenZoomedOut { get; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets called during drawing of the scene. Called once a background thread.
        /// 
        /// Note that 'rect' is the visible area of the screen, not the area required to draw the entire painter.
        /// </summary>
        /// <param name='context'>Quartz 2D context.</param>
        /// <param name='coordinateConvertor'>Coordinate convertor for translating between geo/screen positions, ready-initialised for the drawing to be done.</param>
        /// <remarks>
        /// This is guaranteed to be called with no pending changes to the contextual information (airspace, map rotation, anything). It is also called once a
        /// background thread, so sometimes this method will take time to complete (would be delayed to next paint if so).
        /// </remarks>
        void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor);
        #endregion Public Methods
    }
}
