/*
 * Immutable value pairing a chart family name with its first and last zoom levels and their
 * scales; ChartManager.GetVisibleChartFamilies fills it from the family's first chart, with scales
 * taken from GetScaleForZoomLevel.
 */
using Garvelin.Components.Common;

namespace Garvelin.Charts.Management
{
    public struct ZoomLevelChartFamily
    {
        public const string VectorChartFamily = "OBBETIX-Vector"; 
        public readonly float FirstZoomScale;
        public readonly float LastZoomScale;
        public readonly int FirstZoomLevel;
        public readonly int LastZoomLevel;
        public readonly string ChartFamily;

        public ZoomLevelChartFamily(float firstZoomScale, float lastZoomScale, int firstZoomLevel, int lastZoomLevel, string chartFamily)
        {
            FirstZoomScale = firstZoomScale;
            LastZoomScale = lastZoomScale;
            FirstZoomLevel = firstZoomLevel;
            LastZoomLevel = lastZoomLevel;
            ChartFamily = chartFamily;
        }
    }
}
