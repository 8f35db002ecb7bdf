using System;

namespace Garvelin.Components.Common {
	/// <summary>
	/// A generic fuel which can hold weights and volumes
	/// </summary>
	public class Fuel {
		FuelType _type;
		bool _priorRequest;
		Volume _volume;

		/// <summary>
		/// No volume is set here, so Volume is null until assigned.
		/// </summary>
		public Fuel(FuelType type, bool priorRequest) {
			_type = type;
			_priorRequest = priorRequest;
		}

		/// <summary>
		/// PriorRequest is false for every constructor except the first.
		/// </summary>
		public Fuel(FuelType type, float value, VolumeUnit unit) {
			_type = type;
			_volume = new Volume(value, unit);
		}

		public Fuel(Weight weight, FuelType fuelType) {
			_type = fuelType;
			// Only the volume is stored, so the type must be set first, since the conversion
			// depends on it.
			Weight = weight;
		}

		public Fuel(FuelType fuelType, Volume volume) {
			_type = fuelType;
			_volume = volume;
		}

		/// <summary>
		/// Gets or sets the fuel type
		/// </summary>
		public FuelType Type {
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// Indicates if the fuel has to be prior ordered
		/// </summary>
		public bool PriorRequest {
			get { return _priorRequest; }
		}

		/// <summary>
		/// Gets or sets volume of the fuel
		/// </summary>
		public Volume Volume {
			get { return _volume; }
			set { _volume = value; }
		}

		/// <summary>
		/// Gets or sets the weight of this fuel (based on the current density and <see cref="FuelType"/>)
		/// </summary>
		/// <value>The weight.</value>
		public Weight Weight {
			get {
				// Weight is not stored; it is worked out from the volume each time it is read.
				return FuelDensity.GetFuelWeight(_volume, _type);
			}
			set {
				_volume = FuelDensity.GetFuelVolume(value, _type);
			}
		}
	}
}
