/*
 * Calls Google web services for reverse geocoding, address geocoding, place text search and
 * driving directions, and defines the JSON data contracts used for the requests and responses.
 * Each public method first gets the API key from GoogleApiKeyGetter and returns null or an empty
 * list when there is none. Requests are built and sent through the IObbetixWebClient resolved from
 * UIContext.Actx, and responses are read with DataContractJsonSerializer. Directions are posted to
 * the Routes API as JSON, and the first route's encoded polyline is decoded into Location points.
 * Exceptions raised while sending and reading a request are caught and logged, and the method
 * returns null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Network;
using Garvelin.Core;
using Garvelin.RoutePlan;

namespace Garvelin.iOS.UI {
	public static class GoogleApiAccess {
		const string ROUTES_API_URL = "https://routes.googleapis.com/directions/v2:computeRoutes";
		/// <summary>
		/// Sent as the X-Goog-FieldMask header so the response carries only distance, duration and
		/// the encoded polyline, which are the fields RoutesApiRoute declares.
		/// </summary>
		const string ROUTES_API_FIELD_MASK = "routes.distanceMeters,routes.duration,routes.polyline.encodedPolyline";

		/// <summary>
		/// Replaceable key source. The null-conditional chain yields null when there is no context
		/// or no secrets service. Every public method treats a null or empty key as no key and
		/// returns before making a request.
		/// </summary>
		public static Func<string> GoogleApiKeyGetter = () => UIContext.Actx?.GetService<Garvelin.Components.Secrets.ISecretsService>(true)?.GetSecret(Garvelin.Components.Secrets.SecretsNames.Google);

		/// <summary>
		/// Resolved from the context on each access, so every request uses whichever client is
		/// registered at that moment.
		/// </summary>
		static IObbetixWebClient s_webClient
		{
			get
			{
				return UIContext.Actx.GetService<IObbetixWebClient>(false);
			}
		}

		/// <summary>
		/// Returns the formatted address of the first geocoding result for the coordinates. It
		/// returns null when there is no key or no result, or after a logged exception.
		/// </summary>
		public static async Task<string> ReverseGeocode(double latitude, double longitude)
		{
			var apiKey = GoogleApiKeyGetter?.Invoke();
			if (string.IsNullOrEmpty(apiKey))
				return null;
			try {
				// Formatting with the invariant culture keeps a dot as the decimal mark, so 51.5
				// never becomes 51,5 in the query string.
				var uri = string.Format(CultureInfo.InvariantCulture, "https://maps.googleapis.com/maps/api/geocode/json?latlng={0},{1}&sensor=false&key={2}", latitude, longitude, apiKey);
				
				var request = s_webClient.CreateRequest(uri);
				
				request.Method = "GET";
				
				var rawResult = await s_webClient.SendRequest(
					request, 
					CancellationToken.None, 
					null).ConfigureAwait(false);
				
				var serializer = new DataContractJsonSerializer(typeof(GoogleGeoCodeResponse));
				
				using (var ms = new MemoryStream(rawResult)) {
					var geocodeResponse = (GoogleGeoCodeResponse)serializer.ReadObject(ms);
					// Only the first result is used; an empty array falls through to the null
					// return.
					if (geocodeResponse.results.Length > 0)
						return geocodeResponse.results[0].formatted_address;
				}
								
			} catch (Exception ex) {
				Logging.Instance.LogError("Reverse geocode exception: " + ex.Message);
			}
			return null;
		}

		/// <summary>
		/// Callback form: runs the async lookup on a task and passes its result, including null, to
		/// completed.
		/// </summary>
		public static void ReverseGeocode(double latitude, double longitude, Action<string> completed)
		{
			Task.Factory.StartNew(async () => {
				var result = await ReverseGeocode(latitude, longitude);
				completed.Invoke(result);
			});
		}

		/// <summary>
		/// Returns the points of the first driving route between two inputs. Each input may be an
		/// address or a latitude,longitude pair. The result is null when there is no key, the
		/// status is not a success, no route comes back, or any exception occurs.
		/// </summary>
		public static async Task<IList<Location>> GetDirections(string startLocation, string endLocation)
		{
			var apiKey = GoogleApiKeyGetter?.Invoke();
			if (string.IsNullOrEmpty(apiKey))
				return null;
			try {
				// FromInput throws for blank input or out-of-range coordinates; the general catch
				// below logs that and the method returns null. The avoid flags are read from
				// SettingsManager on every call.
				var routesRequest = new RoutesApiRequest() {
					origin = RoutesApiWaypoint.FromInput(startLocation),
					destination = RoutesApiWaypoint.FromInput(endLocation),
					travelMode = "DRIVE",
					routingPreference = "TRAFFIC_AWARE",
					computeAlternativeRoutes = false,
					routeModifiers = new RoutesApiRouteModifiers() {
						avoidHighways = SettingsManager.GoogleMapAvoidHighways,
						avoidTolls = SettingsManager.GoogleMapAvoidTolls,
						avoidFerries = SettingsManager.GoogleMapAvoidFerries
					},
					units = "METRIC"
				};

				byte[] requestBytes;
				// No member names are overridden, so the lower-camel property names of the
				// contract classes become the JSON keys of the posted body.
				var requestSerializer = new DataContractJsonSerializer(typeof(RoutesApiRequest));
				using (var requestStream = new MemoryStream()) {
					requestSerializer.WriteObject(requestStream, routesRequest);
					requestBytes = requestStream.ToArray();
				}

				var request = s_webClient.CreateRequest(ROUTES_API_URL);
				request.Method = "POST";
				request.ContentType = "application/json";
				request.Content = requestBytes;
				// The key goes in a header here, while the geocoding and place calls put it in the
				// query string.
				request.AddHeader("X-Goog-Api-Key", apiKey);
				request.AddHeader("X-Goog-FieldMask", ROUTES_API_FIELD_MASK);

				var response = await s_webClient.Send(request).ConfigureAwait(false);
				// A non-success status is logged with its code and returns null without the body
				// being read.
				if (!response.IsSuccessStatusCode) {
					var statusCode = response.StatusCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
					Logging.Instance.LogError("Failed to obtain Google Directions", statusCode);
					return null;
				}

				var serializer = new DataContractJsonSerializer(typeof(GoogleRoutesApiResponse));
				using (var ms = new MemoryStream(response.Content)) {
					var routesResponse = (GoogleRoutesApiResponse)serializer.ReadObject(ms);
					// A missing or empty routes array falls through to the null return; only the
					// first route is decoded.
					if (routesResponse?.routes != null && routesResponse.routes.Length >0)
						return DecodePolyLine(routesResponse.routes[0].polyline.encodedPolyline);
				}
			} catch (WebException we) when (we.Response is HttpWebResponse response) {
					using (response) {
						using (var reader = new StreamReader(response.GetResponseStream())) {
							Logging.Instance.LogError(
								$"Google directions request failed with status {(int)response.StatusCode}: {reader.ReadToEnd()}");
						} 
					}
			} catch (Exception ex) {
				Logging.Instance.LogError("Google directions exception: " + ex.Message);
			}
			return null;
		}
		
		/// <summary>
		/// Decodes the encoded-polyline format. Each point is stored as two signed deltas from the
		/// previous point, latitude first. Each delta is written as 5-bit chunks in printable
		/// characters, and the running totals are divided by 1E5 to give degrees.
		/// </summary>
		static IList<Location> DecodePolyLine(string encoded)
		{
			List<Location> decoded = new List<Location>();
			int index = 0;
			int len = encoded.Length;
			int lat = 0;
			int lng = 0;
			
			while (index < len) {
				int b;
				int shift = 0;
				int result = 0;
				do {
					// Each character minus 63 gives a chunk. Its low five bits go into the next
					// 5-bit slot, and the 0x20 bit means another chunk follows. For 'A' (65): 65 -
					// 63 = 2, which is below 0x20, so the value is 2 in a single chunk.
					b = (int)encoded[index++] - 63;
					result |= (b & 0x1f) << shift;
					shift += 5;
				} while (b >= 0x20);
				// A set low bit marks a negative value, and the other bits are inverted. The value
				// 2 has low bit 0, so the delta is 2 >> 1 = 1; the value 3 gives ~(3 >> 1) = ~1 =
				// -2.
				int dlat = ((result & 1) != 0 ? ~(result >> 1) : (result >> 1));
				lat += dlat;
				
				shift = 0;
				result = 0;
				do {
					b = (int)encoded[index++] - 63;
					result |= (b & 0x1f) << shift;
					shift += 5;
				} while (b >= 0x20);
				int dlng = ((result & 1) != 0 ? ~(result >> 1) : (result >> 1));
				lng += dlng;
				
				// Totals carry over from point to point, so a latitude total of 1 gives 0.00001
				// degrees.
				decoded.Add(new Location(lat / 1E5, lng / 1E5, 0f));
			}
			return decoded;
		}

		/// <summary>
		/// Geocodes free text and returns the matches closer to currentLocation than
		/// maximumSearchRadius as points of interest. A missing key, or text that is null, empty or
		/// shorter than three characters, gives an empty list without any request.
		/// </summary>
		public static async Task<List<PointOfInterest>> LookUpLocation(string str, Location currentLocation, Distance maximumSearchRadius)
		{
			var apiKey = GoogleApiKeyGetter?.Invoke();
			var pois = new List<PointOfInterest>();
			
			if (string.IsNullOrEmpty(apiKey))
				return pois;
			
			if (string.IsNullOrEmpty(str))
				return pois;
			
			if (str.Length < 3)
				return pois;
			
			GoogleGeoCodeResponse geocode = null;

			try
			{
				// Spaces in the search text are sent as '+' in the address parameter.
				var uri = string.Format(
					"https://maps.googleapis.com/maps/api/geocode/json?address={0}&sensor=false&key={1}",
					str.Replace(" ", "+"), 
					apiKey);
				
				var request = s_webClient.CreateRequest(uri);
				request.Method = "GET";
				
				var rawResult = await s_webClient.SendRequest(
					request, 
					CancellationToken.None, 
					null).ConfigureAwait(false);
				
				var serializer = new DataContractJsonSerializer(
					typeof(GoogleGeoCodeResponse));

				using (var ms = new MemoryStream(rawResult))
					geocode = (GoogleGeoCodeResponse)serializer.ReadObject(ms);
			}
			catch (Exception ex)
			{
				// After a failed request geocode stays null, so the method returns the empty list.
				Console.WriteLine("Exception looking up geocode: {0}", ex.Message);
			}
			
			if (geocode != null)
			{
				foreach (var result in geocode.results)
				{
					// The contract holds lat and lng as strings. Parsing with the invariant
					// culture reads "51.5" as 51.5 in every locale.
					var lat = double.Parse(
						result.geometry.location.lat,
						CultureInfo.InvariantCulture);
						
						var lng =double.Parse(
							result.geometry.location.lng,
							CultureInfo.InvariantCulture);

						var loc = new Location(lat, lng, 0f);

						// Only include locations that are close enough to the current location,
						// as the search terms are full of rubbish.
						if (CalculationService.DistanceBetween(currentLocation, loc) < maximumSearchRadius)
						{
							// Each kept result becomes a point of interest titled with its
							// formatted address and described by its coordinates in the current
							// coordinate format.
							var poi = new PointOfInterest(loc);
							poi.HideType = true;
							poi.Description = FormatService.FormatCoordinate(
								UnitSettings.Current.CoordinateFormat, 2, loc);
							poi.Title = result.formatted_address;
								
							pois.Add(poi);
						}
				}
			}
			
			return pois;
		}

		/// <summary>
		/// Works like LookUpLocation but uses the place text search, with currentLocation and a
		/// radius of 50000 in the query. Each result is titled with the place's name, and the same
		/// key and length checks give an empty list.
		/// </summary>
		public static async Task<List<PointOfInterest>> LookUpPlaces(string str, Location currentLocation, Distance maximumSearchRadius)
		{
			var apiKey = GoogleApiKeyGetter?.Invoke();
			var pois = new List<PointOfInterest>();
			
			
			if (string.IsNullOrEmpty(apiKey))
				return pois;
			
			if (string.IsNullOrEmpty(str))
				return pois;
			
			if (str.Length < 3)
				return pois;
			
			GooglePlaceSearchResponse geocode = null;

			try
			{
				// The coordinates are formatted with the invariant culture so the location
				// parameter keeps dot decimals.
				var uri = string.Format("https://maps.googleapis.com/maps/api/place/textsearch/json?query={0}&location={1},{2}&radius=50000&key={3}",
				                        str.Replace(" ", "+"), currentLocation.Latitude.ToString(CultureInfo.InvariantCulture),
				                        currentLocation.Longitude.ToString(CultureInfo.InvariantCulture), apiKey);

				var request = s_webClient.CreateRequest(uri);
				request.Method = "GET";
				
				var rawResult = await s_webClient.SendRequest(
					request, 
					CancellationToken.None, 
					null).ConfigureAwait(false);
				
				var serializer = new DataContractJsonSerializer(
					typeof(GooglePlaceSearchResponse));

				using (var ms = new MemoryStream(rawResult))
					geocode = (GooglePlaceSearchResponse)serializer.ReadObject(ms);
			}
			catch (Exception ex)
			{
				// The message and stack trace go to the console; geocode stays null and the empty
				// list is returned.
				Console.WriteLine("Exception looking up Google places: {0}\n{1}", ex.Message, ex.StackTrace);
			}
			
			if (geocode != null)
			{
				foreach (var result in geocode.results)
				{
					// The place contract's coordinates go straight to Location, with no string
					// parsing step as in LookUpLocation.
					var loc = new Location(result.geometry.location.lat, result.geometry.location.lng, 0f);
					
					// Only include locations that are close enough to the current location, as the search terms are full of rubbish.
					if (CalculationService.DistanceBetween(currentLocation, loc) < maximumSearchRadius)
					{
						var poi = new PointOfInterest(loc);
						poi.HideType = true;
						poi.Description = FormatService.FormatCoordinate(
							UnitSettings.Current.CoordinateFormat, 2, loc);
						poi.Title = result.name;
						pois.Add(poi);
					}
				}
			}
			
			return pois;
		}

	}
	
	/// <summary>
	/// Geocoding response read by ReverseGeocode and LookUpLocation. The member names are the JSON
	/// keys, since no DataMember sets a name.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class GoogleGeoCodeResponse
	{
		[System.Runtime.Serialization.DataMember]
		public string status { get; set; }

		[System.Runtime.Serialization.DataMember]
		public results[] results { get; set; }
	}
	
	/// <summary>
	/// One geocoding result; ReverseGeocode and LookUpLocation use formatted_address and geometry.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class results
	{
		[System.Runtime.Serialization.DataMember]
		public string formatted_address { get; set; }
		
		[System.Runtime.Serialization.DataMember]
		public geometry geometry { get; set; }
		
		[System.Runtime.Serialization.DataMember]
		public string[] types { get; set; }
		
		[System.Runtime.Serialization.DataMember]
		public address_component[] address_components { get; set; }
	} 
	
	[System.Runtime.Serialization.DataContract]
	public class geometry
	{
		[System.Runtime.Serialization.DataMember]
		public string location_type { get; set; }
		
		[System.Runtime.Serialization.DataMember]
		public location location { get; set; }
	}
	
	/// <summary>
	/// Coordinates stored as strings, which LookUpLocation converts with double.Parse.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class location
	{
		[System.Runtime.Serialization.DataMember]
		public string lat { get; set; }
		
		[System.Runtime.Serialization.DataMember]
		public string lng { get; set; }
	}
	
	[System.Runtime.Serialization.DataContract]
	public class address_component
	{
		[System.Runtime.Serialization.DataMember]
		public string long_name { get; set; }
		
		[System.Runtime.Serialization.DataMember]
		public string short_name { get; set; }
		
		[System.Runtime.Serialization.DataMember]
		public string[] types { get; set; }
	}

	/// <summary>
	/// Route response shape with bounds, legs, steps and polylines, named after its JSON keys.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class GoogleRouteResponse
	{
		[System.Runtime.Serialization.DataMember]
		public route[] routes { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string status { get; set; }
	}

	[System.Runtime.Serialization.DataContract]
	public class route
	{
		[System.Runtime.Serialization.DataMember]
		public bounds bounds { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string copyrights { get; set; }

		[System.Runtime.Serialization.DataMember]
		public leg[] legs { get; set; }

		[System.Runtime.Serialization.DataMember]
		public polyline overview_polyline { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string summary { get; set; }
	}

	[System.Runtime.Serialization.DataContract]
	public class bounds
	{
		[System.Runtime.Serialization.DataMember]
		public location northeast { get; set; }

		[System.Runtime.Serialization.DataMember]
		public location southwest { get; set; }

	}
	
	/// <summary>
	/// One route leg; distance and duration each hold a text form and a numeric value.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class leg
	{
		[System.Runtime.Serialization.DataMember]
		public KeyValue distance { get; set; }

		[System.Runtime.Serialization.DataMember]
		public KeyValue duration { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string end_address { get; set; }

		[System.Runtime.Serialization.DataMember]
		public location end_location { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string start_address { get; set; }

		[System.Runtime.Serialization.DataMember]
		public location start_location { get; set; }

		[System.Runtime.Serialization.DataMember]
		public step[] steps { get; set; }
	}

	[System.Runtime.Serialization.DataContract]
	public class KeyValue
	{
		[System.Runtime.Serialization.DataMember]
		public string text { get; set; }

		[System.Runtime.Serialization.DataMember]
		public int value { get; set; }
	}

	[System.Runtime.Serialization.DataContract]
	public class step
	{
		[System.Runtime.Serialization.DataMember]
		public KeyValue distance { get; set; }

		[System.Runtime.Serialization.DataMember]
		public KeyValue duration { get; set; }

		[System.Runtime.Serialization.DataMember]
		public location end_location { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string html_instructions { get; set; }

		[System.Runtime.Serialization.DataMember]
		public polyline polyline { get; set; }

		[System.Runtime.Serialization.DataMember]
		public location start_location { get; set; }
		
		[System.Runtime.Serialization.DataMember]
		public string travel_mode { get; set; }
	}

	/// <summary>
	/// Encoded polyline text in the points member, the format that DecodePolyLine reads.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class polyline
	{
		[System.Runtime.Serialization.DataMember]
		public string points { get; set; }
	}

	/// <summary>
	/// Body posted by GetDirections to computeRoutes; origin and destination come from
	/// RoutesApiWaypoint.FromInput.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class RoutesApiRequest
	{
		[System.Runtime.Serialization.DataMember]
		public RoutesApiWaypoint origin { get; set; }

		[System.Runtime.Serialization.DataMember]
		public RoutesApiWaypoint destination { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string travelMode { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string routingPreference { get; set; }

		[System.Runtime.Serialization.DataMember]
		public bool computeAlternativeRoutes { get; set; }

		[System.Runtime.Serialization.DataMember]
		public RoutesApiRouteModifiers routeModifiers { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string units { get; set; }
	}

	/// <summary>
	/// With EmitDefaultValue false, a null member is left out of the JSON, so a waypoint from
	/// FromInput serialises with only address or only location.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class RoutesApiWaypoint
	{
		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
		public string address { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
		public RoutesApiLocation location { get; set; }

		/// <summary>
		/// Turns user text into a waypoint: a parsable coordinate pair becomes a location, and any
		/// other text is sent as an address. Blank input throws ArgumentException.
		/// </summary>
		internal static RoutesApiWaypoint FromInput(string input)
		{
			if (string.IsNullOrWhiteSpace(input))
				throw new ArgumentException("A route waypoint must contain an address or coordinates.", nameof(input));

			// The first attempt is a plain comma split with invariant parsing, so "51.5,-0.12"
			// gives 51.5 and -0.12.
			var parts = input.Split(',');
			var culture = CultureInfo.InvariantCulture;
			// Any other part count retries with ", " under the current culture. In a comma-decimal
			// culture, "51,5, -0,12" first splits into four parts, then into "51,5" and "-0,12".
			if (parts.Length != 2) {
				parts = input.Split(new[] { ", " }, StringSplitOptions.None);
				culture = CultureInfo.CurrentCulture;
			}

			// Text such as "London, UK" splits into two parts but fails to parse, so it is sent as
			// an address.
			if (parts.Length == 2 &&
				double.TryParse(parts[0], NumberStyles.Float, culture, out var latitude) &&
				double.TryParse(parts[1], NumberStyles.Float, culture, out var longitude)) {
				// Parsed coordinates that are NaN or outside ±90 latitude or ±180 longitude throw,
				// rather than being sent as an address.
				if (double.IsNaN(latitude) || latitude < -90 || latitude > 90 ||
					double.IsNaN(longitude) || longitude < -180 || longitude > 180)
					throw new ArgumentOutOfRangeException(nameof(input), "Route coordinates must have a latitude between -90 and 90 and a longitude between -180 and 180.");
				return new RoutesApiWaypoint() {
					location = new RoutesApiLocation() {
						latLng = new RoutesApiLatLng() {
							latitude = latitude,
							longitude = longitude
						}
					}
				};
			}

			return new RoutesApiWaypoint() { address = input };
		}
	}

	[System.Runtime.Serialization.DataContract]
	public class RoutesApiLocation
	{
		[System.Runtime.Serialization.DataMember]
		public RoutesApiLatLng latLng { get; set; }
	}

	[System.Runtime.Serialization.DataContract]
	public class RoutesApiLatLng
	{
		[System.Runtime.Serialization.DataMember]
		public double latitude { get; set; }

		[System.Runtime.Serialization.DataMember]
		public double longitude { get; set; }
	}

	[System.Runtime.Serialization.DataContract]
	public class RoutesApiRouteModifiers
	{
		[System.Runtime.Serialization.DataMember]
		public bool avoidTolls { get; set; }

		[System.Runtime.Serialization.DataMember]
		public bool avoidHighways { get; set; }

		[System.Runtime.Serialization.DataMember]
		public bool avoidFerries { get; set; }
	}

	/// <summary>
	/// Routes API response holding only the routes array, matching the fields named in
	/// ROUTES_API_FIELD_MASK.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class GoogleRoutesApiResponse
	{
		[System.Runtime.Serialization.DataMember]
		public RoutesApiRoute[] routes { get; set; }
	}

	/// <summary>
	/// One route. Duration stays a string as received; GetDirections uses only the polyline.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class RoutesApiRoute
	{
		[System.Runtime.Serialization.DataMember]
		public int distanceMeters { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string duration { get; set; }

		[System.Runtime.Serialization.DataMember]
		public RoutesApiPolyline polyline { get; set; }
	}

	[System.Runtime.Serialization.DataContract]
	public class RoutesApiPolyline
	{
		[System.Runtime.Serialization.DataMember]
		public string encodedPolyline { get; set; }
	}
}
