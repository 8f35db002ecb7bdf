#region Using Directives

using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Settings;
using System.Collections.Generic;
using PRITEDEX.Freedom.Domain;
using Garvelin.IO.Archive;
using Garvelin.IO.Serialisation;
using Garvelin.IO;
using PRITEDEX.Freedom.Service;
using Garvelin.Common;


#endregion Using Directives

namespace PRITEDEX.Freedom.Domain
{
	/// <summary>
	/// Profile of one aircraft, written to XML inside an archive file; two profiles are equal
	/// exactly when their registrations match.
	/// </summary>
	[Serializable]
	public class Aircraft
	{
		private Speed _bestClimbRateOfClimb;

		private Speed _bestClimbSpeed;

		private Distance _centreOfGravityMax;

		private Distance _centreOfGravityMin;

		private Speed _cruiseSpeed;

		private Distance _emptyCentreOfGravity;

		private Weight _emptyWeight;

		private Distance _fuelArm;

		private FuelType _fuelType;

		private Distance _lowestCentreOfGravityAtMaxWeight;

		private Speed _maneuveringSpeed;

		private Weight _maxWeightAtMinCentreOfGravity;

		private Weight _maximumTakeoffWeight;

		private Speed _neverExeedSpeed;

		private Weight _userfulLoad;

        private Volume _maximumFuel;

        private Volume _cruiseHourlyFuelBurn;

        private Volume _climbHourlyFuelBurn;

		#region Construction

		/// <summary>
		/// Speeds, weights and fuel figures start with set values so a new profile never holds a
		/// null measurement; centre-of-gravity figures and the max weight at minimum centre of
		/// gravity start from parameterless measurements.
		/// </summary>
		public Aircraft()
		{
			this.WeightBalanceArms = new List<WeightBalanceArm>();
			this._emptyWeight = new Weight(0.0f, WeightUnit.Kilograms);
			this._maximumTakeoffWeight = new Weight(0.0f, WeightUnit.Kilograms);
			this.SpeedUnits = SpeedUnit.Knots;
			this._maneuveringSpeed = Speed.Zero;
			this._cruiseSpeed = new Speed(100.0f, SpeedUnit.Knots);
			this._neverExeedSpeed = new Speed(100.0f, SpeedUnit.Knots);
			this._bestClimbSpeed = new Speed(80.0f, SpeedUnit.Knots);
			this._userfulLoad = new Weight(0.0f, WeightUnit.Kilograms);
			this._emptyCentreOfGravity = new Distance();
			this._centreOfGravityMax = new Distance();
			this._centreOfGravityMin = new Distance();
			this._lowestCentreOfGravityAtMaxWeight = new Distance();
			this._maxWeightAtMinCentreOfGravity = new Weight();
			this._bestClimbRateOfClimb = new Speed(1000.0f, SpeedUnit.FeetPerMinute);
			this._fuelType = FuelType.Avgas100LL;
            // Fuel Information
            this._maximumFuel = new Volume(100.0f, VolumeUnit.USGallons);
            this._cruiseHourlyFuelBurn = new Volume(25.0f, VolumeUnit.USGallons);
            this._climbHourlyFuelBurn = new Volume(35.0f, VolumeUnit.USGallons);
            this._fuelArm = new Distance(0.0f, DistanceUnit.Inches);
        }

		#endregion Construction

		#region Public

		public string Registration { get; set; }

		public string Manufacturer { get; set; }

		public string Model { get; set; }

		public int Year { get; set; }

		/// <summary>
		/// The picture is stored as its own archive entry rather than in the XML, so it is left out
		/// of serialisation.
		/// </summary>
		[XmlIgnore]
		public byte[] ImageBytes { get; set; }

		[XmlIgnore]
		public Bitmap Image
		{
			// Each read decodes a new Bitmap from the bytes, so callers own and should dispose the
			// result; null bytes make the MemoryStream constructor throw.
			get
			{
				MemoryStream bytes = new MemoryStream(ImageBytes);
				return (Bitmap)Bitmap.FromStream(bytes);
			}
		}

		/// <summary>
		/// This property exists only because the XMLSerialiser does not currently support
		/// Garvelin.Components.Common.MeasurementBase named complex types. Once it does we
		/// can remove this property.
		/// </summary>
		public float EmptyWeightKilograms
		{
			// Reads and writes go through the same Weight object as EmptyWeight, so the XML value
			// and the typed property always agree.
			get { return this._emptyWeight.Kgs; }
			set { this._emptyWeight.Kgs = value; }
		}

		/// <summary>
		/// Hidden from XML because EmptyWeightKilograms carries the value; setting a new Weight
		/// here replaces what EmptyWeightKilograms then reports.
		/// </summary>
		[XmlIgnore]
		public Weight EmptyWeight
		{
			get { return _emptyWeight; }
			set { _emptyWeight = value; }
		}

		public Distance EmptyCentreOfGravity
		{
			get { return _emptyCentreOfGravity; }
			set { _emptyCentreOfGravity = value; }
		}

		/// <summary>
		/// This property exists only because the XMLSerialiser does not currently support
		/// Garvelin.Components.Common.MeasurementBase named complex types. Once it does we
		/// can remove this property.
		/// </summary>
		public float MaximumTakeoffWeightKilograms
		{
			get { return this._maximumTakeoffWeight.Kgs; }
			set { this._maximumTakeoffWeight.Kgs = value; }
		}

