/*
 * Represents a geographic position, keeping latitude and longitude in the PrecisionPoint base's Y
 * and X and altitude in metres in its own field. Two static filters thin an ordered sequence of
 * locations: one keeps points where the bearing turns by more than one degree, the other keeps
 * points more than three pixels apart at a given map scale. For non-empty input, both keep the
 * first and the last item. Parse tries a fixed series of regular expressions and passes the first
 * match to a helper that reads the number groups and optional hemisphere letters to set the sign.
 * The other members convert between decimal and sexagesimal degrees, compare positions within a
 * tolerance, format text and project to spherical Mercator.
 */
namespace Garvelin.Components.Common
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Xml.Serialization;
	using System.Text.RegularExpressions;
	using System.Globalization;

	/// <summary>
	/// Latitude is stored in the base Y and longitude in the base X. The base constructor therefore
	/// receives longitude first.
	/// </summary>
	[Serializable]
	public class Location : PrecisionPoint
	{
		/// <summary>
		/// Altitude in metres. The Altitude, AltitudeMetres and AltitudeDistance properties all
		/// read and write this one field.
		/// </summary>
		protected float _altitudeMetres;

		#region Static Methods

		/// <summary>
		/// Walks the input in enumeration order and keeps the first item. The first bearing
		/// measured from it is only recorded as the reference; that point is not kept. After that,
		/// a point is kept when the bearing from the last kept point differs from the reference by
		/// more than 1 degree, and keeping it moves both the anchor and the reference. Example:
		/// kept A, A→B is 90 (reference), A→C is 90.5 (dropped), A→D is 92 (kept, reference becomes
		/// 92).
		/// </summary>
		public static IList<Location> Interpolate(ICollection<Location> locations)
		{
			// The capacity is only an initial size guess; the list grows as needed.
			IList<Location> interpolated = new List<Location>(locations.Count / 2);
			Location prev = null;
			Location last = null;
			Bearing? prevBearing = null;

			foreach (Location l in locations)
			{
				if (prev == null)
				{
					prev = l;
					interpolated.Add(l);
				}
				else
				{
					Bearing currentBearing = CalculationService.GetBearing(prev, l);

					if (prevBearing == null)
					{
						// First bearing.
						prevBearing = currentBearing;
					}
					else
					{
						// Bearing greater than 1 degree?
						var diff = currentBearing - prevBearing.Value;
						if (Math.Abs(diff.Degrees) > 1.0f)
						{
							prev = l;
							prevBearing = currentBearing;
							interpolated.Add(l);
						}
					}
				}

				// Remembers the final input item so it can be appended after the loop.
				last = l;
			}

			if (last != null)
			{
				// The final input item is added unless it is already the last kept entry, so the
				// end of the track is never lost.
				if (interpolated.Count > 0 && interpolated[interpolated.Count - 1] != last)
					interpolated.Add(last);
			}

			// Writes the input and output counts to the console on every call.
			Console.WriteLine("Interpolated in: {0}, out: {1}", locations.Count, interpolated.Count);
			return interpolated;
		}

		/// <summary>
		/// Works like Interpolate, but tests distance instead of bearing. The first distance from
		/// the first kept point only seeds prevDistance. After that, a point is kept when its
		/// distance from the last kept point, converted to pixels, exceeds 3. Example: at 10 metres
		/// per pixel, a point 35 m away (3.5 px) is kept and one 25 m away (2.5 px) is dropped.
		/// </summary>
		public static IList<Location> RemoveLocationsInCloseProximity(ICollection<Location> locations, float metersPerPixel)
		{
			IList<Location> freshened = new List<Location>(locations.Count / 4);
			Location prev = null;
			Location last = null;
			float prevDistance = 0.0f;

			foreach (Location l in locations)
			{
				if (prev == null)
				{
					prev = l;
					freshened.Add(l);
				}
				else
				{
					var diff = CalculationService.DistanceBetween(prev, l);
					var diffMetres = diff.Metres;

					// A zero prevDistance means no distance has been seeded yet. A point that lies
					// exactly on the first point measures 0 m, so it leaves the value at zero and
					// the next point does the seeding instead.
					if (prevDistance == 0.0f)
					{
						prevDistance = diffMetres;
					}
					else
					{
						// Distance greater than 3 pixels away?
						if (diffMetres / metersPerPixel > 3.0f)
						{
							prev = l;
							prevDistance = diffMetres;
							freshened.Add(l);
						}
					}
				}

				last = l;
			}

			if (last != null)
			{
				if (freshened.Count > 0 && freshened[freshened.Count - 1] != last)
					freshened.Add(last);
			}

			Console.WriteLine("RemoveLocationsInCloseProximity in: {0}, out: {1}", locations.Count, freshened.Count);
			return freshened;
		}

		/// <summary>
		/// Returns true if the given latitude is valid; false otherwise.
		/// </summary>
		public static bool IsValidLatitude(double latitude)
		{
			return latitude >= -90 && latitude <= 90;
		}

		/// <summary>
		/// Returns true if the given longitude is valid; false otherwise.
		/// </summary>
		public static bool IsValidLongitude(double longitude)
		{
			return longitude >= -180 && longitude <= 180;
		}

		/// <summary>
		/// Returns true if the given latitude and longitude are valid; false otherwise.
		/// </summary>
		public static bool IsValidLocation(double latitude, double longitude)
		{
			// All bounds are inclusive, so 90 and -180 pass. NaN fails every comparison and so
			// gives false.
			return latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180;
		}
		#endregion


		#region Constructors
		/// <summary>
		/// Creates the origin, 0,0, with zero altitude.
		/// </summary>
		public Location()
			: base(0f, 0f)
		{
		}

		public Location(Location sourceLocation)
			: this(sourceLocation.Latitude, sourceLocation.Longitude, sourceLocation.AltitudeMetres)
		{
		}

		/// <summary>
		/// Each degrees-minutes-seconds triple goes through ToDecimalDegress, where only the West
		/// or South direction makes the value negative. Altitude is 0.
		/// </summary>
		public Location(int latDegrees, int latMinutes, double latSeconds, CompassPoint latDirection, int lngDegrees, 
							int lngMinutes, double lngSeconds, CompassPoint lngDirection)
			: this(ToDecimalDegress(latDegrees, latMinutes, latSeconds, latDirection), ToDecimalDegress(lngDegrees, lngMinutes, lngSeconds, lngDirection))
		{
		}

		public Location(double lat, double lon, Distance alt)
			: this(lat, lon, alt.Metres)
		{
		}

		/// <summary>
		/// The base takes X then Y, so longitude is passed first. Every other constructor ends up
		/// here.
		/// </summary>
		public Location(double lat, double lon, float altitudeMeters)
			: base(lon, lat)
		{
			_altitudeMetres = altitudeMeters;
		}

		public Location(double lat, double lon)
			: this(lat, lon, 0.0f)
		{
		}

		/// <summary>
		/// Keeps the latitude and longitude of position but replaces its altitude.
		/// </summary>
		public Location(Location position, float newAltitude)
			: this(position.Latitude, position.Longitude, newAltitude)
		{
		}
		#endregion

		#region Parse Methods
		/// <summary>
		/// Upper-cases the input so that lowercase hemisphere letters also match, then tries each
		/// pattern in order and returns the first success. It returns null when nothing matches.
		/// Each attempt writes a line to the console, and a null string throws at Trim.
		/// </summary>
		public static Location Parse(string str)
		{
			str = str.Trim().ToUpper();
			Console.WriteLine("Trying Decimal Degrees");
			//ex N 37.932, W 121.683
			Match match = Regex.Match( str, @"\A([NS]?)\s*([-|+]?\d+\.+\d*)\s*([NS]?)\s*[,|\s]\s*([EW]?)\s*([-|+]?\d+\.+\d*)\s*([EW]?)\s*\Z");
			
			// Groups 1–3 are the latitude's leading letter, number and trailing letter; groups 4–6
			// are the same for longitude. Each number needs a decimal point, so "-33.5 151.2"
			// gives -33.5, 151.2, while plain integers fall through to the later patterns.
			if (match.Success)
			{
				Console.WriteLine("Match");
				return new Location(ParseDecimalDegreesValue(match, false), ParseDecimalDegreesValue(match, true));
			}
			
			Console.WriteLine("Trying Degrees Mins Seconds");
			// Degrees, minutes and seconds, separated by symbols or whitespace. Example: "37 56 30
			// N, 121 40 12 W" gives about 37.9417 and -121.67.
			match = Regex.Match(str,@"\A([NS])?\s*(\d+)\s*[°|\s]\s*(\d+)\s*['|\s]\s*(\d+\.?\d*)\s*[""|\s]?\s*([NS])?\s*?[,|\s]\s*([WE])?\s*(\d+)\s*[°|\s]\s*(\d+)\s*['|\s]\s*(\d+\.?\d*)\s*[""|\s]?\s*([WE])?\Z");
			if(match.Success)
			{
				// The shared index makes the latitude call consume groups 1–5 and leave index at 6
				// for longitude. C# evaluates arguments left to right, so the latitude call always
				// runs first.
				int startIndex = 1;
				Console.WriteLine("Match");
				return new Location(Location.ParseDegreesMinsSecsValue(match,false,ref startIndex),Location.ParseDegreesMinsSecsValue(match,true,ref startIndex));
			}

			Console.WriteLine("Trying Degrees Mins Seconds 2");
			// Fixed-width form with three-digit degrees and two-digit minutes and seconds,
			// optionally signed and unseparated. Example: "0375630N1214012W" gives about 37.9417
			// and -121.67.
			match = Regex.Match(str,@"\A([NS])?([-|+]?\d{3})\s*(\d{2})\s*(\d{2}\.?\d*)\s*([NS])?\s*,?\s*([EW])?\s*([-|+]?\d{3})\s*(\d{2})\s*(\d{2}\.?\d*)\s*([EW])?\Z");
			if(match.Success)
			{
				Console.WriteLine("Match");
				return new Location(Location.ParseDegreesMinsSecsValue2(match,false),Location.ParseDegreesMinsSecsValue2(match,true));
			}
			
			Console.WriteLine("Trying Degrees Decimal Minutes");
			//N 37° 37.5'
			match = Regex.Match(str,@"\A([NS])?\s*(\d+)\s*[°|\s]?\s*(\d+\.?\d+?)\s*['|\s]?\s*([NS])?\s*[,|\s]?\s*([EW])?\s*(\d+)\s*[°|\s]\s*(\d+\.?\d+?)\s*['|\s]?\s*([EW])?\Z");
			// Degrees and decimal minutes. Groups 1–4 are latitude and 5–8 are longitude. The
			// minutes pattern needs at least two digits. Example: "N 37 37.5 W 121 41.0" gives
			// 37.625 and about -121.6833.
			if( match.Success )
			{
				Console.WriteLine("Match");
				int startIndex = 1;
				return new Location(ParseDegreesMinsValue(match,false,ref startIndex),ParseDegreesMinsValue(match,true,ref startIndex));
			}
			
			Console.WriteLine("Trying ICAO");
			// Compact DDMM and DDDMM form with no leading letter groups. Example: "3737N12141W"
			// gives about 37.6167 and -121.6833.
			match = Regex.Match(str,@"\A(\d{2})(\d{2})([NS])(\d{3})(\d{2})([EW])\Z");
			if( match.Success )
			{
				Console.WriteLine("Match");
				int startIndex = 1;
				// Group 1 holds digits here, not a letter. The leading-letter check in
				// ParseDegreesMinsValue therefore neither skips nor consumes it, and it is parsed
				// as degrees. That leaves index at 4 for the longitude call.
				return new Location(ParseDegreesMinsValue(match,false,ref startIndex),ParseDegreesMinsValue(match,true,ref startIndex));
			}

			return null;
		}

		/// <summary>
		/// Reads one axis: groups 1–3 for latitude, 4–6 for longitude. A trailing hemisphere letter
		/// overrides a leading one, and a negative number always makes the result negative.
		/// Example: "37.5 S" gives -37.5, and "-37.5 N" also gives -37.5.
		/// </summary>
		static double ParseDecimalDegreesValue(Match degreesMinsSecsMatch, bool eastWest)
		{
			char EAST_NORTH_SYMBOL = eastWest?'E':'N';
			char WEST_SOUTH_SYMBOL = eastWest?'W':'S';
			double multiplier = 1;
			double value;
			char firstToken = '\0';
			int startIndex = eastWest?4:1;

			// An empty optional letter group is skipped. A group holding a matching letter sets
			// the sign and is consumed.
			if( string.IsNullOrEmpty(degreesMinsSecsMatch.Groups[startIndex].Value) )
				startIndex++;
			else if( degreesMinsSecsMatch.Groups[startIndex].Value[0] == EAST_NORTH_SYMBOL || degreesMinsSecsMatch.Groups[startIndex].Value[0] == WEST_SOUTH_SYMBOL )
			{
				firstToken = degreesMinsSecsMatch.Groups[startIndex].Value[0];
				if( firstToken == 'S' || firstToken == 'W' )
					multiplier = -1;
				else multiplier = 1;

				startIndex++;
			}
	
			// Parse the value
			value = double.Parse( degreesMinsSecsMatch.Groups[startIndex++].Value, CultureInfo.InvariantCulture );

			if( string.IsNullOrEmpty(degreesMinsSecsMatch.Groups[startIndex].Value) )
				startIndex++;
			else if( degreesMinsSecsMatch.Groups[startIndex].Value[0] == EAST_NORTH_SYMBOL || degreesMinsSecsMatch.Groups[startIndex].Value[0] == WEST_SOUTH_SYMBOL )
			{
				firstToken = degreesMinsSecsMatch.Groups[startIndex].Value[0];
				if( firstToken == 'S' || firstToken == 'W' )
					multiplier = -1;
				else multiplier = 1;
				
				startIndex++;
			}
	
			// A signed number takes priority over any hemisphere letter.
			if( value < 0 )
			{
				value = Math.Abs(value);
				multiplier = -1;
			}
			
			return (multiplier*value);
		}

		/// <summary>
		/// Reads leading letter, degrees, minutes, seconds and trailing letter for one axis,
		/// starting at index. It leaves index just past this axis so the next call continues from
		/// there.
		/// </summary>
		static double ParseDegreesMinsSecsValue(Match degreesMinsSecsMatch , bool eastWest , ref int index )
		{
			char EAST_NORTH_SYMBOL = eastWest?'E':'N';
			char WEST_SOUTH_SYMBOL = eastWest?'W':'S';
			double multiplier = 1;
			int degrees;
			int minutes;
			double seconds;
			char firstToken = '\0';

			if( string.IsNullOrEmpty(degreesMinsSecsMatch.Groups[index].Value) )
				index++;
			else if( degreesMinsSecsMatch.Groups[index].Value[0] == EAST_NORTH_SYMBOL || degreesMinsSecsMatch.Groups[index].Value[0] == WEST_SOUTH_SYMBOL )
			{
				firstToken = degreesMinsSecsMatch.Groups[index].Value[0];
				if( firstToken == 'S' || firstToken == 'W' )
					multiplier = -1;
				else multiplier = 1;

				index++;
			}
	
			// Parse the value
			degrees = int.Parse( degreesMinsSecsMatch.Groups[index++].Value );
			minutes = int.Parse( degreesMinsSecsMatch.Groups[index++].Value );
			seconds = double.Parse(degreesMinsSecsMatch.Groups[index++].Value, CultureInfo.InvariantCulture);

			if( string.IsNullOrEmpty(degreesMinsSecsMatch.Groups[index].Value) )
				index++;
			else if( degreesMinsSecsMatch.Groups[index].Value[0] == EAST_NORTH_SYMBOL || degreesMinsSecsMatch.Groups[index].Value[0] == WEST_SOUTH_SYMBOL )
			{
				firstToken = degreesMinsSecsMatch.Groups[index].Value[0];
				if( firstToken == 'S' || firstToken == 'W' )
					multiplier = -1;
				else multiplier = 1;
				
				index++;
			}
	
			return( multiplier*(degrees+minutes/60.0+seconds/3600.0));
		}

		/// <summary>
		/// Uses fixed starting groups, 1 for latitude and 6 for longitude, instead of a shared
		/// index. The degree groups may carry a sign.
		/// </summary>
		static double ParseDegreesMinsSecsValue2(Match degreesMinsSecsMatch, bool eastWest)
		{
			int index = eastWest?6:1;
			char EAST_NORTH_SYMBOL = eastWest?'E':'N';
			char WEST_SOUTH_SYMBOL = eastWest?'W':'S';
			double multiplier = 1;
			int degrees;
			int minutes;
			double seconds;
			char firstToken = '\0';

			if( string.IsNullOrEmpty(degreesMinsSecsMatch.Groups[index].Value) )
				index++;
			else if( degreesMinsSecsMatch.Groups[index].Value[0] == EAST_NORTH_SYMBOL || degreesMinsSecsMatch.Groups[index].Value[0] == WEST_SOUTH_SYMBOL )
			{
				firstToken = degreesMinsSecsMatch.Groups[index].Value[0];
				if( firstToken == 'S' || firstToken == 'W' )
					multiplier = -1;
				else multiplier = 1;

				index++;
			}
	
			// Parse the value
			degrees = int.Parse( degreesMinsSecsMatch.Groups[index++].Value );
			minutes = int.Parse( degreesMinsSecsMatch.Groups[index++].Value );
			seconds = double.Parse(degreesMinsSecsMatch.Groups[index++].Value, CultureInfo.InvariantCulture);

			if( string.IsNullOrEmpty(degreesMinsSecsMatch.Groups[index].Value) )
				index++;
			else if( degreesMinsSecsMatch.Groups[index].Value[0] == EAST_NORTH_SYMBOL || degreesMinsSecsMatch.Groups[index].Value[0] == WEST_SOUTH_SYMBOL )
			{
				firstToken = degreesMinsSecsMatch.Groups[index].Value[0];
				if( firstToken == 'S' || firstToken == 'W' )
					multiplier = -1;
				else multiplier = 1;
				
				index++;
			}

			// The text is checked as well as the number because "-000" parses to 0. Checking the
			// text keeps the negative sign for values under one degree.
			if( degrees < 0 || degreesMinsSecsMatch.Groups[eastWest?7:2].Value.StartsWith("-", StringComparison.Ordinal) )
			{
				degrees = Math.Abs(degrees);
				multiplier = -1;
			}

			return( multiplier*((double)degrees+(double)minutes/60.0+seconds/3600.0));
		}

		/// <summary>
		/// Shared by the degrees-decimal-minutes pattern and the compact pattern. It returns
		/// degrees plus minutes/60, signed by the last hemisphere letter found.
		/// </summary>
		static double ParseDegreesMinsValue(Match degreesMinsSecsMatch,bool eastWest,ref int index)
		{
			char EAST_NORTH_SYMBOL = eastWest?'E':'N';
			char WEST_SOUTH_SYMBOL = eastWest?'W':'S';
			double multiplier = 1;
			int degrees;
			double minutes;
			char firstToken = '\0';

			if( string.IsNullOrEmpty(degreesMinsSecsMatch.Groups[index].Value) )
				index++;
			else if( degreesMinsSecsMatch.Groups[index].Value[0] == EAST_NORTH_SYMBOL || degreesMinsSecsMatch.Groups[index].Value[0] == WEST_SOUTH_SYMBOL )
			{
				firstToken = degreesMinsSecsMatch.Groups[index].Value[0];
				if( firstToken == 'S' || firstToken == 'W' )
					multiplier = -1;
				else multiplier = 1;

				index++;
			}
	
			// Parse the value
			degrees = int.Parse( degreesMinsSecsMatch.Groups[index++].Value );
			minutes = double.Parse(degreesMinsSecsMatch.Groups[index++].Value, CultureInfo.InvariantCulture);

			if( string.IsNullOrEmpty(degreesMinsSecsMatch.Groups[index].Value) )
				index++;
			else if( degreesMinsSecsMatch.Groups[index].Value[0] == EAST_NORTH_SYMBOL || degreesMinsSecsMatch.Groups[index].Value[0] == WEST_SOUTH_SYMBOL )
			{
				firstToken = degreesMinsSecsMatch.Groups[index].Value[0];
				if( firstToken == 'S' || firstToken == 'W' )
					multiplier = -1;
				else multiplier = 1;
				
				index++;
			}
	
			return( multiplier*((double)degrees+(double)minutes/60.0));
		}
		#endregion

		#region Properties
		/// <summary>
		/// The phyisical vertical latitude of the position; the North/South direction. -90 to 90 degrees.
		/// </summary>
		public double Latitude
		{
			// Latitude is the base Y coordinate.
			get { return Y; }
			set { Y = value; }
		}

		/// <summary>
		/// The phyisical horizontal longitude of the position; the East/West direction. -180 to 180 degrees.
		/// </summary>
		public double Longitude
		{
			// Longitude is the base X coordinate.
			get { return X; }
			set { X = value; }
		}

		/// <summary>
		/// The phyisical height of the position; the up/down direction.
		/// </summary>
		/// <remarks>
		/// Typically we measure this in meters from sea level.  Although in some cases we measure this in flight level
		/// in which case it is expressed in hundreds of feet (99AA) 9900 = 9900 feet, 9500 = 9500 feet, 10100 = FL101
		/// </remarks>
		[XmlIgnore]
		[Obsolete("Replaced with AltitudeMetres. Units should be specified or the Distance wrapper should be used.")]
		public float Altitude
		{
			// Reads and writes the same field as AltitudeMetres. XmlIgnore keeps the XML
			// serializer from writing it twice.
			get { return _altitudeMetres; }
			set { _altitudeMetres = value; }
		}

		/// <summary>
		/// The physical height of the position in Metres.
		/// </summary>
		public float AltitudeMetres
		{
			get { return _altitudeMetres; }
			set { _altitudeMetres = value; }
		}
		#endregion


		#region Methods

		/// <summary>
		/// Each string is read as degrees×100 plus minutes (DDMM.mmm), using the current culture's
		/// number format.
		/// </summary>
		public static Location Parse(string latitudeDecimalMinutes, string longitudeDecimalMinutes)
		{
			return new Location(DecimalMinutesToDecimalDegrees(Double.Parse(latitudeDecimalMinutes)),
								DecimalMinutesToDecimalDegrees(Double.Parse(longitudeDecimalMinutes)));
		}

		/// <summary>
		/// Example: -12130.5 has sign -1 and becomes 121.305. Degrees are 121 and minutes 30.5/60 ≈
		/// 0.5083, so the result is about -121.5083. An input of 0 has sign 0 and returns 0.
		/// </summary>
		private static double DecimalMinutesToDecimalDegrees(double decimalMinutesValue)
		{
			int sign = Math.Sign(decimalMinutesValue);

			double degreesAndMinutes = Math.Abs(decimalMinutesValue) / 100;
			double degrees = Math.Floor(degreesAndMinutes);
			double minutes = ((degreesAndMinutes - degrees) * 100) / 60;
			return (degrees + minutes) * sign;
		}

		/// <summary>
		/// Determines if the given Location is equal to Another Location object within a certain range.
		/// </summary>
		/// <param name="l1">The first location.</param>
		/// <param name="l2">The second Location.</param>
		/// <param name="margin">The margin within which to test.</param>
		/// <returns></returns>
		public static bool CheckEqualsWithinRange(Location l1, Location l2, double margin)
		{
			// The comparisons are strict, so a difference exactly equal to margin fails, and a
			// margin of 0 always gives false. One margin is applied both to degrees and to metres
			// of altitude.
			return (l1.X > l2.X - margin) && 
				(l1.X < l2.X + margin) && 
				(l1.Y > l2.Y - margin) && 
				(l1.Y < l2.Y + margin) && 
				(l1._altitudeMetres > l2._altitudeMetres - margin) && 
				(l1._altitudeMetres < l2._altitudeMetres + margin);
		}

		public static double ToDecimalDegress(int degrees, int minutes, double seconds, CompassPoint direction)
		{
			double result = degrees;
			result += minutes / 60.0;
			result += seconds / 3600.0;
			if (direction == CompassPoint.West || direction == CompassPoint.South)
			{
				result *= -1;
			}
			return result;
		}

		/// <summary>
		/// Splits a decimal value into whole degrees, whole minutes and seconds rounded to 8
		/// places, with direction taken from the sign. Example: -121.5 as longitude gives West,
		/// 121, 30, 0.
		/// </summary>
		private static void ToDMS(double decimalDegrees, bool isLatitude, out short degrees, out short minutes, out double seconds, out CompassPoint direction)
		{
			if (decimalDegrees < 0)
			{
				direction = (isLatitude) ? CompassPoint.South : CompassPoint.West;
			}
			else
			{
				direction = (isLatitude) ? CompassPoint.North : CompassPoint.East;
			}

			double positiveDecimalDegrees = Math.Abs(decimalDegrees);
			degrees = (short) Math.Floor(Math.Abs(decimalDegrees));
			positiveDecimalDegrees -= degrees;
			positiveDecimalDegrees *= 60.0;
			minutes = (short)Math.Floor(positiveDecimalDegrees);
			positiveDecimalDegrees -= minutes;
			seconds = Math.Round(positiveDecimalDegrees * 60, 8);
		}

		public override string ToString()
		{
			// Numbers are formatted with the current culture.
			return String.Format("Lat(Y)={0}, Lon(X)={1}, Alt(Z)={2}", Latitude, Longitude, AltitudeMetres);
		}

		public string ToDecimalLatitudeLongitudeString()
		{
			return String.Format("{0}, {1}", Latitude, Longitude);
		}

		/// <summary>
		/// Builds a custom format such as "0.000" for 3 decimal places, so 37.94167 prints as
		/// 37.942.
		/// </summary>
		public string ToString(int decimalPlaces, bool appendAltitude)
		{
			StringBuilder ds = new StringBuilder(decimalPlaces);
			for (int i = 0; i < decimalPlaces; i++)
				ds.Append('0');

			string format = ds.ToString();
			return String.Format("Lat(Y)={0:0." + format + "}, Lon(X)={1:0." + format + "}", Latitude, Longitude) +
				(appendAltitude ? String.Format(", Alt(Z)={0:0." + format + "}", AltitudeMetres) : "");
		}

		public Location Copy()
		{
			return new Location(Latitude, Longitude, _altitudeMetres);
		}

		#endregion

		#region Validation

		public bool IsValid
		{
			// Uses the same inclusive bounds as IsValidLocation.
			get { return Latitude >= -90 && Latitude <= 90 && Longitude >= -180 && Longitude <= 180; }
		}

		/// <summary>
		/// Wraps the metre field in a Distance. The setter stores the value converted to metres.
		/// </summary>
		[XmlIgnore]
		public Distance AltitudeDistance { get => new Distance(_altitudeMetres, DistanceUnit.Metres); set => _altitudeMetres = value.Metres; }

		public PrecisionPoint ToSphericalMercator()
			=> SphericalMercator.LatLonToProjection(Latitude, Longitude);

		/// <summary>
		/// Compares only latitude and longitude, with inclusive tolerance; altitude is ignored.
		/// CheckEqualsWithinRange, by contrast, uses strict bounds and includes altitude.
		/// </summary>
		public bool IsLatLonEqualTo(Location other, double precision)
			=> Math.Abs(Latitude - other.Latitude) <= precision && Math.Abs(Longitude - other.Longitude) <= precision;

		#endregion
	}
}
