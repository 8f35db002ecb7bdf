/*
 * Builds a vector archive with no shapes in a temporary folder, opens it with a reader, and checks
 * that a query over a rectangle spanning -1e7 to 1e7 on both axes returns no nodes.
 */
using System.Collections.Generic;
using System.IO;
using Garvelin.Vector;
using Garvelin.Vector.Compilation;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Internal;
using PRITEDEX.Freedom.Domain;
using Xunit;

namespace Garvelin.MissionControl.Tests.MapEngine
{
    public class EmptyVectorLayerTests
    {
        [Fact]
        public void VectorArchiveBuiltFromNoShapesReadsAsEmpty()
        {
            // as the NOTAM layer the map starts with when no NOTAMs are stored
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var io = new StructEntityReader<VectorShape>(new EnumWrapper(typeof(VectorShape.VectorDataType), false));
            string archivePath;
            // The output path is taken inside the using block, so the builder is disposed, and the
            // archive finished, before the reader opens it.
            using (var builder = new VectorArchiveBuilder<VectorShape>(dir, io))
                archivePath = builder.OutputPath;

            using (var reader = new VectorArchiveReader<VectorShape>(io, archivePath, Path.Combine(dir, "VectorShape"), false))
            {
                var nodes = new List<Garvelin.Vector.Structure.VectorNode>();
                // With origin -1e7 and a width and height of 2e7, the rectangle covers -1e7 to 1e7
                // on both axes.
                reader.GetNodes(nodes, new PRITEDEX.Freedom.Drawing.RectangleF(-1e7f, -1e7f, 2e7f, 2e7f));
                Assert.Empty(nodes);
            }
            Directory.Delete(dir, true);
        }
    }
}
