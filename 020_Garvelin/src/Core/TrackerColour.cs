/*
 * Supplies a fixed palette of eight named tracker colours through one shared TrackerColourManager
 * instance, each colour stored as a packed RGBA value with red in the top byte.
 */
using System.Collections.Generic;

namespace Garvelin.Core
{
	public class TrackerColourManager
	{
		/// <summary>
		/// Created once when the type loads, and the private constructor prevents any other
		/// instances.
		/// </summary>
		public static TrackerColourManager Instance = new TrackerColourManager();

		private TrackerColour[] _colours;

		/// <summary>
		/// Returns a new list on each call, so callers can reorder or drop entries without touching
		/// the palette array.
		/// </summary>
		public List<TrackerColour> Colours { get { return new List<TrackerColour>(_colours); } }

		private TrackerColourManager()
		{
			_colours = new[]
					{
						new TrackerColour(Components.Common.ObbetixColours.Black.RgbaValue, "Black"),
						new TrackerColour(Components.Common.ObbetixColours.White.RgbaValue, "White"),
						new TrackerColour(Components.Common.ObbetixColours.Red.RgbaValue, "Red"),
						new TrackerColour(Components.Common.ObbetixColours.Greeen.RgbaValue, "Green"),
						new TrackerColour(Components.Common.ObbetixColours.Blue.RgbaValue, "Blue"),
						new TrackerColour(Components.Common.ObbetixColours.Yellow.RgbaValue, "Yellow"),
						new TrackerColour(Components.Common.ObbetixColours.Magenta.RgbaValue, "Magenta"),
						new TrackerColour(Components.Common.ObbetixColours.Orange.RgbaValue, "Orange")
					};
		}

		/// <summary>
		/// An index at or past the end falls back to the first entry, Black, instead of throwing.
		/// </summary>
		public TrackerColour GetColour(int index)
		{
			TrackerColour colour = _colours[0];

			if(index < _colours.Length)
			{
				colour = _colours[index];
			}
			return colour;
		}

		/// <summary>
		/// Mirrors the same upper-bound check that GetColour uses.
		/// </summary>
		public bool ContainsIndex(int index)
		{
			return index < _colours.Length;
		}
	}

	public class TrackerColour
	{
		public uint Colour { get; private set; }
		public string Name { get; private set; }

		/// <summary>
		/// The byte accessors read red from the top byte down to alpha in the lowest. ARGB rotates
		/// alpha to the top, so 0x11223344 becomes 0x44112233.
		/// </summary>
		public byte R { get { return (byte)(Colour >> 24); } }
		public byte G { get { return (byte)(Colour >> 16); } }
		public byte B { get { return (byte)(Colour >> 8); } }
		public byte A { get { return (byte)(Colour >> 0); } }

		public float Rf { get { return ((byte)(Colour >> 24)) / 255.0f; } }
		public float Gf { get { return ((byte)(Colour >> 16)) / 255.0f; } }
		public float Bf { get { return ((byte)(Colour >> 8)) / 255.0f; } }
		public float Af { get { return ((byte)(Colour >> 0)) / 255.0f; } }

		/// <summary>Stored as ARGB</summary>
		public uint ARGB { get { return (Colour >> 8 | Colour << 24); } }

		public TrackerColour(uint colour, string name)
		{
			Colour = colour;
			Name = name;
		}
	}
}
