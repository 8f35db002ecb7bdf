/*
 * Fixed 36-byte obstruction record used as a vector entity, whose style id is simply its Type
 * field. Type keeps its stored value unless ShowPointsAsIcons is set to false. It is then replaced
 * by a height-band style, chosen from TopMetres minus BottomMetres and from whether the current
 * Type marks a point or a line. ObstructionType makes that point-or-line call by comparing Type
 * with LineDefaultString.
 */
using System.Runtime.InteropServices;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Components.Common.Extensions;
using Garvelin.Vector;
using Garvelin.Vector.Domain;

namespace PRITEDEX.Freedom.DataAccess.Obstructions
{
    /// <summary>
    /// Explicit offsets fix the 36-byte layout that stored records depend on: Id at 0, an
    /// eight-byte points index at 4, a sixteen-byte extent at 12, Type at 28, and short heights at
    /// 32 and 34.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 36)]
    public struct ObstructionDefinition2 : IVectorDefinition
    {
        [FieldOffset(0)]
        public int Id;

        [FieldOffset(4)]
        private ResourceIndex _resourceIndex;

        [FieldOffset(12)]
        private RectangleF _shapeExtent;

        [FieldOffset(28)]
        public int Type;

        [FieldOffset(32)]
        public short BottomMetres;

        [FieldOffset(34)]
        public short TopMetres;

        public ResourceIndex PointsIndex
        {
            get { return _resourceIndex; }
            set { _resourceIndex = value; }
        }

        public string GetDescription()
        {
            return Id.ToString();
        }

        public string GetSearchTerms()
        {
            return null;
        }

        /// <summary>
        /// Returns Type as is, so once ShowPointsAsIcons is set to false this is a height-band
        /// style rather than the stored one.
        /// </summary>
        public int GetStyleId()
        {
            return Type;
        }

        /// <summary>
        /// Integer division puts the span into ten-metre bands: Top 57 and Bottom 0 give 57 / 10 =
        /// 5, so a point gets PointHeight5String and a line LineHeight5String. Spans of 100 m or
        /// more fall to the default Height10 styles, as does a negative quotient such as -15 / 10 =
        /// -1.
        /// </summary>
        private int GetHeightStyle(ObstructionType type)
        {
            switch ((TopMetres - BottomMetres) / 10)
            {
                case 0:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight0String
                               : (int)ObstructionStyle2.LineHeight0String;
                case 1:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight1String
                               : (int)ObstructionStyle2.LineHeight1String;
                case 2:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight2String
                               : (int)ObstructionStyle2.LineHeight2String;
                case 3:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight3String
                               : (int)ObstructionStyle2.LineHeight3String;
                case 4:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight4String
                               : (int)ObstructionStyle2.LineHeight4String;
                case 5:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight5String
                               : (int)ObstructionStyle2.LineHeight5String;
                case 6:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight6String
                               : (int)ObstructionStyle2.LineHeight6String;
                case 7:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight7String
                               : (int)ObstructionStyle2.LineHeight7String;
                case 8:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight8String
                               : (int)ObstructionStyle2.LineHeight8String;
                case 9:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight9String
                               : (int)ObstructionStyle2.LineHeight9String;
                default:
                    return type == ObstructionType.Single
                               ? (int)ObstructionStyle2.PointHeight10String
                               : (int)ObstructionStyle2.LineHeight10String;
            }
        }

        public RectangleF ShapeExtent
        {
            get { return _shapeExtent; }
            set
            {
                _shapeExtent = value;
            }
        }

        public EnumWrapper GetStyleMappings()
        {
            return new EnumWrapper(typeof(ObstructionStyle2), false);
        }

        public VectorText[] TextResources
        {
            get { return null; }
        }

        public int TextPriority
        {
            get { return 1; }
        }

        /// <summary>
        /// Any Type numerically below LineDefaultString counts as a single point; everything else
        /// counts as a line.
        /// </summary>
        public ObstructionType ObstructionType
        {
            get
            {
                if (Type < (int)ObstructionStyle2.LineDefaultString)
                {
                    return ObstructionType.Single;
                }
                return ObstructionType.Line;
            }
        }

        /// <summary>
        /// Write-only: false overwrites Type with the height-band style, picking point or line from
        /// the old Type; true leaves Type unchanged. As this is a struct, only the copy it is set
        /// on changes.
        /// </summary>
        public bool ShowPointsAsIcons
        {
            set
            {
                if (!value)
                {
                    Type = GetHeightStyle(ObstructionType);
                }
            }
        }
    }
}
