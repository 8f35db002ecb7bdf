using System;
using System.Collections.Generic;

namespace Garvelin.Components.Common {
	/// <summary>
	/// Represents a single airfield
	/// </summary>
	[Serializable]
	public class Airfield : Waypoint {
		/// <summary>
		/// Airfield extends Waypoint; the airfield code is kept in the inherited Identification
		/// rather than a field of its own.
		/// </summary>
		protected string _chartFile;
		/// <summary>
		/// Frequencies, runways, fuels and approach plates are marked XmlIgnore, so they stay null
		/// after XML deserialization unless something assigns them.
		/// </summary>
		protected FrequencyCollection _freqs;
		protected string _nearCity;
		protected RunwayCollection _runways;
		protected FuelCollection _fuels;
		protected short _radius;
		protected char _pmi;
		protected float _magneticVariation;
		private bool _isSmall;
		/// <summary>
		/// Stored as whole feet; both TrafficPatternAltitude and TrafficPatternHeight read and
		/// write this one field.
		/// </summary>
		private int _traffPattAlt;
		private string _locationICAO;

		/// <summary>
		/// Ctor for creating <see cref="Airfield"/> instances by deserializing from an XML input file
		/// </summary>
		internal Airfield()
		{
		}

		/// <summary>
		/// Ctor for creating new <see cref="Airfield"/> instances and adding them to the database
		/// </summary>
		public Airfield(int id, string name, double latitude, double longitude, float altitude, string chartFile, int pathOrder, WaypointType type, string code, float magneticVariation, string nearestCity, char publicMilitary)
		: base(id, name, latitude, longitude, altitude, pathOrder, type) {
			_chartFile = chartFile;
			Identification = code;
			_pmi = publicMilitary;
			_nearCity = nearestCity;
			_magneticVariation = magneticVariation;
		}

		/// <summary>
		/// Flag indicating if this is a small airfield. Small airfields don't appear in the airfield list
		/// </summary>
		public bool IsSmall {
			get {
				return _isSmall;
			}
			set {
				_isSmall = value;
			}
		}

		/// <summary>
		/// JPG chart file for this airfield
		/// </summary>
		public string ChartFile {
			get {
				return _chartFile;
			}
			set {
				_chartFile = value;
			}
		}

		/// <summary>
		/// Radio frequencies at this airfield
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public FrequencyCollection Frequencies {
			get {
				return _freqs;
			}
			set {
				_freqs = value;
			}
		}

		/// <summary>
		/// Traffic pattern 'altitude'
		/// </summary>
		[Obsolete("Use PatternHeight. This is not an altitude (it is a height) and it does not specify units")]
		public int TrafficPatternAltitude {
			get {
				return _traffPattAlt;
			}
			set {
				_traffPattAlt = value;
			}
		}

		/// <summary>
		/// Traffic pattern 'altitude'/height
		/// </summary>
		public Distance TrafficPatternHeight {
			get {
				// The stored value is read as feet, so 1000 here comes back as a Distance of 1000
				// ft.
				return new Distance(_traffPattAlt, DistanceUnit.Feet);
			}
			set {
				// Rounded to the nearest whole foot before storage, so a 304.8 m height is stored
				// as 1000 and fractions are lost.
				_traffPattAlt = (int)(Math.Round(value.GetValue(DistanceUnit.Feet)));
			}
		}

		/// <summary>
		/// Gets or sets the locationIcao: the ICAO code for the nearest airport with TAF and METAR 
		/// series (in case this airport doesn't have a METAR and TAF itself).
		/// </summary>
		/// <value>The locationIcao.</value>
		public string LocationICAO {
			get { return _locationICAO; }
			set { _locationICAO = value; }

		}

		/// <summary>
		/// Gets or sets the airfield code
		/// </summary>
		public string Code {
			get {
				return Identification;
			}
			set {
				// Code and Identification are the same value; setting either changes both.
				Identification = value;
			}
		}

		/// <summary>
		/// Name of the nearest city
		/// </summary>
		public string NearCity {
			get {
				return _nearCity;
			}
			set {
				_nearCity = value;
			}
		}

		/// <summary>
		/// Runways at this airfield
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public RunwayCollection Runways {
			get {
				return _runways;
			}
			set {
				_runways = value;
			}
		}

		/// <summary>
		/// Fuels available at this airfield
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public FuelCollection Fuel {
			get {
				return _fuels;
			}
			set {
				_fuels = value;
			}
		}

		/// <summary>
		/// Radius (distance from airfield to its landing area)
		/// </summary>
		public short Radius {
			get {
				return _radius;
			}
			set {
				_radius = value;
			}
		}

		/// <summary>
		/// Public/military indicator (public use: "Y", military/private: "N")
		/// </summary>
		public char PMI {
			get {
				return _pmi;
			}
			set {
				_pmi = value;
			}
		}

		/// <summary>
		/// Magnetic variation at this airfield (minus is East)
		/// </summary>
		public float MagneticVariation {
			get {
				return _magneticVariation;
			}
			set {
				_magneticVariation = value;
			}
		}

		/// <summary>
		/// Approach plates available for this airfield
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public System.Collections.Generic.IList<ApproachPlateInfo> ApproachPlates {
			get; set;
		}

		/// <summary>
		/// Creates a copy of this Airfield (it has a new id)
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// Only the constructor fields are copied; frequencies, runways, fuels, plates, radius,
			// IsSmall, pattern height and LocationICAO are left at their defaults in the copy.
			return new Airfield(_id, _name, Location.Latitude, Location.Longitude, Location.AltitudeMetres, _chartFile, _pathOrder, _type, Identification, _magneticVariation, _nearCity, _pmi);
		}
	}
}
