/*
 * Plain data holder for a position fix: coordinate, altitude, accuracies, course, speed and
 * timestamp. Every property can be set, the constructors fill different subsets of them, and
 * ToString gives a text summary.
 */
using System;
using Foundation;

namespace CoreLocation
{
	/// <summary>
	/// cl location.
	/// </summary>
	public class CLLocation
	{
		#region Properties
		public double Altitude { get; set; }
		public CLLocationCoordinate2D Coordinate { get; set; }
		public double Course { get; set; }
		public double HorizontalAccuracy { get; set; }
		public double Speed { get; set; }
		public NSDate Timestamp { get; set; }
		public double VerticalAccuracy { get; set; }
		#endregion

		#region Constructors
		public CLLocation ()
		{
			
		}

		/// <summary>
		/// Only the coordinate and a UTC timestamp are set here; altitude, accuracies, course and
		/// speed stay 0.
		/// </summary>
		public CLLocation (double lat, double lon)
		{
			Coordinate = new CLLocationCoordinate2D (lat, lon);
			Timestamp = new NSDate ();
			// Replaces the local time that the NSDate constructor set with UTC.
			Timestamp.DateTime = DateTime.UtcNow;
		}

		public CLLocation (CLLocationCoordinate2D coord,
			double alt,
			double hAcc,
			double vAcc,
			NSDate timestamp)
		{
			Coordinate = coord;
			Altitude = alt;
			HorizontalAccuracy = hAcc;
			VerticalAccuracy = vAcc;
			Timestamp = timestamp;
		}

		public CLLocation (CLLocationCoordinate2D coord,
			double alt,
			double hAcc,
			double vAcc,
			double course,
			double speed,
			NSDate timestamp)
		{
			Coordinate = coord;
			Altitude = alt;
			HorizontalAccuracy = hAcc;
			VerticalAccuracy = vAcc;
			Timestamp = timestamp;
			Course = course;
			Speed = speed;
		}
		#endregion

		public override string ToString ()
		{
			// Latitude and longitude get five decimals, altitude one and speed two. Course is
			// padded to three digits, so 7.4 becomes "007". The accuracies use default formatting.
			string desc = "lat:{0} Lon: {1} alt: {2} time {3} speed {4}m/s course {5}° hacc{6}m vacc{7}m";
			// Timestamp must be set before this is called, because the parameterless constructor
			// leaves it null.
			return string.Format (desc, Coordinate.Latitude.ToString ("0.00000"),
										Coordinate.Longitude.ToString ("0.00000"),
										Altitude.ToString ("0.0"),
										Timestamp.DateTime.ToString (),
										Speed.ToString ("0.00"),
										Course.ToString ("000"),
										HorizontalAccuracy,
										VerticalAccuracy);
		}
	}
}
