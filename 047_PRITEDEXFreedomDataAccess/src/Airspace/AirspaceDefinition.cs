/*
 * Defines the fixed-size binary record for one airspace as stored in a vector archive, together
 * with the text, style and extent data the vector layer reads from it. Field offsets are set by
 * hand so the struct keeps a 312-byte layout, and private fields back the point range and bounding
 * box. The label text depends on the class: glider sectors show their top altitude in feet, and
 * other classes show the class name with the description.
 */
namespace PRITEDEX.Freedom.DataAccess.Airspace
{
    using PRITEDEX.Freedom.Domain;
    using PRITEDEX.Freedom.Drawing;
    using PRITEDEX.Freedom.Service;
    using Garvelin.Components.Common;
    using Garvelin.Vector;
    using Garvelin.Vector.Domain;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Size of 312 must match the last field's offset plus its width (308 + 4); moving or
    /// widening a field means recomputing every later offset and this size.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 312)]
    [Serializable]
    public struct AirspaceDefinition : IVectorDefinition
    {
        // 64 + 128 = 192
        [FieldOffset(0)]
        public String64 Name;
        /// <summary>
        /// Kept in its fixed-size form and reached through the Description property, which converts
        /// to and from a normal string.
        /// </summary>
        [FieldOffset(64)]
        public String128 _description;
        // 192 + 4 = 196
        [FieldOffset(192)]
        public AirspaceClass Class;
        // 196 + 4 = 200
        [FieldOffset(196)]
        public int Type;
        // 200 + 4 = 204
        [FieldOffset(200)]
        public int BottomAltitudeMetres;
        // 204 + 4 = 208
        [FieldOffset(204)]
        public int TopAltitudeMetres;
        // 208 + 4 = 212
        [FieldOffset(208)]
        public int AirfieldId;
        // 212 + 4 = 216
        [FieldOffset(212)]
        public AsciiString4 AirfieldIcao;
        /// <summary>
        /// Each country code byte gets a 4-byte slot, 216 and 220, so OpTime starts on the next
        /// 4-byte boundary at 224.
        /// </summary>
        [FieldOffset(216)]
        public byte CountryIcao0;
        [FieldOffset(220)]
        public byte CountryIcao1;
        /// <summary>
        /// OpTime and Agency each take 32 bytes (224 to 256 and 256 to 288) before the private
        /// index and extent fields begin.
        /// </summary>
        [FieldOffset(224)]
        public String32 OpTime;
        [FieldOffset(256)]
        public String32 Agency;

        /// <summary>
        /// The start and length of this shape's points in the archive's shared point store, exposed
        /// together as PointsIndex.
        /// </summary>
        [FieldOffset(288)]
        private int _pointsIndexStart;
        [FieldOffset(292)]
        private int _pointsIndexLength;
        /// <summary>
        /// The bounding box is stored as four floats rather than a RectangleF so that it fits the
        /// explicit layout; ShapeExtent packs and unpacks it.
        /// </summary>
        [FieldOffset(296)]
        private float _x;
        [FieldOffset(300)]
        private float _y;
        [FieldOffset(304)]
        private float _width;
        [FieldOffset(308)]
        private float _height;

        public ResourceIndex PointsIndex
        {
            get { return new ResourceIndex(_pointsIndexStart, _pointsIndexLength); }
            set
            {
                _pointsIndexStart = value.Start;
                _pointsIndexLength = value.Length;
            }
        }

        public string Description
        {
            get { return _description.ToString(); }
            set { _description = String128.GetString128(value); }
        }

        public EnumWrapper GetStyleMappings()
        {
            return new EnumWrapper(typeof(AirspaceClass), false);
        }

        /// <summary>
        /// For a glider sector with a top altitude of 1000 metres, if Feet gives 3280.8 the text is
        /// "3281ft"; other classes produce "&lt;class text&gt; - &lt;description&gt;".
        /// </summary>
        public string GetDescription()
        {
            if (Class != AirspaceClass.GliderSector)
            {
                return Vocab.GetEnumText(Class) + " - " + _description.ToString();
            }
            
            var d = new Distance(TopAltitudeMetres, DistanceUnit.Metres);
            return Math.Round(d.Feet) + "ft";
        }

        public string GetSearchTerms()
        {
            // Relies on the ToString of the fixed-size Name and AirfieldIcao fields, giving both
            // terms in one space-separated string.
            return Name + " " + AirfieldIcao;
        }

        public int GetStyleId()
        {
            // The style id is the numeric value of Class, which lines up with the AirspaceClass
            // mapping built in GetStyleMappings.
            return (int)Class;
        }

        public RectangleF ShapeExtent
        {
            get { return new RectangleF(_x, _y, _width, _height); }
            set
            {
                _x = value.X;
                _y = value.Y;
                _width = value.Width;
                _height = value.Height;
            }
        }

        public VectorText[] TextResources
        {
            get
            {
                // The label sits at the centre of the extent; with _x = 10 and _width = 20, x is
                // 20.
                float x = _x + _width / 2f;
                float y = _y + _height / 2f;
                return new VectorText[]
                {
                    new VectorText(
                        new VectorTextInfo
                        {
                            CentrePointX = x,
                            CentrePointY = y,
                            Flags = VectorTextInfoFlags.Sheared,
                            FlagsValue = 12f
                        }, 
                        GetDescription()) { YSmcOffset = -(_width/3f)}
                };
            }
        }

        public int TextPriority
        {
            get { return 1000; }
        }
    }
}
