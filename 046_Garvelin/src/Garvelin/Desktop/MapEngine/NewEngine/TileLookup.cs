/*
 * Identifies one cached tile image by a name (a chart's map series code or a given string), tile
 * column, row and zoom level. Equals and GetHashCode use only these four fields, so LastUsed and
 * Rect never affect dictionary lookups, and two keys built at different times still match.
 */
using System;
using System.Drawing;
using Garvelin.Components.Common;

namespace Garvelin.Desktop.MapEngine.NewEngine
{
	public struct TileLookup
	{
		public string Filename;
		public int X;
		public int Y;
		public int ZoomLevel;
		public long LastUsed;
		public RectangleF Rect;

		/// <summary>
		/// Uses the chart's MapSeries.Code as the name, so charts sharing a code also share cache
		/// entries for the same tile index.
		/// </summary>
		public static TileLookup FromOsmIndex(OsmIndex osmIndex, Charts.Management.ChartInfo chart)
		{
			return new TileLookup(chart.MapSeries.Code, osmIndex.X, osmIndex.Y, osmIndex.ZoomLevel);
		}

		public static TileLookup FromOsmIndex(OsmIndex osmIndex, string name)
		{
			return new TileLookup(name, osmIndex.X, osmIndex.Y, osmIndex.ZoomLevel);
		}

		public TileLookup(string filename, int x, int y, int zoomLevel)
		{
			Filename = filename;
			X = x;
			Y = y;
			ZoomLevel = zoomLevel;
			LastUsed = DateTime.Now.Ticks;
			Rect = new RectangleF();
		}

		public TileLookup(string filename, int x, int y, int zoomLevel, RectangleF rect)
		{
			Filename = filename;
			X = x;
			Y = y;
			ZoomLevel = zoomLevel;
			LastUsed = DateTime.Now.Ticks;
			Rect = rect;
		}

		public override int GetHashCode()
		{
			return Filename.GetHashCode() ^ X ^ Y ^ ZoomLevel;
		}

		public override bool Equals(object obj)
		{
			if (obj is TileLookup)
			{
				var other = (TileLookup) obj;
				return other.ZoomLevel == ZoomLevel && other.X == X && other.Y == Y && other.Filename == Filename;
			}

			return false;
		}
	}
}
