/*
 * Fixed record of one detailed-airfield object for the vector store: the index of its points in a
 * resource and its extent, with no text, description or search terms, and a single style.
 */
using System.Runtime.InteropServices;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;

namespace PRITEDEX.Freedom.DataAccess.DetailedAirfields
{
    /// <summary>
    /// Fixed 24-byte layout of one object of an airfield's ground layout: its points and their
    /// extent, drawn in the one style of the detailed-airfield layer.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 24)]
    public struct DetailedAirfieldObjectDefinition : IVectorDefinition
    {
        /// <summary>
        /// Holds one member, so style id 0 from GetStyleId always maps to DetailedAirfieldObject.
        /// </summary>
        public enum DetailedAirfieldObjectType
        {
            DetailedAirfieldObject
        }

        [FieldOffset(0)]
        private ResourceIndex _pointsIndex;

        /// <summary>
        /// The extent begins at byte 8, which leaves the first 8 bytes of the 24-byte record to the
        /// points index.
        /// </summary>
        [FieldOffset(8)]
        private RectangleF _shapeExtent;

        public ResourceIndex PointsIndex
        {
            get { return _pointsIndex; }
            set { _pointsIndex = value; }
        }

        public RectangleF ShapeExtent
        {
            get { return _shapeExtent; }
            set { _shapeExtent = value; }
        }

        public string GetDescription()
        {
            return string.Empty;
        }

        public string GetSearchTerms()
        {
            return string.Empty;
        }

        public int GetStyleId()
        {
            return 0;
        }

        public EnumWrapper GetStyleMappings()
        {
            return new EnumWrapper(typeof(DetailedAirfieldObjectType), false);
        }

        /// <summary>
        /// Null rather than an empty array: these objects carry no label text.
        /// </summary>
        public VectorText[] TextResources => null;

        public int TextPriority => 0;
    }
}
