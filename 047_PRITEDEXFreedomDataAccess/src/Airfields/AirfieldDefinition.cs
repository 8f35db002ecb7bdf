/*
 * Holds one airfield record as a fixed 1104-byte value for the airfield vector archive: id, name,
 * ICAO code, altitudes, fuel and repair data, up to forty frequencies, a points index and a shape
 * extent. The importer fills it through the property setters and passes it to the archive builder.
 * Readers wrap it in AirfieldWrapper. The explicit offsets, not the order of the declarations,
 * decide where each value sits, so moving an offset or resizing a member changes the stored
 * record. Name reads back upper-cased, and the ICAO code reads back without trailing whitespace.
 */
using System;
using System.Runtime.InteropServices;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Drawing;

namespace PRITEDEX.Freedom.DataAccess.Airfields
{
	[Serializable]
	[StructLayout(LayoutKind.Explicit, Size = 1104)]
	public struct AirfieldDefinition : IVectorDefinition
	{
		public enum AirfieldType
		{
			Airfield
		}

		[FieldOffset(0)]
		public int Id;

		/// <summary>
		/// The name occupies bytes 8 to 71, and the ICAO code starts at 72. Frequencies runs from
		/// 104 for 964 bytes, ending at 1068, before the altitude at 1072.
		/// </summary>
		[FieldOffset(8)]
		private String64 _name;
			
		[FieldOffset(1072)]
		private int _altitude;

		[FieldOffset(1076)]
		private ResourceIndex _pointsIndex;

		[FieldOffset(72)]
		private AsciiString8 _icaoCode;

		[FieldOffset(80)]
		private char _pmiId;
			
		[FieldOffset(84)]
		private int _patternAltitude;

		[FieldOffset(88)]
		private FuelType _fuelTypes;

		[FieldOffset(92)]
		private FuelType _fuelTypesRequest;

		[FieldOffset(96)]
		private RepairCategory _repairCategory;

		[FieldOffset(104)]
		private Frequencies _frequencies;

		[FieldOffset(1084)]
		private RectangleF _shapeExtent;

		[FieldOffset(1100)]
		private int _placeholder0;

		public int Altitude
		{
			get
			{
				return _altitude;
			}
			set
			{
				_altitude = value;
			}
		}

		public string Name
		{
			get
			{
				// Upper-cased on every read while the setter stores the text as given, so a name
				// set as "Oxford" reads back as "OXFORD".
				return _name.ToString().ToUpperInvariant();
			}
			set
			{
				_name = String64.GetString64(value);
			}
		}

		public string IcaoCode
		{
			get
			{
				// TrimEnd strips trailing whitespace from the eight-character store, so the value
				// read back can be shorter than the one written.
				return _icaoCode.ToString().TrimEnd();
			}
			set
			{
				_icaoCode = new AsciiString8(value);
			}
		}

		public char PmiId
		{
			get
			{
				return _pmiId;
			}
			set
			{
				_pmiId = value;
			}
		}

		public int PatternAltitude
		{
			get
			{
				return _patternAltitude;
			}
			set
			{
				_patternAltitude = value;
			}
		}

		public FuelType FuelTypes
		{
			get
			{
				return _fuelTypes;
			}
			set
			{
				_fuelTypes = value;
			}
		}

		public FuelType FuelTypesRequest
		{
			get
			{
				return _fuelTypesRequest;
			}
			set
			{
				_fuelTypesRequest = value;
			}
		}

		public RepairCategory RepairCategory
		{
			get
			{
				return _repairCategory;
			}
			set
			{
				_repairCategory = value;
			}
		}

		public Frequencies Frequencies
		{
			get
			{
				return _frequencies;
			}
			set
			{
				_frequencies = value;
			}
		}

		public ResourceIndex PointsIndex
		{
			get
			{
				return _pointsIndex;
			}
			set
			{
				_pointsIndex = value;
			}
		}

        public void SetDescription(string value)
		{
			// Writes the same field as the Name setter.
			_name = String64.GetString64(value);
		}

		public string GetDescription()
		{
			return Name;
		}

        public string GetSearchTerms()
		{
			// Uses the raw ICAO string rather than the trimmed IcaoCode, so trailing whitespace in
			// the store stays in the search text.
			return GetDescription() + " " + _icaoCode.ToString();
		}

		public int GetStyleId()
		{
			// Always style 0, which matches the single AirfieldType member returned by
			// GetStyleMappings.
			return 0;
		}

		public EnumWrapper GetStyleMappings()
		{
			return new EnumWrapper(typeof(AirfieldType), false);
		}

		public RectangleF ShapeExtent
		{
			get
			{
				return _shapeExtent;
			}
			set
			{
				_shapeExtent = value;
			}
		}

		public VectorText[] TextResources => null;

		public int TextPriority => 2000;

		public override string ToString()
		{
			return $"[AirfieldDefinition: Altitude={Altitude}, Name={Name}, IcaoCode={IcaoCode}, PmiId={PmiId}, PatternAltitude={PatternAltitude}, FuelTypes={FuelTypes}, FuelTypesRequest={FuelTypesRequest}, RepairCategory={RepairCategory}, Frequencies={Frequencies}, PointsIndex={PointsIndex}, ShapeExtent={ShapeExtent}, TextResources={TextResources}, TextPriority={TextPriority}]";
		}
	}
}
