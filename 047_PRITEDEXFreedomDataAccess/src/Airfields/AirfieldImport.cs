using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.DataAccess.Airfields
{
	/// <summary>
	/// One airfield as read from the aviation database, before it goes into the airfield archive.
	/// Frequencies is a field because the importer adds to it in place.
	/// </summary>
	public class AirfieldImport
	{
		public int Id;
		public string Name;
		public int Altitude;
		public int PatternAltitude;
		public char PmiId;
		public string IcaoCode;
		public RepairCategory RepairCategory;
		public FuelType FuelTypes;
		public FuelType FuelTypesRequest;
		public Frequencies Frequencies;
		public Location Location;
	}
}
