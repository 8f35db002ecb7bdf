/*
 * Checks both ShapeHelper intersection methods on overlapping shapes, including a case where no
 * vertex of either shape lies inside the other.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Vector;
using Xunit;

namespace Garvelin.MissionControl.Tests.Vector
{
    public class ShapeHelperTests
    {
        [Fact]
        public void ASquareOverlappingAnLShapeIntersectsItWhicheverWayTheLIsWound()
        {
            var square = new List<PrecisionPoint> { new PrecisionPoint(1, 1), new PrecisionPoint(3, 1), new PrecisionPoint(3, 3), new PrecisionPoint(1, 3) };
            // Square corner (1,1) lies inside the L, while corner (3,3) lies outside it.
            var l = new List<PrecisionPoint> { new PrecisionPoint(0, 0), new PrecisionPoint(4, 0), new PrecisionPoint(4, 2), new PrecisionPoint(2, 2), new PrecisionPoint(2, 4), new PrecisionPoint(0, 4) };

            Assert.True(ShapeHelper.DetectIntersection(square, l));
            // The same L, reversed, so its vertices run in the opposite winding order.
            Assert.True(ShapeHelper.DetectIntersection(square, l.AsEnumerable().Reverse().ToList()));
        }

        [Fact]
        public void TwoBarsCrossingWithNoCornerInsideTheOtherIntersect()
        {
            // The bars span x 0..10, y 4..6 and x 4..6, y 0..10. Every corner lies outside the
            // other bar, so only their crossing edges reveal the overlap.
            var wide = new[] { new PointF(0, 4), new PointF(10, 4), new PointF(10, 6), new PointF(0, 6) };
            var tall = new[] { new PointF(4, 0), new PointF(6, 0), new PointF(6, 10), new PointF(4, 10) };

            Assert.True(ShapeHelper.PolygonsIntersect(wide, tall));
        }
    }
}
