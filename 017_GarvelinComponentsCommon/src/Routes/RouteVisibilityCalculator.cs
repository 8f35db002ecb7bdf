/*
 * Checks whether a route, or each of its legs, overlaps a screen region. The leg check turns
 * per-point longitude offsets in multiples of 360 into whole regions and shifts the leg's Mercator
 * X edges by 262144 per region. The whole-route check compares the bounding box in plain degrees
 * instead, and moves the screen edges when the screen wraps. Both checks use the same latitude
 * overlap test.
 */
using Garvelin.Components.Common.Models;
using System.Linq;

namespace Garvelin.Components.Common.Routes
{
    public static class RouteVisibilityCalculator
    {
        /// <summary>
        /// offsets needs an entry at leg.Index + 1 for every leg, so it must be one longer than the
        /// highest leg index. A leg counts only when both its latitude span and its shifted
        /// Mercator span overlap the screen.
        /// </summary>
        public static int GetVisibleLegsCount(Region screenRegion, Route route, int[] offsets)
        {
            return route.GetLegs()
                .Where(leg =>
                {
                    // The integer division below drops any part of an offset that is not a
                    // multiple of 360, truncating toward zero.
                    var startOffset = offsets[leg.Index];
                    var endOffset = offsets[leg.Index + 1];

                    // For an eastward leg the start point is the western edge; otherwise the
                    // offsets are swapped. For example, an eastward leg with offsets 0 and 360
                    // gives a left shift of 0 and a right shift of 1 region.
                    var offsetStart = leg.LongitudeDirection == LongitudeDirection.East
                        ? startOffset
                        : endOffset;
                    offsetStart /= 360; // 360 is the size of a region, so 360=1 region

                    var offsetEnd = leg.LongitudeDirection == LongitudeDirection.East
                        ? endOffset
                        : startOffset;
                    offsetEnd /= 360; // 360 is the size of a region, so 360=1 region

                    return CanSeeRouteLeg(screenRegion, leg, offsetStart, offsetEnd);
                })
                .ToList()
                .Count;
        }

        private static bool CanSeeRouteLeg(Region screenRegion, RouteLeg routeLeg, int startOffset, int endOffset)
        {
            var region = routeLeg.Region;

            // screen Y-axis extreme positions
            var northScreenExtreme = screenRegion.TopLeft.Y;
            var southScreenExtreme = screenRegion.BottomRight.Y;

            // Both comparisons are strict, so a leg that only touches the screen's top or bottom
            // edge is not counted as visible.
            var onScreenVerticallyFromTop = region.BottomRight.Y < northScreenExtreme;
            var onScreenVerticallyFromBottom = region.TopLeft.Y > southScreenExtreme;

            var onScreenVertically = onScreenVerticallyFromTop && onScreenVerticallyFromBottom;

            var onScreenLongitude = CanSeeLongitudeMerc(screenRegion, routeLeg, startOffset, endOffset);
            return onScreenVertically && onScreenLongitude;
        }

        private static bool CanSeeLongitudeMerc(Region screenRegion, RouteLeg routeLeg, int regionLeftOffset, int regionRightOffset)
        {
            float screenLeft = screenRegion.TopLeftMercator.X;
            float screenRight = screenRegion.BottomRightMercator.X;

            var region = routeLeg.Region;

            // Each region of offset moves the edge by 262144 Mercator X units, so an offset of -1
            // moves the edge one span to the west.
            var regionLeft = region.TopLeftMercator.X + regionLeftOffset * 262144;
            var regionRight = region.BottomRightMercator.X + regionRightOffset * 262144;

            return regionLeft < screenRight && regionRight > screenLeft;
        }

        public static bool IsPartlyInsideScreenRegion(Region screenRegion, Route route)
        {
            return CanSeeRegion(screenRegion, route.BoundingBox);
        }

        private static bool CanSeeRegion(Region screenRegion, Region region)
        {
            // screen Y-axis extreme positions
            var northScreenExtreme = screenRegion.TopLeft.Y;
            var southScreenExtreme = screenRegion.BottomRight.Y;

            var onScreenVerticallyFromTop = region.BottomRight.Y < northScreenExtreme;
            var onScreenVerticallyFromBottom = region.TopLeft.Y > southScreenExtreme;

            var onScreenVertically = onScreenVerticallyFromTop && onScreenVerticallyFromBottom;
            var onScreenLongitude = CanSeeLongitude(screenRegion, region);

            return onScreenVertically && onScreenLongitude;
        }

        private static bool CanSeeLongitude(Region screenRegion, Region region)
        {
            var screenLeft = screenRegion.TopLeft.X;
            // A positive left edge lying east of the right edge is moved 360 degrees west. A
            // negative right edge lying west of the left edge is moved 360 degrees east.
            if (screenLeft > 0.0 && screenLeft > screenRegion.BottomRight.X)
            {
                screenLeft -= 360.0;
            }

            var screenRight = screenRegion.BottomRight.X;
            if (screenRight < 0.0 && screenRight < screenRegion.TopLeft.X)
            {
                screenRight += 360.0;
            }

            return region.TopLeft.X < screenRight && region.BottomRight.X > screenLeft;
        }
    }
}
