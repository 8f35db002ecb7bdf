/*
 * Pairs a requested font name or family, size and style with a GDI+ Font built at a converted
 * size. Size keeps the requested value while Font holds the converted one, and Dispose releases
 * the Font.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CoreText
{
	/// <summary>
	/// ct font.
	/// HACK: font size 
	/// </summary>
	public class CTFont : IDisposable
	{
		public string Name { get; private set; }

		public float Size { get; private set; }

		public FontStyle Style { get; set; }

		public Font Font { get; private set; }

		public CTFont (string name, float size, FontStyle style = FontStyle.Regular)
		{
			Name = name;
			Size = size;
			Style = style;

			Font = new Font (name, AdjustFontSize (size), style);
		}

        public CTFont(FontFamily family, float size, FontStyle style = FontStyle.Regular)
        {
            Name = family.Name;
            Size = size;
            Style = style;

            Font = new Font(family, AdjustFontSize(size), style);
        }

        public void Dispose ()
		{
			if (Font != null)
				Font.Dispose ();
		}

		/// <summary>
		/// Scales by 72/96 and rounds. For example, 16 becomes 12, and 10 becomes 7.5, which
		/// Math.Round takes to the even value 8.
		/// </summary>
		private static float AdjustFontSize (float size)
		{
			return (float)Math.Round ((double)((size * 72f) / 96f));
		}
	}
}
