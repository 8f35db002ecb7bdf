namespace CoreLocation
{
	/// <summary>
	/// A latitude and longitude in degrees.
	/// </summary>
	public struct CLLocationCoordinate2D
	{
		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public CLLocationCoordinate2D (double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}
	}
}
