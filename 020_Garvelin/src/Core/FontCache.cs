using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CoreText;

namespace Garvelin.Core
{
	/// <summary>
	/// The fonts the map painters draw text with, made once per family, size and style and kept for
	/// the life of the program (callers must not dispose them).
	/// </summary>
	public static class FontCache
	{
		private static readonly Dictionary<string, CTFont> s_fonts = new Dictionary<string, CTFont>();

		/// <summary>
		/// The regular sans-serif font of the given size.
		/// </summary>
		public static CTFont GetDefaultFont(float size)
		{
			return GetFont(FontFamily.GenericSansSerif, size, FontStyle.Regular);
		}

		/// <summary>
		/// The bold sans-serif font of the given size.
		/// </summary>
		public static CTFont GetDefaultBoldFont(float size)
		{
			return GetFont(FontFamily.GenericSansSerif, size, FontStyle.Bold);
		}

		/// <summary>
		/// A font of a generic family: "Serif", "SansSerif" and "MonoSpace" are the system's generic
		/// families; any other name (such as "Script") is looked up among the installed families,
		/// and the sans-serif family stands in when none has that name.
		/// </summary>
		public static CTFont GetGenericFont(string genericFamily, float size, bool bold, bool italic)
		{
			var style = (bold ? FontStyle.Bold : FontStyle.Regular) | (italic ? FontStyle.Italic : FontStyle.Regular);

			return GetFont(GetFamily(genericFamily), size, style);
		}

		private static FontFamily GetFamily(string genericFamily)
		{
			switch (genericFamily)
			{
				case "Serif":
					return FontFamily.GenericSerif;
				case "SansSerif":
					return FontFamily.GenericSansSerif;
				case "MonoSpace":
					return FontFamily.GenericMonospace;
				default:
					return FontFamily.Families.FirstOrDefault(f => string.Equals(f.Name, genericFamily, StringComparison.OrdinalIgnoreCase))
						?? FontFamily.GenericSansSerif;
			}
		}

		private static CTFont GetFont(FontFamily family, float size, FontStyle style)
		{
			string key = family.Name + "|" + size + "|" + style;

			lock (s_fonts)
			{
				CTFont font;
				if (!s_fonts.TryGetValue(key, out font))
				{
					font = new CTFont(family, size, style);
					s_fonts.Add(key, font);
				}

				return font;
			}
		}
	}
}
