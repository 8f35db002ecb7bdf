/*
 * Checks shape geometry and label deconfliction. A closed square polygon and a triangle are tested
 * for point containment and for intersection with circles turned into 16-point polygons and with
 * line segments. Labels whose boxes overlap are stacked into groups with a shared centre point,
 * and apart labels get a group of their own. Expected values follow from the coordinates given.
 */
using System.Drawing;
using System.Linq;
using Garvelin.Geometry.Deconfliction;
using Garvelin.Shapes;
using Xunit;

namespace Garvelin.MissionControl.Tests.Geometry
{
    public class ShapesAndDeconflictionTests
    {
        [Fact]
        public void PolygonContainsAndIntersectsShapes()
        {
            // The first point repeated last closes the square.
            var square = new Polygon(new PointF(0, 0), new PointF(10, 0), new PointF(10, 10), new PointF(0, 10), new PointF(0, 0));

            Assert.True(square.ContainsPoint(new PointF(5, 5)));
            Assert.False(square.ContainsPoint(new PointF(15, 5)));
            // A circle of radius 3 at x 12 reaches x 9, inside the edge at 10; the one at x 20
            // reaches only x 17.
            Assert.True(square.IntersectsWith(new Circle(new PointF(12, 5), 3).ToPolygon(16)));
            Assert.False(square.IntersectsWith(new Circle(new PointF(20, 5), 3).ToPolygon(16)));
            // The segment at y 5 from x -5 to 5 crosses the left edge; the one at y 15 passes
            // above the square.
            Assert.True(square.IntersectsOrContainsLine(new[] { new PointF(-5, 5), new PointF(5, 5) }));
            Assert.False(square.IntersectsOrContainsLine(new[] { new PointF(-5, 15), new PointF(15, 15) }));

            var triangle = new Triangle(new PointF(0, 0), new PointF(0, 10), new PointF(10, 0));
            Assert.True(triangle.IsInside(new PointF(2, 2)));
            // (8,8) lies beyond the hypotenuse x + y = 10, while (2,2) sums to 4 and is inside.
            Assert.False(triangle.IsInside(new PointF(8, 8)));
        }

        [Fact]
        public void OverlappingLabelsAreStackedAndOthersKeptApart()
        {
            var context = new DeconflictionContext<DeconflictableShape<string>>(20, 10);
            context.AddItem(new DeconflictableShape<string>("EGLL", new PointF(100, 100), 20, 10));
            // This 20 by 10 box sits 5 and 3 units from EGLL's and overlaps it; EGKK's lies 200
            // units away.
            context.AddItem(new DeconflictableShape<string>("EGLC", new PointF(105, 103), 20, 10));
            context.AddItem(new DeconflictableShape<string>("EGKK", new PointF(300, 100), 20, 10));

            var groups = context.DeconflictByStacking();

            Assert.Equal(2, groups.Count);
            Assert.Equal(new[] { "EGLL", "EGLC" }, groups[0].Items.Select(i => i.Tag));
            // The centre is the mean of the members' points: (100 + 105) / 2 and (100 + 103) / 2
            // give 102.5 and 101.5.
            Assert.Equal(new PointF(102.5f, 101.5f), groups[0].CentrePoint);
            Assert.Equal("EGKK", groups[1].Items.Single().Tag);
            Assert.Equal(new PointF(300, 100), groups[1].CentrePoint);
        }
    }
}
