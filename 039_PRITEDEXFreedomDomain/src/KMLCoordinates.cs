/*
 * Mutable point holding latitude, longitude and altitude, each settable after construction.
 */
namespace PRITEDEX.Freedom.Domain
{
	public class KMLCoordinates : IKMLCoordinates
	{
		private double _Latitude;
		private double _Longitude;
		private double _Altitude;
		
		public KMLCoordinates()
		{
		}

		/// <summary>
		/// Longitude comes before latitude, matching the longitude,latitude[,altitude] order of KML
		/// coordinates; altitude stays 0 here and in the parameterless constructor.
		/// </summary>
		public KMLCoordinates(double Longitude, double Latitude)
		{
			_Longitude = Longitude;
			_Latitude = Latitude;
		}

		public KMLCoordinates(double Longitude, double Latitude, double Altitude)
		{
			_Longitude = Longitude;
			_Latitude = Latitude;
			_Altitude = Altitude;
		}

		public double Latitude
		{
			get
			{
				return _Latitude;
			}
			set
			{
				_Latitude = value;
			}
		}

		public double Longitude
		{
			get
			{
				return _Longitude;
			}
			set
			{
				_Longitude = value;
			}
		}

		public double Altitude
		{
			get
			{
				return _Altitude;
			}
			set
			{
				_Altitude = value;
			}
		}
	}
}
