/*
 * Defines the vehicle records the route planner stores: an abstract Vehicle with identity, speed,
 * fuel and display settings, plus Aircraft and GroundVehicle subclasses that each build a default
 * record. VehicleData is the root object persisted as XML, holding both vehicle lists and the id
 * of the active one. VehicleContainer wraps a single vehicle so its concrete type survives
 * serialisation. Copy gives a shallow clone, while CopyTo moves only base fields into another
 * instance.
 */
using System;
using Garvelin.Components.Common;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Garvelin.RoutePlan
{
	public class ICAODesignator
	{
		public string ICAO {
			get; set;
		}	
		public string Manufactor {
			get; set;
		}	
		public string Description {
			get; set;
		}
	}
	
	public class Aircraft : Vehicle
	{
		/// <summary>
		/// IsSetup compares against this name, so a vehicle still called Default counts as not set
		/// up.
		/// </summary>
		const string DEFAULT_NAME = "Default";
		
		/// <summary>
		/// The object initialiser runs after the Vehicle constructor, so the units stay USGallons
		/// and Knots; each call gets a fresh Guid, so two defaults do not share an Id.
		/// </summary>
		public static Aircraft CreateDefaultVehicle ()
		{
			return new Aircraft () {
				Id = Guid.NewGuid (),
				Name = DEFAULT_NAME,
				CruiseSpeed = new Speed (100.0f, SpeedUnit.Knots),
				HourlyFuel = new Volume (30.0f, VolumeUnit.USGallons),
				StartFuel = new Volume (100.0f, VolumeUnit.USGallons),
				CurrentFuel = new Volume (100.0f, VolumeUnit.USGallons),
				MinReserveFuel = new Volume (20.0f, VolumeUnit.USGallons),
				WakeCategory = WakeTurbulenceCategory.Light,
				ComNavEquipment = ComNavEquipment.Standard,
				SurveillanceEquipmentA = SurveillanceEquipment.ModeC,
				SurveillanceEquipmentB = SurveillanceEquipment.None,
				FreeCirculationInEU = true,
				LessThan8000Kg = true,
				Colours = "",
				IcaoTypeName = "",
				SerialNumber = "",
				CountryOfRegistration = "GB"
			};
		}

		public string IcaoTypeName {
			get; set;
		}
		
		public WakeTurbulenceCategory WakeCategory {
			get; set;
		}
		
		public ComNavEquipment ComNavEquipment {
			get; set;
		}
		
		public SurveillanceEquipment SurveillanceEquipmentA {
			get; set;
		}
		
		public SurveillanceEquipment SurveillanceEquipmentB {
			get; set;
		}
		
		public string Colours {
			get; set;
		}
		
		public Radio Radios {
			get; set;
		}
		
		public SurvivalEquipment SurvivalEquipment {
			get; set;
		}
		
		public LifeJackets LifeJackets {
			get; set;
		}
		
		public int DinghiesCarried {
			get; set;
		}
		
		public int DinghiesTotalCapacity {
			get; set;
		}
		
		public bool DinghiesAreCovered {
			get; set;
		}
		
		public string DinghyColours {
			get; set;
		}
		
		/// <summary>
		/// The comparison ignores case, so "default" or "DEFAULT" also count as not set up, as does
		/// a null or empty name.
		/// </summary>
		public bool IsSetup ()
		{
			return !String.IsNullOrEmpty(Name) && String.Compare(Name, DEFAULT_NAME, true) != 0;
		}
		
		public bool AlwaysLog {
			get; set;
		}
		
		public Volume DiversionFuel {
			get; set;
		}
		
		public Volume DirectToFuelBurn {
			get; set;
		}
		
		public Volume HoldingFuel {
			get; set;
		}
		
		public Volume StartupTaxiTakeoffFuel {
			get; set;
		}
		
		public int StartupTaxiTakeoffTimeSeconds {
			get; set;
		}
		
		public string Make {
			get; set;
		}
		
		public bool FreeCirculationInEU {
			get; set;
		}
		
		public bool LessThan8000Kg {
			get; set;
		}
		
		public string CountryOfRegistration {
			get; set;
		}
		
		public string Owner {
			get; set;
		}
	}

	public class GroundVehicle : Vehicle
	{
		public static GroundVehicle CreateDefaultVehicle ()
		{
			// Same figures as the aircraft default but with no aircraft-only fields; the name is
			// the literal "Default".
			return new GroundVehicle () {
				Id = Guid.NewGuid (),
				Name = "Default",
				CruiseSpeed = new Speed (100.0f, SpeedUnit.Knots),
				HourlyFuel = new Volume (30.0f, VolumeUnit.USGallons),
				StartFuel = new Volume (100.0f, VolumeUnit.USGallons),
				CurrentFuel = new Volume (100.0f, VolumeUnit.USGallons),
				MinReserveFuel = new Volume (20.0f, VolumeUnit.USGallons)
			};
		}
	}

	public abstract class Vehicle
	{
		/// <summary>
		/// Runtime-only: XmlIgnore keeps it out of saved files, so after loading it holds its
		/// default value.
		/// </summary>
		[XmlIgnore]
		public RegNameChoiceType EnumType;
		
		/// <summary>
		/// Units default here; object initialisers and the XML serializer overwrite them after
		/// construction.
		/// </summary>
		public Vehicle ()
		{
			FuelUnits = VolumeUnit.USGallons;
			SpeedUnits = SpeedUnit.Knots;
		}
		
		public Guid Id {
			get; set;
		}
		
		public string Name {
			get; set;
		}
		
		public string SerialNumber { get; set; }

		public string Identifier { get; set; }
		
		public Speed CruiseSpeed { get; set; }
		
		public Volume HourlyFuel { get; set; }
		
		public Volume StartFuel { get; set; }
		
		private Volume _currentFuel;
		public Volume CurrentFuel {
			get {
				return _currentFuel;
			}
			// The level in litres goes to the settings only when the vehicle is made active (see
			// VehicleManager.ActiveVehicle), so loading or copying vehicles leaves it alone.
			set {
				_currentFuel = value;
			}
		}
		
		public Volume MinReserveFuel { get; set; }
		
		public string IcaoFlightPlanType { get; set; }
		
		public int TrackingColourIndex { get; set; }

		public bool DoNotTint { get; set; }
		
		public bool DoNotRotate { get; set; }
		
		public VolumeUnit FuelUnits { get; set; }
		
		public SpeedUnit SpeedUnits { get; set; }
		
		public Vehicle Copy ()
		{
			// Shallow: any reference-typed values are shared with the original, and the concrete
			// subclass and EnumType are kept, unlike with CopyTo.
			return (Vehicle)this.MemberwiseClone();
		}
		
		/// <summary>
		/// Copies only base Vehicle fields; aircraft-only fields such as equipment or registration
		/// are not carried across.
		/// </summary>
		public void CopyTo(Vehicle that)
		{
			// Id is copied as well, so afterwards both objects carry the same identity.
			that.Id = this.Id;
			that.Name = this.Name;
			that.SerialNumber = this.SerialNumber;
			that.Identifier = this.Identifier;
			that.CruiseSpeed = this.CruiseSpeed;
			that.HourlyFuel = this.HourlyFuel;
			that.StartFuel = this.StartFuel;
			that.CurrentFuel = this.CurrentFuel;
			that.MinReserveFuel = this.MinReserveFuel;
			that.IcaoFlightPlanType = this.IcaoFlightPlanType;
			that.TrackingColourIndex = this.TrackingColourIndex;
			that.FuelUnits = this.FuelUnits;
			that.SpeedUnits = this.SpeedUnits;
			that.DoNotTint = this.DoNotTint;
			that.DoNotRotate = this.DoNotRotate;
		}
	}
	
	/// <summary>
	/// Root object saved by VehicleManager; the constructor gives empty lists so a new instance
	/// never holds null collections.
	/// </summary>
	public class VehicleData
	{
		public VehicleData ()
		{
			this.Aircraft = new List<Aircraft> ();
			this.GroundVehicles = new List<GroundVehicle> ();
		}

		public List<Aircraft> Aircraft {
			get; set;
		}
		
		public List<GroundVehicle> GroundVehicles {
			get; set;
		}
		
		/// <summary>
		/// Guid.Empty means no active vehicle has been chosen yet.
		/// </summary>
		public Guid ActiveVehicleId {
			get; set;
		}
	}
	
	public class VehicleContainer
	{	
		public static VehicleContainer FromVehicle (Vehicle vehicle)
		{
			return new VehicleContainer () {
				Vehicle = vehicle
			};
		}

		/// <summary>
		/// The two XmlElement attributes map the abstract property to concrete element names, so
		/// reading a file rebuilds an Aircraft or GroundVehicle rather than failing on the abstract
		/// type.
		/// </summary>
		[XmlElement(typeof(Aircraft))]
		[XmlElement(typeof(GroundVehicle))]
		public Vehicle Vehicle {
			get; set;
		}
	}
}
