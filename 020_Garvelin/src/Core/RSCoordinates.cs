/*
 * Holds latitude and longitude, plus optional speed, altitude and heading that stay null when
 * unset.
 */
namespace Garvelin.Core
{
	public class RSCoordinates
	{
		public float latitude { get; set; }
		public float longitude { get; set; }
		public float? speed { get; set; }
		public float? altitude { get; set; }
		public float? heading { get; set; }

		public RSCoordinates ()
		{
		}
	}
}
