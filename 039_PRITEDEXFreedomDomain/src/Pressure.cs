using System;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
	/// <summary>Provides Pressure units and conversion functions between ICAO standard pressure units</summary>
	/// <remarks>All accessor methods, and constructor are evaluated to SI pressure units</remarks>
	public class Pressure
	{
		#region Fields

		/// <summary>
		/// Stored only in pascals; every unit is read and written through this value.
		/// </summary>
		private double _pascals;

		public Pressure(double val, PressureUnit unit)
		{
			UpdatePressure(val,unit);
		}
		#endregion
		
		#region Methods
		public static Pressure InternationalStandardAtmosphere
		{
			// A new instance on each read, so callers may change it freely. 1013.25 mb is 101325
			// Pa.
			get {return new Pressure(1013.25, PressureUnit.MilliBars );}
		}
	
		/// <summary>
		/// Calculates the pressure at the given altitude
		/// Reference, http://psas.pdx.edu/RocketScience/BarometricPressureAltitude.pdf
		/// Equations specified in ICAO atmosphere but known elsewhere
		/// Altitude here is height above sealevel.
		/// </summary>
		/// <returns>pressure</returns>
		public static Pressure FromAltitude(Pressure surfacePressure,Distance altitude)
		{
			// p = p0 * (1 - 6.87535e-6 * feet)^5.2561. Example: 10000 ft at 1013.25 mb gives about
			// 696.8 mb. Above about 145,400 ft the base turns negative and Math.Pow returns NaN.
			return new Pressure(surfacePressure.MilliBar*
				Math.Pow(1- (6.87535*.000001)*altitude.Feet, 5.2561), PressureUnit.MilliBars);
		}

		public static Pressure FromAltitude(Distance altitude)
		{
			return FromAltitude(InternationalStandardAtmosphere, altitude);
		}
	
		/// <summary>
		/// Sets the pressure in pascals (SI) from a value in the given unit
		/// </summary>
		private void UpdatePressure(double val, PressureUnit unit)
		{
			// A unit outside this switch leaves the value unchanged, so 0 when called from the
			// constructor.
			switch (unit)
			{
				case PressureUnit.InchesOfMercury:
					_pascals = val  * 3386;
					break;
				case PressureUnit.MillimetersOfMercury:
					_pascals = val  * 133.322368;
					break;
				case PressureUnit.MilliBars:
					_pascals = val  * 100;
					break;
				case PressureUnit.StandardAtmosphere:
					_pascals = val  * 101325;
					break;
				case PressureUnit.Bar:
					_pascals = val  * 100000;
					break;
			}
		}
	
		private double GetPressue(PressureUnit unit)
		{
			switch (unit)
			{
				case PressureUnit.InchesOfMercury:
					return _pascals/3386;
				case PressureUnit.MillimetersOfMercury:
					return _pascals/133.322368;
				case PressureUnit.MilliBars:
					return  _pascals/100;
				case PressureUnit.StandardAtmosphere:
					return  _pascals/101325;
				case PressureUnit.Bar:
					return  _pascals/100000;
			}
			// Reached only for units outside the switch.
			return -1;
		}
		#endregion
		
		#region Properties
		public double InchesOfMercury
		{
			get { return GetPressue(PressureUnit.InchesOfMercury); }
			set { UpdatePressure( value,PressureUnit.InchesOfMercury);}
		}

		public double MillimetersOfMercury
		{
			get {return GetPressue(PressureUnit.MillimetersOfMercury);}
			set { UpdatePressure(value, PressureUnit.MillimetersOfMercury); }
		}

		public double MilliBar
		{
			get {return GetPressue(PressureUnit.MilliBars);}
			set { UpdatePressure(value, PressureUnit.MilliBars); }
		}

		public double StandardAtmosphere
		{
			get {return GetPressue(PressureUnit.StandardAtmosphere);}
			set { UpdatePressure(value, PressureUnit.StandardAtmosphere); }
		}

		public double Bar
		{
			get {return GetPressue(PressureUnit.Bar);}
			set { UpdatePressure(value, PressureUnit.Bar); }
		}
	
		#endregion

		#region Methods
		public Distance ToAltitude(Pressure pressureSeaLevel)
		{
			// Inverse of FromAltitude, using slightly different constants, so a round trip is not
			// exact; the result is narrowed to float. Example: 696.8 mb against 1013.25 gives
			// about 10000 ft, and equal pressures give 0.
			return new Distance((float)((Math.Pow( (double)10.0,(Math.Log10((MilliBar/pressureSeaLevel.MilliBar))/5.2558797))-1)/ (-6.8755856 * (.0001 / 100))), DistanceUnit.Feet);
		}

		public Distance ToAltitude()
		{
			return ToAltitude(InternationalStandardAtmosphere);
		}
		#endregion
	}
}
