namespace Garvelin.Core
{
	/// <summary>
	/// The colour a trail is drawn in, each channel from 0 to 1.
	/// </summary>
	public class BreadcrumbColour
	{
		public BreadcrumbColour(float r, float g, float b)
		{
			R = r;
			G = g;
			B = b;
		}

		public float R { get; private set; }
		public float G { get; private set; }
		public float B { get; private set; }

		/// <summary>
		/// The tracking colour of that index in the tracker palette.
		/// </summary>
		public static BreadcrumbColour FromTrackingColourIndex(int index)
		{
			TrackerColour colour = TrackerColourManager.Instance.GetColour(index);
			return new BreadcrumbColour(colour.Rf, colour.Gf, colour.Bf);
		}
	}
}