		/// <summary>
		/// Serialised only through MaximumTakeoffWeightKilograms.
		/// </summary>
		[XmlIgnore]
		public Weight MaximumTakeoffWeight
		{
			get { return _maximumTakeoffWeight; }
			set { _maximumTakeoffWeight = value; }
		}

		/// <summary>
		/// 	<para>
		/// This property is a collection of individual components to
		/// be used for weight balance. The weight balance tool
		/// normally has a default front seat pilot arm, other front
		/// seat pilot arm, back seat arm, baggage arm, and at least
		/// one fuel tank. However each aircraft may have more/less
		/// fuel tanks, seating positions, cargo holds etc and this
		/// property is a more flexible way to capture this.
		/// </para>
		/// 	<para>
		/// Note that the order of the resulting list in the weight
		/// balance tool is as they appear in this collection.
		/// </para>
		/// </summary>
		/// <value>List of WeightBalanceArms.</value>
		/// <seealso cref="PRITEDEX.Freedom.Domain.WeightBalanceArm"></seealso>
		public List<WeightBalanceArm> WeightBalanceArms { get; set; }

		/// <summary>
		/// This property exists only because the XMLSerialiser does not currently support
		/// Garvelin.Components.Common.MeasurementBase named complex types. Once it does we
		/// can remove this property.
		/// </summary>
		public float UsefulLoadKilograms
		{
			get { return this._userfulLoad.Kgs; }
			set { this._userfulLoad.Kgs = value; }
		}

		public bool HasRetractableLandingGear { get; set; }

		/// <summary>
		/// Serialised only through UsefulLoadKilograms.
		/// </summary>
		[XmlIgnore]
		public Weight UsefulLoad
		{
			get { return _userfulLoad; }
			set { _userfulLoad = value; }
		}

		public Distance CentreOfGravityMax
		{
			get { return _centreOfGravityMax; }
			set { _centreOfGravityMax = value; }
		}

		public Distance CentreOfGravityMin
		{
			get { return _centreOfGravityMin; }
			set { _centreOfGravityMin = value; }
		}

		public Distance LowestCentreOfGravityAtMaxWeight
		{
			get { return _lowestCentreOfGravityAtMaxWeight; }
			set { _lowestCentreOfGravityAtMaxWeight = value; }
		}

		/// <summary>
		/// Serialised only through MaxWeightAtMinCentreOfGravityKilograms.
		/// </summary>
		[XmlIgnore]
		public Weight MaxWeightAtMinCentreOfGravity
		{
			get { return _maxWeightAtMinCentreOfGravity; }
			set { _maxWeightAtMinCentreOfGravity = value; }
		}

		/// <summary>
		/// This property exists only because the XMLSerialiser does not currently support
		/// Garvelin.Components.Common.MeasurementBase named complex types. Once it does we
		/// can remove this property.
		/// </summary>
		public float MaxWeightAtMinCentreOfGravityKilograms
		{
			get { return this._maxWeightAtMinCentreOfGravity.Kgs; }
			set { this._maxWeightAtMinCentreOfGravity.Kgs = value; }
		}

		public Speed BestClimbRate
		{
			get { return _bestClimbRateOfClimb; }
			set { _bestClimbRateOfClimb = value; }
		}

		public FuelType FuelType
		{
			get { return _fuelType; }
			set { _fuelType = value; }
		}

		public Volume MaximumFuel
		{
			get { return _maximumFuel; }
			set { _maximumFuel = value; }
		}

		public Volume CruiseHourlyFuelBurn
		{
			get { return _cruiseHourlyFuelBurn; }
			set { _cruiseHourlyFuelBurn = value; }
		}
		
		public Volume ClimbHourlyFuelBurn
		{
			get { return _climbHourlyFuelBurn; }
			set { _climbHourlyFuelBurn = value; }
		}

		public Distance FuelArm
		{
			get { return _fuelArm; }
			set { _fuelArm = value; }
		}

		public Speed ManeuveringSpeed
		{
			get { return _maneuveringSpeed; }
			set { _maneuveringSpeed = value; }
		}

		public Speed CruiseSpeed
		{
			get { return _cruiseSpeed; }
			set { _cruiseSpeed = value; }
		}

		public Speed NeverExeedSpeed
		{
			get { return _neverExeedSpeed; }
			set { _neverExeedSpeed = value; }
		}

		public Speed BestClimbSpeed
		{
			get { return _bestClimbSpeed; }
			set { _bestClimbSpeed = value; }
		}

		public SpeedUnit SpeedUnits { get; set; }

		#region object overrides

		/// <summary>
		/// Identity is the registration alone, so two profiles with different figures but the same
		/// registration compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			Aircraft otherAircraft = obj as Aircraft;
			return otherAircraft != null && otherAircraft.Registration == Registration;
		}

		/// <summary>
		/// Throws when Registration is null, so a profile must have a registration before it is
		/// used as a dictionary or set key.
		/// </summary>
		public override int GetHashCode()
		{
			return Registration.GetHashCode();
		}

		#endregion object overrides

		#endregion Public
	}
}
