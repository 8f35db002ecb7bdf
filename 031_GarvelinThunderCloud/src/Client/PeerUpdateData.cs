/*
 * Value objects that carry one position report from the location channel to its receiver, one
 * subclass per source: app peers, trackers and modems. The shared base holds the id, name,
 * coordinates, heading and speed.
 */
namespace Garvelin.ThunderCloud.Client
{
	public abstract class LocationUpdateData
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public float Latitude { get; set; }
		public float Longitude { get; set; }
		public float Heading { get; set; }
		public float Speed { get; set; }

		public LocationUpdateData (int id, string name, float lat, float lon, float head, float speed)
		{
			Id = id;
			Name = name;
			Latitude = lat;
			Longitude = lon;
			Heading = head;
			Speed = speed;
		}
	}

	/// <summary>
	/// Peer updates always have an empty Name. They add altitude, a colour index and the status
	/// byte set from Location2 flags.
	/// </summary>
	public class PeerUpdateData : LocationUpdateData
    {
		public float Altitude { get; set; }
		public int ColourIndex { get; set; }
		public byte Status {get;set;}

		public PeerUpdateData (int id, float lat, float lon, float alt, float head, float speed, int colourIndex)
			: base(id, "", lat, lon, head, speed)
		{
			Altitude = alt;
			ColourIndex = colourIndex;
		}
	}

	/// <summary>
	/// Adds nothing to the base. Name carries the trimmed tracker IMEI.
	/// </summary>
	public class TrackerUpdateData : LocationUpdateData
	{
		public TrackerUpdateData (int id, string name, float lat, float lon, float head, float speed)
			: base(id, name, lat, lon, head, speed)
		{
		}
	}

	/// <summary>
	/// Name carries the last 15 characters of the modem's device id, and Altitude is kept as
	/// received.
	/// </summary>
	public class SierraUpdateData : LocationUpdateData
	{
		public float Altitude{ get; set; }

		public SierraUpdateData (int id, string name, float lat, float lon, float alt, float head, float speed)
			: base(id, name, lat, lon, head, speed)
		{
			Altitude = alt;
		}
	}
}
