using Garvelin.Components.Common;

namespace Garvelin.Core
{
	/// <summary>
	/// One crumb of a trail: where the user was and which way he was heading. IsStart marks the
	/// crumb that begins a section of the trail, so no line joins it to the crumb before.
	/// </summary>
	public struct BreadcrumbLocation
	{
		public BreadcrumbLocation(Location location, float heading, bool isStart)
		{
			Location = location;
			Heading = heading;
			IsStart = isStart;
		}

		public Location Location { get; private set; }

		/// <summary>
		/// Degrees clockwise from north.
		/// </summary>
		public float Heading { get; private set; }

		public bool IsStart { get; private set; }
	}
}
