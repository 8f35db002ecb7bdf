/*
 * Entity type for named map features: a name, a bounding extent, a feature kind, and the span its
 * points take in a separate point store.
 */
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;

// ReSharper disable once CheckNamespace

namespace Garvelin.Vector.Domain
{
    [System.Serializable]
    public struct VectorShape : IVectorDefinition
    {
        /// <summary>
        /// The style id is this enum's ordinal, from Motorway 0 through Coastline 12, so reordering
        /// or inserting members changes the ids of stored shapes.
        /// </summary>
        public enum VectorDataType
        {
            Motorway,
            DualCarriageway,
            PrimaryRoad,
            SecondaryRoad,
            TertiaryRoad,
            ResidentialRoad,
            Waterway,
            Railway,
            BigTown,
            SmallTown,
            Village,
            Woodland,
            Coastline,
        }

        public String128 Name;
        public RectangleF ShapeExtent { get; set; }
        public VectorDataType DataType;
        public ResourceIndex PointsIndex { get; set; }



        public string GetDescription()
        {
            return Name.ToString();
        }

        public string GetSearchTerms()
        {
            return GetDescription();
        }

        public int GetStyleId()
        {
            return (int) DataType;
        }

        public EnumWrapper GetStyleMappings()
        {
            return new EnumWrapper(typeof(VectorDataType), false);
        }

        /// <summary>
        /// No text resources are supplied, and every shape has the same text priority of 1.
        /// </summary>
        public VectorText[] TextResources { get { return null; } }
        public int TextPriority { get { return 1; } }
    }
}
