/*
 * Lays out a runway as a fixed 80-byte record for the vector archive. Each field is placed at an
 * explicit offset, and strings are held in fixed-width types. The properties convert between these
 * raw fields and Bearing or string values. As an IVectorDefinition it describes itself as "A/B",
 * is searched by airfield id, and always uses style 0 from the single-member RunwayType.
 */
using System;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;

namespace PRITEDEX.Freedom.DataAccess.Runways
{
    /// <summary>
    /// Fixed 80-byte layout of a runway record. The shape holds three points: end A, end B and
    /// the centre. Runways are found by the id of their airfield.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 80)]
    public struct RunwayDefinition : IVectorDefinition
    {
        /// <summary>
        /// Holds the single style that GetStyleMappings exposes, so its only member matches style
        /// id 0.
        /// </summary>
        public enum RunwayType
        {
            Runway
        }

        /// <summary>
        /// The gaps between offsets give each field its room. Length and Width take 2 bytes each (8
        /// to 12), _dimension takes 32 bytes (24 to 56), and _shapeExtent fills the last 16 (64 to
        /// 80). Moving or widening a field means changing the offsets after it and the Size of 80.
        /// </summary>
        [FieldOffset(0)]
        public int AirfieldId;

        [FieldOffset(4)]
        private float _trueBearing;

        [FieldOffset(8)]
        public short Length;

        [FieldOffset(10)]
        public short Width;

        [FieldOffset(12)]
        public RunwaySurface Surface;

        /// <summary>
        /// Each end name has 4 bytes: _endA uses 16 to 20 and _endB uses 20 to 24.
        /// </summary>
        [FieldOffset(16)]
        private AsciiString4 _endA;

        [FieldOffset(20)]
        private AsciiString4 _endB;

        [FieldOffset(24)]
        private String32 _dimension;

        [FieldOffset(56)]
        private ResourceIndex _pointsIndex;

        [FieldOffset(64)]
        private RectangleF _shapeExtent;

        public Bearing TrueBearing
        {
            get { return new Bearing(_trueBearing); }
            // Only the degrees are stored, as a float.
            set { _trueBearing = value.Degrees; }
        }

        public string EndA
        {
            get { return _endA.ToString(); }
            set { _endA = new AsciiString4(value); }
        }

        public string EndB
        {
            get { return _endB.ToString(); }
            set { _endB = new AsciiString4(value); }
        }

        public string Dimension
        {
            get { return _dimension.ToString(); }
            set { _dimension = String32.GetString32(value); }
        }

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
            // For example, EndA "09" and EndB "27" give "09/27".
            return EndA + "/" + EndB;
        }

        public string GetSearchTerms()
        {
            // Airfield 42 is searchable as "42", which lets runways be found by the id of their
            // airfield.
            return AirfieldId.ToString();
        }

        public int GetStyleId()
        {
            // Style 0 is RunwayType.Runway, the only entry in GetStyleMappings.
            return 0;
        }

        public EnumWrapper GetStyleMappings()
        {
            return new EnumWrapper(typeof(RunwayType), false);
        }

        public VectorText[] TextResources => null;

        public int TextPriority => 1;
    }
}
