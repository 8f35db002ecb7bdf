using CoreGraphics;

namespace CoreText
{
	/// <summary>
	/// How a CTLine draws its text: the font, and an outline of StrokeWidth in StrokeColor (none
	/// when 0). The fill always comes from the context's fill colour.
	/// </summary>
	public class CTStringAttributes
	{
		public bool ForegroundColorFromContext { get; set; }

		public CTFont Font { get; set; }

		public float StrokeWidth { get; set; }

		public CGColor StrokeColor { get; set; }
	}
}
