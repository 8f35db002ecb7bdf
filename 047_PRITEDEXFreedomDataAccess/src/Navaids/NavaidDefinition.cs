/*
 * A fixed 120-byte record for one navigation aid. Each field is pinned to a byte offset, so the
 * unsafe, serializable struct keeps one exact memory layout. Text is held in fixed-width string
 * structs and exposed through string properties, and the frequency is stored as an integer scaled
 * by 1000. The IVectorDefinition members feed the vector layer: the name gives the description and
 * search text, the navaid type is the style id, and the points index and extent locate the shape.
 */
using System;
using Garvelin.Vector.Domain;
using Garvelin.Vector;
using System.Runtime.InteropServices;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.DataAccess.Navaids
{
	[StructLayout(LayoutKind.Explicit, Size=120)]
	[Serializable]
	public unsafe struct NavaidDefinition : IVectorDefinition
	{
		/// <summary>
		/// The unique identifier of this entity.
		/// </summary>
		[FieldOffset(0)]
		public Int32 Id;

		/// <summary>
		/// The next field starts at offset 72, so the name occupies 64 bytes.
		/// </summary>
		[FieldOffset(8)]
		private String64 _name;

		[FieldOffset(72)]
		private AsciiString4 _nameAbbr;	

		// NOTE: Store frequency as integer (value * 1000) to avoid decimal staying in the struct definition (gah!)
		[FieldOffset(76)]
		private Int32 _frequency;

		[FieldOffset(80)]
		public FrequencyUnit FrequencyUnit;

		[FieldOffset(84)]
		public AsciiString4 IcaoCode;

		[FieldOffset(88)]
		public NAVAIDType NavaidType;

		[FieldOffset(92)]
		public AsciiString4 AirportIcaoCode;

		[FieldOffset(96)] private ResourceIndex _pointsIndex;
		[FieldOffset(104)] private RectangleF _shapeExtent;

		public ResourceIndex PointsIndex { get { return _pointsIndex; } set { _pointsIndex = value; } }

		public string GetDescription()
		{
			return Name.ToString();
		}
  
		[NotNull]
		public string GetSearchTerms()
		{
		    return Name + " " + NameAbbr;
		}

		public int GetStyleId()
		{
			return (int)NavaidType;
		}

        public Freedom.Domain.EnumWrapper GetStyleMappings()
        {
            return new Freedom.Domain.EnumWrapper(typeof(NAVAIDType), false);
        }

		public RectangleF ShapeExtent { get { return _shapeExtent; } set { _shapeExtent = value; } }
		public VectorText[] TextResources { get { return null; } }

    public int TextPriority
    {
			get { return 1500; }
		}

		/// <summary>
		/// For example, 113.45 is stored as 113450 and read back as 113450 / 1000 = 113.45. Digits
		/// past the third decimal are truncated, and a value above about 2,147,483 makes the
		/// decimal-to-int cast throw OverflowException.
		/// </summary>
		public decimal Frequency { get { return (decimal)_frequency / 1000; } set { _frequency = (int)(value * 1000); } }
		
		public string Name { get { return _name.ToString(); } set { _name = String64.GetString64(value); } }
		public string NameAbbr { get { return _nameAbbr.ToString(); } set { _nameAbbr = new AsciiString4(value); } }

		public override string ToString()
		{
			return string.Format("[NavaidDefinition: PointsIndex={0}, ShapeExtent={1}, Frequency={2}, Name={3}, NameAbbr={4}]", PointsIndex, ShapeExtent, Frequency, Name, NameAbbr);
		}
	}
}
