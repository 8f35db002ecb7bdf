namespace Garvelin.iOS.UI {
	/// <summary>
	/// The answer of the Places text search. Member names are the JSON keys as they stand, like
	/// the geocoding contract beside it; here the coordinates are numbers.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public class GooglePlaceSearchResponse
	{
		[System.Runtime.Serialization.DataMember]
		public string status { get; set; }

		[System.Runtime.Serialization.DataMember]
		public place[] results { get; set; }

		[System.Runtime.Serialization.DataContract]
		public class place
		{
			[System.Runtime.Serialization.DataMember]
			public string name { get; set; }

			[System.Runtime.Serialization.DataMember]
			public placeGeometry geometry { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		public class placeGeometry
		{
			[System.Runtime.Serialization.DataMember]
			public placeLocation location { get; set; }
		}

		[System.Runtime.Serialization.DataContract]
		public class placeLocation
		{
			[System.Runtime.Serialization.DataMember]
			public double lat { get; set; }

			[System.Runtime.Serialization.DataMember]
			public double lng { get; set; }
		}
	}
}
