/*
 * Exercises the vector spatial index. Leaf nodes are built from shape boxes or from a bare extent,
 * and a root node is built over leaves. The tree makes a round trip through a stream via
 * WriteToStream and FromStream, and is queried by region with GetLeafNodes. The tests also drive
 * RTreeNodeCreator in O2SpatialIndex mode, then read the written index back to check the shape
 * offset and point count that each leaf records. The Leaves helper turns a query result into a
 * list of extents, so the assertions compare rectangles.
 */
using System.Collections.Generic;
using System.IO;
using Garvelin.Components.Common;
using Garvelin.Vector;
using Garvelin.Vector.Compilation;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;
using Garvelin.Vector.Structure;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using Xunit;

namespace Garvelin.MissionControl.Tests.Vector
{
    public class SpatialIndexTests
    {
        [Fact]
        public void NodeExtentsAreTheUnionOfTheirShapesAndRegionsFindTheLeavesTheyIntersect()
        {
            var shapes = new List<EntityCompilationData>
            {
                new EntityCompilationData(0, new RectangleF(0, 0, 10, 10), 3),
                new EntityCompilationData(1, new RectangleF(20, 5, 5, 5), 2),
            };
            // leafA's extent is the union of (0,0,10,10) and (20,5,5,5), spanning x 0..25 and y
            // 0..10. Its point count is 3 + 2 = 5.
            var leafA = new VectorNode(shapes, 0, 0);
            // leafB is built from an extent directly rather than from shapes, and covers 100..110
            // on both axes.
            var leafB = new VectorNode(new RectangleF(100, 100, 10, 10), 1, 4, 64);
            var root = new VectorNode(new[] { leafA, leafB });

            Assert.Equal(new RectangleF(0, 0, 25, 10), leafA.Extent);
            Assert.Equal(5U, leafA.PointsOnTile);
            // The root's extent joins leafA (0..25, 0..10) and leafB (100..110), which gives
            // (0,0,110,110).
            Assert.Equal(new RectangleF(0, 0, 110, 110), root.Extent);

            var stream = new MemoryStream();
            root.WriteToStream(stream);
            stream.Position = 0;
            var loaded = VectorNode.FromStream(stream);

            Assert.Equal(root.Extent, loaded.Extent);
            // (22,6,1,1) lies inside leafA's extent, within its second shape's box, and far from
            // leafB, so only leafA is returned.
            Assert.Equal(new[] { leafA.Extent }, Leaves(loaded, new RectangleF(22, 6, 1, 1)));
            // a point region (zero size) inside the second tile
            Assert.Equal(new[] { leafB.Extent }, Leaves(loaded, new RectangleF(105, 105, 0, 0)));
            // This region spans 5..105 on both axes, so it overlaps both leaves.
            Assert.Equal(2, Leaves(loaded, new RectangleF(5, 5, 100, 100)).Count);
            // (50,50) to (55,55) lies inside the root's extent but outside both leaves, so no leaf
            // matches.
            Assert.Empty(Leaves(loaded, new RectangleF(50, 50, 5, 5)));
            Assert.True(root.Extent.Contains(leafB.Extent));
            Assert.False(leafA.Extent.Contains(root.Extent));
        }

        [Fact]
        public void ALeafAfterAnEmptyTileIsStillFoundOnceLoaded()
        {
            // a tile without points is read back as an empty slot before the second tile
            var empty = new VectorNode(new RectangleF(0, 0, 10, 10), 0, 0, 0);
            var leaf = new VectorNode(new RectangleF(100, 100, 10, 10), 1, 4, 64);
            var stream = new MemoryStream();
            new VectorNode(new[] { empty, leaf }).WriteToStream(stream);
            stream.Position = 0;

            // The query point lies only inside the second tile, so exactly its extent must come
            // back after the empty slot is read.
            Assert.Equal(new[] { leaf.Extent }, Leaves(VectorNode.FromStream(stream), new RectangleF(105, 105, 0, 0)));
        }

        [Fact]
        public void AnO2IndexedNodeStartsAtItsSmallestShapeInTheShapeStream()
        {
            var io = new StructEntityReader<VectorShape>(new EnumWrapper(typeof(VectorShape.VectorDataType), false));
            var shapes = new List<VectorShape>
            {
                new VectorShape { Name = String128.GetString128("Thames") },
                new VectorShape { Name = String128.GetString128("Oxford") },
            };
            // The second shape's box (2,2,1,1) has a far smaller area than the first one's
            // (0,0,10,10).
            var indexer = new RTreeNodeCreator<VectorShape>(RTreeNodeCreator<VectorShape>.RTTreeNodeCreatorType.O2SpatialIndex);
            indexer.AddShape(new EntityCompilationData(0, new RectangleF(0, 0, 10, 10), 3));
            indexer.AddShape(new EntityCompilationData(1, new RectangleF(2, 2, 1, 1), 2));
            var index = new MemoryStream();
            var shapeStream = new MemoryStream();
            // The index goes to one stream and the shape records to another. The indexer writes
            // the shapes through io, the same reader used below to read them back.
            indexer.CreateNodeTree(index, shapes, shapeStream, io);
            indexer.Dispose();
            index.Position = 0;

            var nodes = new List<VectorNode>();
            VectorNode.FromStream(index).GetLeafNodes(nodes, new RectangleF(0, 0, 10, 10));
            // FirstShapeFileIndex is used as a byte position in the shape stream. The record found
            // there must be "Oxford", the entry paired with the smaller box.
            shapeStream.Position = nodes[0].FirstShapeFileIndex;
            Assert.Equal("Oxford", io.ReadEntity(shapeStream).GetDescription());
        }

        [Fact]
        public void AnO2IndexedNodeCountsThePointsOfItsSmallestShapeToo()
        {
            var io = new StructEntityReader<VectorShape>(new EnumWrapper(typeof(VectorShape.VectorDataType), false));
            var shapes = new List<VectorShape> { new VectorShape { Name = String128.GetString128("Oxford") } };
            var indexer = new RTreeNodeCreator<VectorShape>(RTreeNodeCreator<VectorShape>.RTTreeNodeCreatorType.O2SpatialIndex);
            // A single shape with 2 points, so the lone leaf must report PointsOnTile 2.
            indexer.AddShape(new EntityCompilationData(0, new RectangleF(2, 2, 1, 1), 2));
            var index = new MemoryStream();
            indexer.CreateNodeTree(index, shapes, new MemoryStream(), io);
            indexer.Dispose();
            index.Position = 0;

            var nodes = new List<VectorNode>();
            VectorNode.FromStream(index).GetLeafNodes(nodes, new RectangleF(0, 0, 10, 10));
            Assert.Equal(2U, Assert.Single(nodes).PointsOnTile);
        }

        /// <summary>
        /// Queries root with region and returns each matching leaf's extent, in the order
        /// GetLeafNodes adds them.
        /// </summary>
        private static List<RectangleF> Leaves(VectorNode root, RectangleF region)
        {
            var nodes = new List<VectorNode>();
            root.GetLeafNodes(nodes, region);
            return nodes.ConvertAll(n => n.Extent);
        }
    }
}
