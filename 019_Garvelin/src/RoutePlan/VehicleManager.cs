/*
 * Owns the saved vehicle list. The constructor loads a VehicleData file, creating an empty one
 * when nothing loads, then makes the active vehicle match the app scope: Aircraft in Air mode,
 * GroundVehicle otherwise. When no vehicle of that type exists, it adds a default. Every add,
 * delete or change of active vehicle rewrites the whole file through Save, which then raises
 * VehiclesChanged. Static helpers write and read single vehicles wrapped in VehicleContainer for
 * import and export.
 */
using System;
using Garvelin.IO.Serialisation;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.RoutePlan
{
	public class VehicleManager
	{	
		private readonly VehicleData _data;
		private readonly string _path;
		/// <summary>
		/// Static copy of the path from the most recently constructed manager, so
		/// RemoveVehicleOnLogout can delete that file without an instance.
		/// </summary>
		private static string _filePath;
		
		public const string VehicleFileExtension = ".abxvc";
		
		public event EventHandler VehiclesChanged;
		
		public event EventHandler<Common.EventArgs<string>> VehicleImageChanged;
		
		public VehicleManager (string path)
		{
			_path = _filePath = path;
			_data = XmlSerialisationSupport.DeserialiseFromFile<VehicleData>(path);
			
			if (_data == null)
			{
				Common.Logging.Instance.LogInformation("No Vehicle data found. Creating default.");
				_data = new VehicleData();
			}
			
			if (Core.SettingsManager.AppScope == Components.Common.AppScope.Air)
			{
				// Checked through the getter, which falls back to the first vehicle, so an unset
				// id passes when that fallback already has the right type.
				if (!(this.ActiveVehicle is Aircraft))
				{
					Common.Logging.Instance.LogInformation("Starting in Air mode but no active Aircraft vehicle...");
					Vehicle v = GetFirstVehicleOfType(typeof(Aircraft));
					if (v == null)
					{
						v = Aircraft.CreateDefaultVehicle();
						// AddVehicle saves at once, and setting ActiveVehicle below saves again.
						AddVehicle (v);
					}
					this.ActiveVehicle = v;
				}
			}
			else if (!(this.ActiveVehicle is GroundVehicle))
			{
				Common.Logging.Instance.LogInformation("Starting in Ground mode but no active Ground vehicle...");
				Vehicle v = GetFirstVehicleOfType(typeof(GroundVehicle));
				if (v == null)
				{
					v = GroundVehicle.CreateDefaultVehicle();
					AddVehicle (v);
				}
				this.ActiveVehicle = v;
			}
		}
		
		private Vehicle GetFirstVehicleOfType (Type vehicleType)
		{
			if (vehicleType == typeof(Aircraft) && _data.Aircraft.Count > 0)
			{
				return _data.Aircraft [0];
			}
			else if (vehicleType == typeof(GroundVehicle) && _data.GroundVehicles.Count > 0)
			{
				return _data.GroundVehicles [0];
			}
			return null;
		}
		
		private void RaiseVehiclesChanged ()
		{
			if (VehiclesChanged != null)
			{
				VehiclesChanged.Invoke (this, EventArgs.Empty);
			}
		}
		
		public void Save ()
		{
			XmlSerialisationSupport.SerialiseToFile(_data, _path);
			RaiseVehiclesChanged();	
		}
		
		public static string SaveVehicle (Vehicle vehicle)
		{
			// Wrapped in VehicleContainer so the XML element records whether the vehicle is an
			// Aircraft or a GroundVehicle.
			return XmlSerialisationSupport.SerialiseToString(VehicleContainer.FromVehicle (vehicle));
		}
		
		public static void SaveVehicle (Vehicle vehicle, string path)
		{
			File.WriteAllText (path, SaveVehicle (vehicle));
		}
		
		public static Vehicle ReadVehicle (string path)
		{
			VehicleContainer vc = XmlSerialisationSupport.DeserialiseFromFile<VehicleContainer> (path);
			return vc.Vehicle;			
		}
		
		public static void RemoveVehicleOnLogout ()
		{
			// Only the file on disk is deleted; the data already loaded by a manager is untouched.
			if (!String.IsNullOrEmpty (_filePath) && File.Exists (_filePath))
			{
				File.Delete (_filePath);
			}
		}
		
		public void ImportVehicle (string path)
		{
			AddVehicle (ReadVehicle (path));
		}
		
		public IList<Vehicle> Vehicles {
			get {
				return CollectionExtensions.CombineAll<Vehicle>(new IEnumerable<Vehicle>[] { _data.Aircraft, _data.GroundVehicles });
			}
		}
		
		private Vehicle GetVehicle (Guid id)
		{
			Aircraft a = GetAircraft(id);
			// Aircraft are searched first, so an Id present in both lists resolves to the
			// aircraft.
			return a != null ? a : GetGroundVehicle(id);
		}
		
		private Aircraft GetAircraft (Guid id)
		{
			return _data.Aircraft.Find (a => { return a.Id == id; } );
		}
		
		private GroundVehicle GetGroundVehicle (Guid id)
		{
			return _data.GroundVehicles.Find (gv => { return gv.Id == id; } );
		}
		
		
		public void AddVehicle (Vehicle vehicle)
		{
			// Anything that is not an Aircraft is cast to GroundVehicle, so any other Vehicle
			// subclass throws. There is no duplicate check: importing one file twice stores two
			// entries with the same Id.
			if (vehicle is Aircraft)
			{
				_data.Aircraft.Add ((Aircraft)vehicle);
			}
			else
			{
				_data.GroundVehicles.Add ((GroundVehicle)vehicle);
			}
			// The first vehicle added becomes active when none is set.
			if (_data.ActiveVehicleId == Guid.Empty)
			{
				_data.ActiveVehicleId = vehicle.Id;
			}
			Save();
		}
		
		public void DeleteVehicle (Vehicle vehicle)
		{
			if (vehicle is Aircraft)
			{
				// Remove matches by reference, since none of the vehicle classes override Equals,
				// so a Copy() of a stored vehicle is not removed. ActiveVehicleId is left as is,
				// and the getter then falls back to the first vehicle.
				_data.Aircraft.Remove ((Aircraft)vehicle);
			}
			else
			{
				_data.GroundVehicles.Remove ((GroundVehicle)vehicle);
			}
			Save();
		}
		
		public int VehicleCount {
			get {
				return _data.Aircraft.Count + _data.GroundVehicles.Count;
			}
		}
		
		public Vehicle ActiveVehicle {
			get {
				Vehicle vehicle = null;
				if (_data.ActiveVehicleId != Guid.Empty)
				{
					vehicle = GetVehicle (_data.ActiveVehicleId);
				}
				// An empty or stale id falls back to the first vehicle; with no vehicles, the
				// result is null.
				return vehicle == null && this.VehicleCount > 0 ? this.Vehicles[0] : vehicle;
			}
			set {
				// Setting null throws, and each set saves to disk and stores the vehicle's current
				// fuel in the settings.
				_data.ActiveVehicleId = value.Id;
				Core.SettingsManager.CurrentFuelInLitre = value.CurrentFuel.Litres;
				Save();
			}
		}
		
		public void UpdateVehicleImage (string imageName)
		{
			if (VehicleImageChanged != null)
			{
				VehicleImageChanged.Invoke (this, new Common.EventArgs<string> (imageName));
			}
		}
		
		public void SaveVehicleImages (Vehicle vehicle, string topImageName)
		{
			// An empty name means the image could not be set, so no event is raised.
			string name = VehicleImageManager.Shared.SetVehicleImages (vehicle, topImageName);
			if (!String.IsNullOrEmpty (name))
			{
				UpdateVehicleImage (name);
			}
		}
	}
}
