using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Network;
using Garvelin.Components.Secrets;

namespace Garvelin.iOS.UI {
	/// <summary>
	/// Turns a what3words address ("filled.count.soap") into a position through the what3words
	/// service (convert-to-coordinates), at SystemSettings.What3WordsUrl, with the key from the
	/// app secrets.
	/// </summary>
	public class What3WordsAccess {
		static IObbetixWebClient s_webClient
		{
			get
			{
				return UIContext.Actx.GetService<IObbetixWebClient>(false);
			}
		}

		/// <summary>
		/// The position of the three words, or null when there is no key or the service knows no
		/// such address. A failed request throws.
		/// </summary>
		public Location ForwardLookup(string words)
		{
			var apiKey = UIContext.Actx?.GetService<ISecretsService>(true)?.GetSecret(SecretsNames.W3W);
			if (string.IsNullOrEmpty(apiKey) || string.IsNullOrEmpty(words))
				return null;

			var uri = string.Format(CultureInfo.InvariantCulture, "{0}convert-to-coordinates?words={1}&key={2}",
				SystemSettings.Current.What3WordsUrl, Uri.EscapeDataString(words.Trim()), Uri.EscapeDataString(apiKey));
			var request = s_webClient.CreateRequest(uri);
			request.Method = "GET";

			var rawResult = s_webClient.SendRequest(request, CancellationToken.None, null).GetAwaiter().GetResult();

			var serializer = new DataContractJsonSerializer(typeof(What3WordsResponse));
			using (var ms = new MemoryStream(rawResult)) {
				var response = (What3WordsResponse)serializer.ReadObject(ms);
				if (response.coordinates == null)
					return null;
				return new Location(response.coordinates.lat, response.coordinates.lng, 0f);
			}
		}

		/// <summary>
		/// Member names are the JSON keys of the service's answer.
		/// </summary>
		[System.Runtime.Serialization.DataContract]
		public class What3WordsResponse
		{
			[System.Runtime.Serialization.DataMember]
			public What3WordsCoordinates coordinates { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		public class What3WordsCoordinates
		{
			[System.Runtime.Serialization.DataMember]
			public double lat { get; set; }

			[System.Runtime.Serialization.DataMember]
			public double lng { get; set; }
		}
	}
}
