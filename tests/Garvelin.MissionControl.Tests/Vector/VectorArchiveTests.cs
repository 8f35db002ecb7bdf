/*
 * Builds small vector archives in a fresh temporary directory with VectorArchiveBuilder, then
 * opens them with VectorArchiveReader. The tests check name search, region lookup, area
 * containment and line simplification. Each test disposes the builder before opening the reader.
 * The reader gets the builder's OutputPath plus a "VectorShape" path in the same directory. The
 * directory is deleted only after the reader is disposed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Vector;
using Garvelin.Vector.Compilation;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using Xunit;

namespace Garvelin.MissionControl.Tests.Vector
{
    public class VectorArchiveTests
    {
        /// <summary>
        /// Sets only the name and data type, which are the fields the assertions read back.
        /// </summary>
        private static VectorShape Shape(string name, VectorShape.VectorDataType type)
        {
            return new VectorShape { Name = String128.GetString128(name), DataType = type };
        }

        [Fact]
        public void CompiledArchiveReadsBackShapesByRegionAndName()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var io = new StructEntityReader<VectorShape>(new EnumWrapper(typeof(VectorShape.VectorDataType), false));
            string archivePath;
            using (var builder = new VectorArchiveBuilder<VectorShape>(dir, io))
            {
                archivePath = builder.OutputPath;
                builder.AddShape(Shape("River Thames", VectorShape.VectorDataType.Waterway),
                    new List<Location> { new Location(51.5, -0.5, 0), new Location(51.45, 0.0, 0), new Location(51.5, 0.5, 0) });
                builder.AddShape(Shape("Severn Bridge", VectorShape.VectorDataType.Motorway),
                    new List<Location> { new Location(51.6, -2.65, 0), new Location(51.62, -2.6, 0) });
                builder.AddShape(Shape("Oxford", VectorShape.VectorDataType.BigTown),
                    new List<Location> { new Location(51.75, -1.25, 0) });
            }

            using (var reader = new VectorArchiveReader<VectorShape>(io, archivePath, Path.Combine(dir, "VectorShape"), false))
            {
                // The lowercase query still finds "Severn Bridge", and only that shape, since
                // Single would throw on more.
                var found = reader.GetShapes("severn", 10);
                Assert.Equal("Severn Bridge", found.Single().WrappedEntity.GetDescription());
                // StyleId is expected to equal the numeric value of the shape's DataType.
                Assert.Equal((int)VectorShape.VectorDataType.Motorway, found[0].StyleId);
                // The two input locations come back as two points.
                Assert.Equal(2, found[0].Points.Length);

                var nodes = new List<Garvelin.Vector.Structure.VectorNode>();
                // Oxford's single location is projected, and the query box extends one unit on
                // each side of it.
                var oxford = SphericalMercator.LatLonToProjection(51.75, -1.25);
                reader.GetNodes(nodes, new RectangleF((float)oxford.X - 1, (float)oxford.Y - 1, 2, 2));
                // Taking three shapes from each node covers every shape in this archive.
                var names = nodes.SelectMany(n => reader.GetShapes(n).Take(3)).Select(s => s.GetDescription());
                Assert.Contains("Oxford", names);
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void AReadBackAreaContainsALocationInsideItAndNotOneOutside()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var io = new StructEntityReader<VectorShape>(new EnumWrapper(typeof(VectorShape.VectorDataType), false));
            string archivePath;
            using (var builder = new VectorArchiveBuilder<VectorShape>(dir, io))
            {
                archivePath = builder.OutputPath;
                // A closed ring whose first location is repeated at the end. It spans latitude
                // 51.7..51.8 and longitude -1.3..-1.2.
                builder.AddShape(Shape("Oxford", VectorShape.VectorDataType.BigTown), new List<Location>
                    { new Location(51.7, -1.3, 0), new Location(51.8, -1.3, 0), new Location(51.8, -1.2, 0), new Location(51.7, -1.2, 0), new Location(51.7, -1.3, 0) });
            }

            using (var reader = new VectorArchiveReader<VectorShape>(io, archivePath, Path.Combine(dir, "VectorShape"), false))
            {
                // Index 0 is the only shape added.
                var area = reader.GetWrappedShape(0);
                // 51.75, -1.25 is the centre of the square. 52.5 lies north of the square's 51.8
                // edge.
                Assert.True(area.Contains(new Location(51.75, -1.25, 0)));
                Assert.False(area.Contains(new Location(52.5, -1.25, 0)));
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SimplificationDropsPointsOnTheLineAndKeepsTheEndPoints()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var io = new StructEntityReader<VectorShape>(new EnumWrapper(typeof(VectorShape.VectorDataType), false));
            // five points on one parallel (a straight line in the projection) and a bend at the end
            var line = new List<PrecisionPoint>();
            // Gives (1000,2000) through (1040,2000) in steps of 10, all on y = 2000.
            for (int i = 0; i < 5; i++)
                line.Add(new PrecisionPoint(1000 + i * 10, 2000));
            line.Add(new PrecisionPoint(1050, 2100));
            string archivePath;
            using (var builder = new VectorArchiveBuilder<VectorShape>(dir, io))
            {
                archivePath = builder.OutputPath;
                // Projected points are passed directly instead of locations.
                builder.AddShape(Shape("Canal", VectorShape.VectorDataType.Waterway), line, false);
            }

            using (var reader = new VectorArchiveReader<VectorShape>(io, archivePath, Path.Combine(dir, "VectorShape"), false))
            {
                var points = reader.GetWrappedShape(0).Points;
                // 1010, 1020 and 1030 lie on the line between their neighbours and are dropped.
                // 1040 is kept because the path bends there, and the two end points stay.
                Assert.Equal(new[] { 1000.0, 1040.0, 1050.0 }, points.Select(p => p.X));
                Assert.Equal(new[] { 2000.0, 2000.0, 2100.0 }, points.Select(p => p.Y));
            }
            Directory.Delete(dir, true);
        }
    }
}
