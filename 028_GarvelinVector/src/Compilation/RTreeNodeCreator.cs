using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.IO;
using Garvelin.Vector.Domain;
using Garvelin.Vector.Structure;
using Garvelin.Components.Common;

namespace Garvelin.Vector.Compilation {

    /// <summary>
    /// Class responsible for creating the spatial index
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RTreeNodeCreator<T> where T : IVectorDefinition{
        public enum RTTreeNodeCreatorType {
            /// <summary>
            /// Uses a simple Z Order Curve to compile the vector archive.
            /// </summary>
            ZOrderCurveIndexer,
            /// <summary>
            /// Uses a variant of O2 spatial indexing that is better suited to compilation and rendering.
            /// </summary>
            O2SpatialIndex
        }


        private readonly RTTreeNodeCreatorType _rTTreeNodeCreatorType;

        /// <summary>
        /// Constructor
        /// </summary>
        public RTreeNodeCreator(RTTreeNodeCreatorType rTTreeNodeCreatorType) {
            _rTTreeNodeCreatorType = rTTreeNodeCreatorType;
        }


        /// <summary>
        /// Shape dumping list
        /// </summary>
        protected readonly FileMappedList<EntityCompilationData> ShapeData = new FileMappedList<EntityCompilationData>();

        /// <summary>
        /// Adds a shape to the compilation. This shape will take part in compilation
        /// when the CreateNodeTree() method is called.
        /// </summary>
        /// <param name="compilationData">Compilation data parameters</param>
        public void AddShape(EntityCompilationData compilationData) {
            ShapeData.Add(compilationData);
        }

        /// <summary>
        /// Dispose of the temporary shape data created in the pipeline.
        /// </summary>
        public void Dispose() {
            ShapeData.Dispose();
        }

        /// <summary>
        /// Display quick stats about this shape list
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return ShapeData.Count.ToString();
        }

        /// <summary>
        /// Create the spatial index
        /// </summary>
        /// <param name="indexOutputStream"></param>
        /// <param name="shapes"></param>
        /// <param name="shapesOutputStream"></param>
        /// <param name="entityReader"></param>
        public void CreateNodeTree(Stream indexOutputStream, IList<T> shapes, Stream shapesOutputStream, VectorEntityReader<T> entityReader) {
            switch (_rTTreeNodeCreatorType) {
                case RTTreeNodeCreatorType.ZOrderCurveIndexer: {
                    ZOrderCurveIndexer(indexOutputStream, shapes, shapesOutputStream, entityReader);
                    break;
                }
                case RTTreeNodeCreatorType.O2SpatialIndex: {
                    O2SpatialIndex(indexOutputStream, shapes, shapesOutputStream, entityReader);
                    break;
                }
            }
        }

        /// <summary>
        /// Clusters the shapes by size and extent into nodes of up to 64 shapes.
        /// </summary>
        private void O2SpatialIndex(Stream indexOutputStream, IList<T> shapes, Stream shapesOutputStream, VectorEntityReader<T> entityReader) {
            //sort by the smallest shape
            ShapeData.Sort((one, two) => one.Extent.Area.CompareTo(two.Extent.Area));

            List<VectorNode> rootNodes = new List<VectorNode>();
            for (int i = 0; i < ShapeData.Count; i++) {
                EntityCompilationData smallestShape = ShapeData[i];
                if (smallestShape.Used) {
                    continue;
                }

                //write it to the shapeoutput stream..
                long filePosition = shapesOutputStream.Position;
                entityReader.WriteEntity(shapesOutputStream, shapes[(int)smallestShape.EntityId]);

                var extent = smallestShape.Extent;
                uint pointCount = smallestShape.PointCount;
                int count = 1;

                smallestShape.Used = true;

                ShapeData[i] = smallestShape;


                // A node holds the seed shape plus up to 63 more unused shapes, each chosen as the
                // one giving the smallest grown extent.
                for (; count < VectorNode.SHAPES_PER_TILE; count++) {
                    int bestIndex = -1;
                    float bestArea = float.MaxValue;

                    for (int j = i + 1; j < ShapeData.Count; j++) {
                        EntityCompilationData bigShape = ShapeData[j];
                        if (!bigShape.Used) {
                            // Since the list is sorted by area, once a shape is larger than the
                            // best combined area so far, no later shape can give a smaller result.
                            if (bigShape.Extent.Area > bestArea) {
                                break;
                            }

                            var test = extent;
                            test.ExpandTo(bigShape.Extent);

                            float testArea = test.Area;
                            if (testArea < bestArea) {
                                bestArea = testArea;
                                bestIndex = j;
                            }
                        }
                    }

                    if (bestIndex == -1) {
                        break;
                    }

                    EntityCompilationData currentShape = ShapeData[bestIndex];

                    entityReader.WriteEntity(shapesOutputStream, shapes[(int)currentShape.EntityId]);

                    extent.ExpandTo(currentShape.Extent);
                    currentShape.Used = true;
                    pointCount += currentShape.PointCount;

                    ShapeData[bestIndex] = currentShape;
                }

                rootNodes.Add(new VectorNode(extent, (uint)rootNodes.Count, pointCount, (uint)filePosition));
            }

            //now convert the lower order nodes into a tree format - reduce the number of nodes by combining groups of 4 nodes
            while (rootNodes.Count > 4) {
                List<VectorNode> childNodes = rootNodes;
                rootNodes = new List<VectorNode>();
                for (int i = 0; i < childNodes.Count; i += 4) {
                    rootNodes.Add(new VectorNode(childNodes, i));
                }
            }

            VectorNode indexRoot = new VectorNode(rootNodes, 0);
            indexRoot.WriteToStream(indexOutputStream);
        }


        /// <summary>
        /// Walk every shape and insert it into the Rtree
        /// </summary>
        private void ZOrderCurveIndexer(Stream indexOutputStream, IList<T> shapes, Stream shapesOutputStream, VectorEntityReader<T> entityReader) {
            // Shapes are ordered by the Z-order hash of their extent centre, in descending order,
            // so shapes near each other in space tend to share a node.
            ShapeData.Sort((one, two) => ZOrderCurve.GetHash(two.Extent).CompareTo(ZOrderCurve.GetHash(one.Extent)));

            List<VectorNode> rootNodes = new List<VectorNode>();
            // Every run of 64 sorted shapes becomes one leaf, and the node records the stream
            // position before those shapes are written.
            for (int i = 0; i < ShapeData.Count; i += VectorNode.SHAPES_PER_TILE) {
                rootNodes.Add(new VectorNode(ShapeData, i, (uint)shapesOutputStream.Position));
                // The last leaf may hold fewer than 64 shapes; the reader leaves the rest of its
                // slots at their defaults.
                for (int j = i; j < i + VectorNode.SHAPES_PER_TILE && j < ShapeData.Count; j++) {
                    entityReader.WriteEntity(shapesOutputStream, shapes[(int)ShapeData[j].EntityId]);
                }
            }

            while (rootNodes.Count > 4) {
                List<VectorNode> childNodes = rootNodes;
                rootNodes = new List<VectorNode>();
                for (int i = 0; i < childNodes.Count; i += 4) {
                    rootNodes.Add(new VectorNode(childNodes, i));
                }
            }

            // With no shapes, no root is built and the index stream stays empty.
            if (rootNodes.Count > 0) {
                VectorNode indexRoot = new VectorNode(rootNodes, 0);
                indexRoot.WriteToStream(indexOutputStream);
            }
        }
    }
}
