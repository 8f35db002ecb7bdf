/*
 * Builds a packed tree index over compiled shapes. AddShape collects each shape's bounding data.
 * CreateNodeTree then sorts that data along a Z-order curve and cuts the sorted run into leaf
 * tiles, writing each tile's shapes to the shape stream in the same order. It stacks parent levels
 * of four nodes until at most four remain, and writes a root over those to the index stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.IO;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Structure;

namespace Garvelin.Vector.Compilation
{
    public abstract class MemoryRTreeNodeCreator
    {
        #region Abstract

        public abstract void CreateNodeTree<T>(Stream indexOutputStream, IList<T> shapes, Stream shapesOutputStream, VectorEntityReader<T> entityReader) where T : IVectorDefinition;

        #endregion

        #region Shape data

        public void AddShape(EntityCompilationData compilationData)
        {
            ShapeData.Add(compilationData);
        }

        public void Dispose()
        {
            ShapeData.Dispose();
        }
        #endregion

        public override string ToString()
        {
            return ShapeData.Count.ToString();
        }

        #region Fields

        /// <summary>
        /// Per-shape bounding data held in a MemoryMappedList; Dispose releases it.
        /// </summary>
        protected readonly MemoryMappedList<EntityCompilationData> ShapeData = new MemoryMappedList<EntityCompilationData>(new MemoryStream());

        #endregion
    }

    public class MemoryZOrderCurveIndexer : MemoryRTreeNodeCreator
    {
        #region Overrides of MemoryRTreeNodeCreator

        public override void CreateNodeTree<T>(Stream indexOutputStream, IList<T> shapes, Stream shapesOutputStream, VectorEntityReader<T> entityReader)
        {
            // Sorts descending, since the comparison takes two before one, so shapes with close
            // extents tend to fall in the same tile.
            ShapeData.Sort((one, two) => ZOrderCurve.GetHash(two.Extent).CompareTo(ZOrderCurve.GetHash(one.Extent)));

            var vectorNodes = new List<VectorNode>();
            for (var i = 0; i < ShapeData.Count; i += VectorNode.SHAPES_PER_TILE)
            {
                // Each leaf records the shape-stream offset where its first shape is about to be
                // written.
                vectorNodes.Add(new VectorNode(ShapeData, i, (uint)shapesOutputStream.Position));
                for (var j = i; j < i + VectorNode.SHAPES_PER_TILE && j < ShapeData.Count; j++)
                    entityReader.WriteEntity(shapesOutputStream, shapes[(int)ShapeData[j].EntityId]);
            }

            // Example: 70 leaves become 18 parents, then 5, then 2, which the root then holds.
            while (vectorNodes.Count > 4)
            {
                var childNodes =  vectorNodes;
                vectorNodes = new List<VectorNode>();
                for (var i = 0; i < childNodes.Count; i += 4)
                    vectorNodes.Add(new VectorNode(childNodes, i));
            }

            var rootNode = new VectorNode(vectorNodes, 0);
            rootNode.WriteToStream(indexOutputStream);
        }
        #endregion
    }
}
