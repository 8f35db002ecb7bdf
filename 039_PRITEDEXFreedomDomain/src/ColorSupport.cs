/*
 * Converts colours to and from text and to and from a packed 16-bit value. The static constructor
 * fills two dictionaries by reflection, first from the public static Color fields and properties
 * and then from the SystemColors properties. The first name found for a given Color wins, and
 * later names for an equal Color are dropped. ColorToString looks a colour up in these
 * dictionaries and falls back to a hex ARGB string, while StringToColor parses the two hex forms
 * itself and passes anything else to Color.FromName.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;

using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public static class ColorSupport
    {
        /// <summary>
        /// Lookup uses System.Drawing Color equality, which compares the name and known-colour
        /// state as well as ARGB. A colour built with FromArgb therefore does not find a named
        /// entry even when its channels match.
        /// </summary>
        private static Dictionary<Color, string> mColorNames;
        private static Dictionary<string, Color> mColorValues;

        static ColorSupport()
        {
            mColorNames = new Dictionary<Color, string>();
            mColorValues = new Dictionary<string, Color>();

            FieldInfo[] fields = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static);
            for (int i = 0; i < fields.Length; i++)
            {
                AddColor(fields[i].Name, (Color)fields[i].GetValue(null));
            }

            PropertyInfo[] properties = typeof(Color).GetProperties(BindingFlags.Public | BindingFlags.Static);
            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].PropertyType == typeof(Color))
                {
                    AddColor(properties[i].Name, (Color)properties[i].GetValue(null, null));
                }
            }

            properties = typeof(SystemColors).GetProperties(BindingFlags.Public | BindingFlags.Static);
            for (int i = 0; i < properties.Length; i++)
            {
                if (properties[i].PropertyType == typeof(Color))
                {
                    AddColor(properties[i].Name, (Color)properties[i].GetValue(null, null));
                }
            }

        }


        /// <summary>
        /// Keyed on the Color, so duplicates by value keep the first name. The reverse map only
        /// gets an entry alongside it.
        /// </summary>
        private static void AddColor(string name, Color color)
        {
            if (!mColorNames.ContainsKey(color))
            {
                mColorNames.Add(color, name);
                mColorValues.Add(name, color);
            }
        }

        public static string ColorToString(Color color)
        {
            string colorValue;
            if (!mColorNames.TryGetValue(color, out colorValue))
            {
                // Unnamed colours become "#" plus the ARGB as eight hex digits, which StringToColor
                // parses back.
                colorValue = "#" + color.ToArgb().ToString("x8");
            }
            return colorValue;
        }

        public static Color StringToColor(this string colorName)
        {
            // Any exception from the hex branches is swallowed, and the string goes to
            // Color.FromName instead.
            try
            {
                // "#rrggbb" is parsed as hex with full opacity added as "ff", and "#aarrggbb" as
                // hex; anything else falls through to Color.FromName.
                if (colorName.Length == 7 && colorName[0] == '#')
                {
                    // Example: "#336699" becomes "ff336699", which ParseHex turns into 0xFF336699.
                    // In the default unchecked context that wraps to a negative int holding the
                    // same 32 bits, which is the form FromArgb(int) takes.
                    return Color.FromArgb(ParseHex("ff" + colorName.Trim(new char[] { '#' })));
                }
                if (colorName.Length == 9 && colorName[0] == '#')
                {
                    return Color.FromArgb(ParseHex(colorName.Substring(1)));
                }
            }
            catch
            {
            }
            return Color.FromName(colorName);
        }

        private static int ParseHex(string hex)
        {
            int result = 0;

            for (int index = 0; index < hex.Length; index++)
            {
                // Each character shifts in one hex digit. Characters outside 0-9, a-f and A-F add
                // nothing, so they count as zero digits instead of raising an error.
                result <<= 4;
                switch (hex[index])
                {
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        result += hex[index] - '0';
                        break;
                    case 'a':
                    case 'A':
                        result += 10;
                        break;
                    case 'b':
                    case 'B':
                        result += 11;
                        break;
                    case 'c':
                    case 'C':
                        result += 12;
                        break;
                    case 'd':
                    case 'D':
                        result += 13;
                        break;
                    case 'e':
                    case 'E':
                        result += 14;
                        break;
                    case 'f':
                    case 'F':
                        result += 15;
                        break;
                }
            }

            return result;

        }

        #region [Colour conversions to and from System.Drawing.Color] 

        /// <summary>
        /// Uses five bits per channel: red from bits 10-14, green from bits 5-9 and blue from bits
        /// 0-4, each multiplied by 8 to give 0-248. Example: 0x7FFF gives (248, 248, 248). A
        /// negative short keeps its sign through the shift and yields a negative red, which
        /// FromArgb rejects with an ArgumentException.
        /// </summary>
        public static Color From8BitRgb(short colour)
        {
            var r = colour >> 10 << 3;
            var g = (colour >> 5 & 0x1F) << 3;
            var b = (colour & 0x1F) << 3;
            return Color.FromArgb(r, g, b);
        }

        public static short To8BitRgb(Color color)
        {
            // Keeps the top five bits of each channel, so a round trip can lose up to 7 per
            // channel. Example: (200, 100, 50) packs to 25990 and unpacks as (200, 96, 48).
            return (short)((color.R >> 3 << 10) + (color.G >> 3 << 5) + (color.B >> 3));
        }

        public static bool AreEqual(Color one, Color two)
        {
            // Compares only the ARGB value, so a named colour and a FromArgb colour with the same
            // channels are equal here even though Color.Equals treats them as different.
            return one.ToArgb() == two.ToArgb();
        }

        #endregion [Colour conversions to and from System.Drawing.Color] 
    }
}
