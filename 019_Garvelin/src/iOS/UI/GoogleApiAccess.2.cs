/*
 * Wraps Google's geocoding, directions and place text search web APIs, sending GET requests
 * through a shared web client and reading the JSON replies into the DataContract classes declared
 * further down. Each method that makes a request first asks GoogleApiKeyGetter for a key and makes
 * no network call when it gets none. Failures are caught and logged, so callers get null or an
 * empty list instead of an exception. Directions come back as a compressed polyline string that
 * DecodePolyLine expands into locations. The two lookup methods drop any result that lies at or
 * beyond a given distance from the current location.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Microservice;
using Garvelin.Components.Network;
using Garvelin.Components.Secrets;
using Garvelin.Core;
using Garvelin.RoutePlan;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Service.Formatting;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.iOS.UI
{
	/// <summary>
	/// Access to Googles APIs
	/// </summary>
	public static class GoogleApiAccess
	{
		/// <summary>
		/// Must be assigned before any request can succeed; while it is null or returns null or
		/// empty, ReverseGeocode and GetDirections return null and the lookup methods return an
		/// empty list.
		/// </summary>
		public static Func<string> GoogleApiKeyGetter = null;

		/// <summary>
		/// Resolved from the UIContext service container on every access rather than held in a
		/// field.
		/// </summary>
		static IObbetixWebClient s_webClient { get { return UIContext.Actx.GetService<IObbetixWebClient>(); } }

		/// <summary>
		/// Reverse geocode a position asynchronously
		/// </summary>
		/// <param name="latitude">Latitude in WGS84 decimal degrees.</param>
		/// <param name="longitude">Longitude in WGS84 decimal degrees.</param>
		/// <returns>Formatted centennial address.</returns>
		public static async Task<string> ReverseGeocode(double latitude, double longitude)
		{
			var apiKey = GoogleApiKeyGetter?.Invoke();

			if (string.IsNullOrEmpty(apiKey))
			{
				return null;
			}

			try
			{
				// Invariant culture keeps the decimal separator a dot on any device locale, so
				// 51.5 is sent as "51.5" and never as "51,5", which would break the comma between
				// latitude and longitude.
				var urlAddress = $"https://maps.googleapis.com/maps/api/geocode/json?latlng={latitude.ToString(CultureInfo.InvariantCulture)},{longitude.ToString(CultureInfo.InvariantCulture)}&sensor=false&key={apiKey}";
				var request = s_webClient.CreateRequest(urlAddress);
				request.Method = "GET";

				// ConfigureAwait(false) lets the rest of the method run on a thread-pool thread,
				// so callers should not assume they are back on the UI thread.
				var response = await s_webClient.SendRequest(request).ConfigureAwait(false);

				var rootObject = new DataContractJsonSerializer(typeof(GoogleGeoCodeResponse));
				using (var ms = new MemoryStream(response))
				{
					var routes = (GoogleGeoCodeResponse)rootObject.ReadObject(ms);

					// Only the first, best-ranked address is used; an empty results array falls
					// through to the null return.
					if (routes.results.Length > 0)
					{
						return routes.results[0].formatted_address;
					}
				}
			}
			catch (Exception ex)
			{
				// Network errors, bad JSON and a missing results array all end up here and are
				// logged, after which null is returned.
				Logging.Instance.LogError("Reverse geocode exception: " + ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Reverse geocode an position.
		/// Not asynchronous
		/// </summary>
		/// <param name="latitude">Latitude in WGS84 decimal Degrees.</param>
		/// <param name="longitude">Longitude in WGS84 decimal Degrees</param>
		/// <param name="completed">Receives the formatted address.</param>
		public static void ReverseGeocode(double latitude, double longitude, Action<string> completed)
		{
			// Callback form of the method above: the async lambda runs on the thread pool and
			// nothing awaits it, so completed is called on a background thread and receives null
			// when no address could be obtained.
			Task.Factory.StartNew(
				async () =>
				{
					var s = await ReverseGeocode(latitude, longitude);
					completed(s);
				});
		}

		/// <summary>
		/// Request directions from start to end asynchronously
		/// </summary>
		/// <param name="startLocation">Location from which calculations will be made.</param>
		/// <param name="endLocation">Location to which google will find a suitable route.</param>
		/// <returns>A list of route point.</returns>
		public static async Task<IList<Location>> GetDirections(string startLocation, string endLocation)
		{
			var apiKey = GoogleApiKeyGetter?.Invoke();
			if (string.IsNullOrEmpty(apiKey))
			{
				return null;
			}

			try
			{
				// Origin and destination are free text, so spaces and punctuation are encoded to
				// keep the query string intact.
				var urlEncodedStartLocation = HttpUtility.UrlEncode(startLocation);
				var urlEncodedDestinationLocation = HttpUtility.UrlEncode(endLocation);

				// GetAvoidOptions supplies either an empty string or a complete "&avoid=..."
				// fragment, so it can be appended directly before the key.
				var urlAddress = "https://maps.googleapis.com/maps/api/directions/json" +
					$"?origin={urlEncodedStartLocation}&destination={urlEncodedDestinationLocation}&region=es&sensor=false{GetAvoidOptions()}&key={apiKey}";

				var request = s_webClient.CreateRequest(urlAddress);
				request.Method = "GET";

				var response = await s_webClient.SendRequest(request).ConfigureAwait(false);

				var rootObject = new DataContractJsonSerializer(typeof(GoogleRouteResponse));
				using (var ms = new MemoryStream(response))
				{
					var routes = (GoogleRouteResponse)rootObject.ReadObject(ms);

					// A status other than OK is only logged; processing continues and the routes
					// check below decides the result.
					if (routes.status != "OK")
					{
						Logging.Instance.LogError("Failed to obtain Google Directions", routes.status);
					}

					if (routes.routes.Length > 0)
					{
						// Only the first route's overview polyline is decoded; the per-step
						// polylines are ignored.
						return DecodePolyLine(routes.routes[0].overview_polyline.points);
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Google directions exception: {0}", ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Builds the avoid parameter from three user settings in the fixed order highways, tolls,
		/// ferries, joined by "|". With tolls and ferries on it returns "&amp;avoid=tolls|ferries";
		/// with none on it returns an empty string.
		/// </summary>
		public static string GetAvoidOptions()
		{
			var sb = new StringBuilder();

			if (SettingsManager.GoogleMapAvoidHighways)
			{
				sb.Append("highways");
			}

			if (SettingsManager.GoogleMapAvoidTolls)
			{
				// The separator is added only after an earlier entry, so the list never starts
				// with "|".
				if (sb.Length > 0)
				{
                    sb.Append("|");
				}

                sb.Append("tolls");

			}

			if (SettingsManager.GoogleMapAvoidFerries)
			{
				if (sb.Length > 0)
				{
                    sb.Append("|");
				}

                sb.Append("ferries");

            }

			if (sb.Length > 0)
			{
                // The prefix is inserted last so that no settings at all still produce an empty
                // string.
                sb.Insert(0, "&avoid=");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Takes the point string and decodes it into a list of points.
		/// </summary>
		/// <param name="encoded">The point string</param>
		/// <returns>The decoded list of locations</returns>
		static IList<Location> DecodePolyLine(string encoded)
		{
			// Decodes Google's encoded polyline format: latitude and longitude values alternate,
			// and each is stored as a difference from the previous point, so the running totals
			// below rebuild the absolute coordinates.
			var poly = new List<Location>();

			int index = 0, len = encoded.Length;
			// Running totals in units of 1e-5 degrees, starting from zero for the first point.
			int lat = 0, lng = 0;

			while (index < len)
			{
				int b;
				var shift = 0;
				var result = 0;
				do
				{
					// Each character minus 63 gives a 6-bit chunk whose low 5 bits carry data and
					// whose 0x20 bit means another chunk follows. A string that ends partway
					// through a value throws here, which GetDirections' catch turns into a null
					// result.
					b = encoded[index++] - 63;
					// Chunks arrive least significant first, so each one is shifted 5 bits further
					// left than the previous chunk.
					result |= (b & 0x1f) << shift;
					shift += 5;
				} while (b >= 0x20);

				// The lowest bit holds the sign: for example result 4 gives 4 >> 1 = 2, while
				// result 3 gives ~(3 >> 1) = ~1 = -2.
				int dlat = (result & 1) != 0 ? ~(result >> 1) : result >> 1;
				lat += dlat;

				shift = 0;
				result = 0;
				do
				{
					b = encoded[index++] - 63;
					result |= (b & 0x1f) << shift;
					shift += 5;
				} while (b >= 0x20);

				int dlng = (result & 1) != 0 ? ~(result >> 1) : result >> 1;
				lng += dlng;

				// Dividing by 100000 converts back to degrees, so a running total of 3850000
				// becomes 38.5; altitude is always 0.
				poly.Add(new Location((double)lat / 100000.0, (double)lng / 100000.0, 0.0f));
			}

			return poly;
		}

		/// <summary>
		/// Asynchronously request a list of locations on the map that match a string from a search query.
		/// </summary>
		/// <param name="str">Location to look up</param>
		/// <param name="currentLocation">Current location used for calculating distance</param>
		/// <param name="maximumSearchRadius">Points returned which do not fall within this search radius will be discarded.</param>
		/// <returns>The search listing returned from Google in JSON.</returns>
		public static async Task<List<PointOfInterest>> LookUpLocation(string str, Location currentLocation, Distance maximumSearchRadius)
		{
			var apiKey = GoogleApiKeyGetter?.Invoke();

			var pois = new List<PointOfInterest>();

			// An empty query or one shorter than three characters returns the empty list without
			// sending a request.
			if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(str) || str.Length < 3)
			{
				return pois;
			}

			// Remains null if the request or parsing fails, which skips the loop and returns an
			// empty list.
			GoogleGeoCodeResponse geocode = null;
			try
			{
				var urlAddress = $"https://maps.googleapis.com/maps/api/geocode/json?address={HttpUtility.UrlEncode(str)}&sensor=false&key={apiKey}";
				var request = s_webClient.CreateRequest(urlAddress);
				request.Method = "GET";

				var response = await s_webClient.SendRequest(request).ConfigureAwait(false);

				var rootObject = new DataContractJsonSerializer(typeof(GoogleGeoCodeResponse));
				using (var ms = new MemoryStream(response))
				{
					geocode = (GoogleGeoCodeResponse)rootObject.ReadObject(ms);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception looking up geocode: {0}", ex.Message);
			}

			if (geocode != null)
			{
				foreach (var place in geocode.results)
				{
					// The geocode contract declares lat and lng as strings, so they are parsed
					// here with invariant culture to accept a dot separator.
					var lat = double.Parse(place.geometry.location.lat, CultureInfo.InvariantCulture);
					var lng = double.Parse(place.geometry.location.lng, CultureInfo.InvariantCulture);

					var loc = new Location(lat, lng, 0.0f);

					// Results at or beyond maximumSearchRadius from the current location are
					// dropped, even though Google returned them.
					if (CalculationService.DistanceBetween(currentLocation, loc) < maximumSearchRadius)
					{
						// The title shows the address and the description shows the coordinate in
						// the user's chosen coordinate format; HideType is set on each result.
						pois.Add(new PointOfInterest(loc) { HideType = true, Description = FormatService.FormatCoordinate(UnitSettings.Current.CoordinateFormat, 2, loc), Title = place.formatted_address });
					}
				}
			}

			return pois;
		}

		/// <summary>
		/// Asynchronously request a list of locations on the map that match a string from a search query.
		/// </summary>
		/// <param name="str">Location to look up</param>
		/// <param name="currentLocation">Current location used for calculating distance</param>
		/// <param name="maximumSearchRadius">Points returned which do not fall within this search radius will be discarded.</param>
		/// <returns>The search listing returned from Google in JSON.</returns>
		public static async Task<List<PointOfInterest>> LookUpPlaces(string str, Location currentLocation, Distance maximumSearchRadius)
		{
			var apiKey = GoogleApiKeyGetter?.Invoke();

			var pois = new List<PointOfInterest>();

			if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(str) || str.Length < 3)
			{
				return pois;
			}

			GooglePlaceSearchResponse geocode = null;
			try
			{
				// The text search is biased towards a 50000-metre circle around the current
				// location, and the distance filter below applies the caller's own limit on top of
				// that.
				var urlAddress = $"https://maps.googleapis.com/maps/api/place/textsearch/json?query={HttpUtility.UrlEncode(str)}" +
					$"&location={currentLocation.Latitude.ToString(CultureInfo.InvariantCulture)},{currentLocation.Longitude.ToString(CultureInfo.InvariantCulture)}&radius=50000&key={apiKey}";
				var request = s_webClient.CreateRequest(urlAddress);
				request.Method = "GET";

				var response = await s_webClient.SendRequest(request).ConfigureAwait(false);

				var rootObject = new DataContractJsonSerializer(typeof(GooglePlaceSearchResponse));
				using (var ms = new MemoryStream(response))
				{
					geocode = (GooglePlaceSearchResponse)rootObject.ReadObject(ms);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception looking up Google places: {0}\n{1}", ex.Message, ex.StackTrace);
			}

			if (geocode != null)
			{
				foreach (var place in geocode.results)
				{
					var loc = new Location(place.geometry.location.lat, place.geometry.location.lng, 0.0f);

					if (CalculationService.DistanceBetween(currentLocation, loc) < maximumSearchRadius)
					{
						// Unlike LookUpLocation, the title here is the place name rather than a
						// formatted address.
						pois.Add(new PointOfInterest(loc) { HideType = true, Description = FormatService.FormatCoordinate(UnitSettings.Current.CoordinateFormat, 2, loc), Title = place.name });
					}
				}
			}

			return pois;
		}
	}

	#region Google Geocode Response

	#region Outer Element

	/// <summary>
	/// Property names are lowercase with underscores because DataMember without a Name takes the
	/// JSON key from the property name, so renaming a property would stop that field being read.
	/// </summary>
	[DataContractAttribute]
	public class GoogleGeoCodeResponse
	{
		[DataMemberAttribute] public string status { get; set; }

		/// <summary>
		/// Matched results, ordered as Google returns them; ReverseGeocode reads only the first.
		/// </summary>
		[DataMemberAttribute] public results[] results { get; set; }
	}

	#endregion Outer Element

	#region Array 'results'

	[DataContractAttribute]
	public class results
	{
		[DataMemberAttribute] public string formatted_address { get; set; }

		[DataMemberAttribute] public geometry geometry { get; set; }

		[DataMemberAttribute] public string[] types { get; set; }

		[DataMemberAttribute] public address_component[] address_components { get; set; }
	}

	#endregion Array 'results'

	#region Array 'geometry'

	[DataContractAttribute]
	public class geometry
	{
		[DataMemberAttribute] public string location_type { get; set; }

		[DataMemberAttribute] public location location { get; set; }
	}

	#endregion Array 'geometry'

	#region Array 'location'

	/// <summary>
	/// Coordinates are held as strings, so consumers must parse them, as LookUpLocation does.
	/// </summary>
	[DataContractAttribute]
	public class location
	{
		[DataMemberAttribute] public string lat { get; set; }

		[DataMemberAttribute] public string lng { get; set; }
	}

	#endregion Array 'location'

	#region Array 'address_components'

	[DataContractAttribute]
	public class address_component
	{
		[DataMemberAttribute] public string long_name { get; set; }

		[DataMemberAttribute] public string short_name { get; set; }

		[DataMemberAttribute] public string[] types { get; set; }
	}

	#endregion Array 'address_components'

	#endregion Google Geocode Response

	#region Google Route Response

	#region Outer Element

	[DataContractAttribute]
	public class GoogleRouteResponse
	{
		/// <summary>
		/// GetDirections decodes only the first route in this array.
		/// </summary>
		[DataMemberAttribute] public route[] routes { get; set; }

		[DataMemberAttribute] public string status { get; set; }
	}

	#endregion Outer Element

	#region Array 'route's

	[DataContractAttribute]
	public class route
	{
		[DataMemberAttribute] public bounds bounds { get; set; }

		[DataMemberAttribute] public string copyrights { get; set; }

		[DataMemberAttribute] public leg[] legs { get; set; }

		/// <summary>
		/// Compressed path of the whole route, expanded by DecodePolyLine into a list of locations.
		/// </summary>
		[DataMemberAttribute] public polyline overview_polyline { get; set; }

		[DataMemberAttribute] public string summary { get; set; }
	}

	#endregion Array 'route's

	#region Array 'bounds'

	[DataContractAttribute]
	public class bounds
	{
		[DataMemberAttribute] public location northeast { get; set; }

		[DataMemberAttribute] public location southwest { get; set; }
	}

	#endregion Array 'bounds'

	#region Array 'legs'

	[DataContractAttribute]
	public class leg
	{
		[DataMemberAttribute] public KeyValue distance { get; set; }

		[DataMemberAttribute] public KeyValue duration { get; set; }

		[DataMemberAttribute] public string end_address { get; set; }

		[DataMemberAttribute] public location end_location { get; set; }

		[DataMemberAttribute] public string start_address { get; set; }

		[DataMemberAttribute] public location start_location { get; set; }

		[DataMemberAttribute] public step[] steps { get; set; }

	}

	#region KeyValue

	/// <summary>
	/// Pairs a display string with its numeric value, as used for the distance and duration of a
	/// leg or step.
	/// </summary>
	[DataContractAttribute]
	public class KeyValue
	{
		[DataMemberAttribute] public string text { get; set; }

		[DataMemberAttribute] public int value { get; set; }
	}

	#endregion KeyValue

	#region Array 'step'

	[DataContractAttribute]
	public class step
	{
		[DataMemberAttribute] public KeyValue distance { get; set; }

		[DataMemberAttribute] public KeyValue duration { get; set; }

		[DataMemberAttribute] public location end_location { get; set; }

		[DataMemberAttribute] public string html_instructions { get; set; }

		[DataMemberAttribute] public polyline polyline { get; set; }

		[DataMemberAttribute] public location start_location { get; set; }

		[DataMemberAttribute] public string travel_mode { get; set; }
	}

	#endregion Array 'step'

	#endregion Array 'legs'

	#region Array 'overview_polyline'

	[DataContractAttribute]
	public class polyline
	{
		/// <summary>
		/// Encoded polyline characters in the format DecodePolyLine expects.
		/// </summary>
		[DataMemberAttribute] public string points { get; set; }
	}

	#endregion Array 'overview_polyline'

	#endregion Google Route Response
}
