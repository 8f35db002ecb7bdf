/*
 * Builds a reduced colour palette from 16-bit pixels. AddColours counts how often each raw value
 * occurs. ReduceColours feeds the distinct colours with their counts into an eight-level octree,
 * averages each node and prunes branches whose share of the budget falls below one. The indexer
 * maps a raw value to the colour of the leaf it reaches and caches the answer. ReduceColours must
 * run after the last AddColours and before the indexer, because it turns the node sums into
 * averages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PRITEDEX.Freedom.Domain;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.UI.Drawing
{
	public class ColourPallette
	{
		// A pallette based on the octree color reduction algorithm
		private readonly OctreeNode _tree = new OctreeNode();
		private readonly Dictionary<short, short> _colourMappings = new Dictionary<short, short>();
		private readonly Dictionary<short, int> _colours = new Dictionary<short, int>();

		public static ColourPallette FromImage(NativeBitmap copy)
		{
			var result = new ColourPallette();
			result.AddColours(copy);
			return result;
		}

		#region Average pallette
		public unsafe void AddColours(NativeBitmap bmp)
		{
			if(bmp.BytesPerPixel != 2)
			{
				throw new System.NotSupportedException("Only 2 bpp images supported");
			}

			var pixelCount = bmp.Height * bmp.Width;

			var scan0 = (short*)bmp.PointerToBytes.ToPointer();
			for(var pixelIndex = 0; pixelIndex < pixelCount; pixelIndex++)
			{
				if(!_colours.ContainsKey(scan0[pixelIndex]))
				{
					_colours.Add(scan0[pixelIndex], 1);
				}
				else
				{
					_colours[scan0[pixelIndex]]++;
				}
			}
		}

		public void ReduceColours(int colourCount)
		{
			foreach(var val in _colours.Keys)
			{
				_tree.AddColour(ColorSupport.From8BitRgb(val), _colours[val]);
			}
			_tree.Finish();
			_tree.ReduceColours(colourCount);
		}

		private static double GetNorm(Color color)
		{
			return GetNorm(color.R, color.G, color.B);
		}

		private static double GetNorm(Color colorOne, Color colorTwo)
		{
			return GetNorm(colorOne.R - colorTwo.R, colorOne.G - colorTwo.G, colorOne.B - colorTwo.B);
		}

		private static double GetNorm(int r, int g, int b)
		{
			return Math.Sqrt((r * r) + (g * g) + (b * b));
		}

		#endregion Average pallette

		public short this[short rawColour]
		{
			get
			{
				// The lock guards the cache, so concurrent lookups of a new value add it only
				// once.
				lock(this)
				{
					if(!_colourMappings.ContainsKey(rawColour))
					{
						_colourMappings.Add(rawColour, ColorSupport.To8BitRgb(_tree.GetColour(ColorSupport.From8BitRgb(rawColour))));
					}
					return _colourMappings[rawColour];
				}
			}
		}

		#region Octree Color Reduction
		class OctreeNode
		{
			private readonly int _level;

			[NotNull]
			private readonly OctreeNode[] _children = new OctreeNode[8];

			private double _r;
			private double _g;
			private double _b;
			private double _repetitions;

			/// <summary>
			/// Each instance builds the whole tree up front, levels 1 to 8, which makes 8^7 =
			/// 2,097,152 terminus nodes.
			/// </summary>
			public OctreeNode()
			{
				_level = 1;
				for(var i = 0; i < 8; i++)
				{
					_children[i] = new OctreeNode(_level + 1);
				}
			}

			private OctreeNode(int level)
			{
				_level = level;
				if(!IsTerminus)
				{
					for(var i = 0; i < 8; i++)
					{
						_children[i] = new OctreeNode(_level + 1);
					}
				}
			}

			/// <summary>
			/// Sums are weighted by count so that Finish can turn them into means, and the colour
			/// descends into one child per level.
			/// </summary>
			public void AddColour(Color color, int reps)
			{
				_r += color.R * reps;
				_g += color.G * reps;
				_b += color.B * reps;
				_repetitions += reps;

				if(!IsTerminus)
				{
					var res = GetRes(color);
					_children[res].AddColour(color, reps);
				}
			}

			private int GetRes(Color color)
			{
				// Level 1 reads bit 7 of each channel and level 7 reads bit 1. For R 200, G 0, B
				// 255 at level 1 the bits are 1, 0, 1, which gives child 5.
				var shift = 8 - _level;
				var red = (color.R >> shift) & 1;
				var green = (color.G >> shift) & 1;
				var blue = (color.B >> shift) & 1;
				return (red << 2) | (green << 1) | (blue);
			}

			private bool IsTerminus { get { return _level == 8; } }

			public void Finish()
			{
				_r /= _repetitions;
				_g /= _repetitions;
				_b /= _repetitions;

				if(!IsTerminus)
				{
					for(var i = 0; i < _children.Length; i++)
					{
						_children[i].Finish();
					}
				}
			}

			public void ReduceColours(int colourCount)
			{
				if(IsTerminus)
				{
					return;
				}
				// takeEvery is the colour budget per pixel. With a budget of 16 over 1000 pixels
				// it is 0.016, so a child with 50 pixels gets 0.8 and is collapsed, while a child
				// with 500 gets 8 and recurses.
				var takeEvery = colourCount / _repetitions;
				for(var i = 0; i < _children.Length; i++)
				{
					var child = _children[i];
					var subColourCount = takeEvery * child._repetitions;
					// The collapsed child carries this node's average, so every colour under it
					// maps to the parent's colour.
					if(subColourCount < 1)
					{
						// Turn child into a terminus node with my unique colour count
						_children[i] = new OctreeNode(8)
						{
							_r = this._r,
							_g = this._g,
							_b = this._b,
							_repetitions = child._repetitions,
						};
					}
					else
					{
						child.ReduceColours((int)subColourCount);
					}
				}
			}

			public Color GetColour(Color color)
			{
				if(IsTerminus)
				{
					return Color.FromArgb((int)_r, (int)_g, (int)_b);
				}
				return _children[GetRes(color)].GetColour(color);
			}
		}
		#endregion Octree Color Reduction
	}
}
