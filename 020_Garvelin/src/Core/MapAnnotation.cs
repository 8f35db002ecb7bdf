/*
 * Holds a drawable map shape: an ordered list of Location points together with packed line and
 * fill colours, line thickness, arrow, dash and hatch settings, and a zoom scale. Colours are
 * packed as 32-bit RGBA with red in the top byte, and both the constructors and the channel
 * accessors use that order. Points come in through AddPoint, which also keeps the tracked bounding
 * box fields current, or by replacing the whole list, while the public bounding box properties
 * recompute from the points on every read. Clone deep-copies the points under a new packet id, and
 * InterpolatePoints resamples the outline for a given map resolution.
 */
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.OSX.Graphics;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Garvelin.Core
{
	[Serializable]
	public class MapAnnotation
	{
		/// <summary>
		/// Set only in the constructors; the parameterless one takes it from DateTime.Now.Ticks.
		/// </summary>
		private readonly long _packetId;
		private uint _colourRgba;
		private List<Location> _points;
		private float _zoomScale;

		#region Normalised bounding box

		private float _topLatitude;
		private float _bottomLatitude;
		private float _leftLongitude;
		private float _rightLongitude;

		#endregion

		#region Properties

		public long PacketId { get { return _packetId; } }
		public uint ColourRGBA
		{
			get { return _colourRgba; }
			set { _colourRgba = value; }
		}
		public uint FillColourRGBA { get; set; }
		public int ThunderCloudUserId { get; set; }
		public ushort LineThickness { get; set; }
		public bool ArrowAtStart { get; set; }
		public bool ArrowAtEnd { get; set; }
		public bool IsDashed { get; set; }
		public FillHatchStyle HatchStyle { get; set; }

		/// <summary>
		/// Each channel comes from shifting the packed value and truncating to a byte, so
		/// 0xFF8000FF gives Red 255, Green 128, Blue 0 and Alpha 255.
		/// </summary>
		public byte Red { get { return (byte) (_colourRgba >> 24); } }
		public byte Green { get { return (byte) (_colourRgba >> 16); } }
		public byte Blue { get { return (byte) (_colourRgba >> 8); } }
		public byte Alpha { get { return (byte) (_colourRgba >> 0); } }

		/// <summary>
		/// The float channels scale each byte to the 0–1 range, so 128 becomes about 0.502.
		/// </summary>
		public float RedF { get { return (Red / 255.0f); } }
		public float GreenF { get { return (Green / 255.0f); } }
		public float BlueF { get { return (Blue / 255.0f); } }
		public float AlphaF { get { return (Alpha / 255.0f); } }
		public uint Rgba { get { return _colourRgba; } }

		public float ZoomScale
		{
			get { return _zoomScale; }
			set { _zoomScale = value; }
		}

		/// <summary>
		/// These edges are computed from the point list on each read rather than from the tracked
		/// fields, and JsonIgnore keeps them out of JSON output; an empty list yields
		/// float.MinValue for the maxima and float.MaxValue for the minima, so any real coordinate
		/// compared against them wins.
		/// </summary>
		[JsonIgnore]
		public float TopLatitude { get { return (_points.Count > 0 ? (float)_points.Max(x => x.Latitude) : float.MinValue); } }

		[JsonIgnore]
		public float BottomLatitude { get { return (_points.Count > 0 ? (float)_points.Min(x => x.Latitude) : float.MaxValue); } }

		[JsonIgnore]
		public float LeftLongitude { get { return (_points.Count > 0 ? (float)_points.Min(x => x.Longitude) : float.MaxValue); } }

		[JsonIgnore]
		public float RightLongitude { get { return (_points.Count > 0 ? (float)_points.Max(x => x.Longitude) : float.MinValue); } }


		/// <summary>
		/// Replacing the list leaves the tracked bounding box fields as they were, because only
		/// AddPoint updates them.
		/// </summary>
		[XmlArray]
		public List<Location> Points
		{
			get { return _points; }
			set { _points = value; }
		}

		#endregion

		public MapAnnotation()
		{
			_packetId = DateTime.Now.Ticks;
			_zoomScale = 0.0005f;
			_points = new List<Location>(16);
			// The default is packed in the RGBA order the channel properties read.
			_colourRgba = (uint) ((Color.Black.R << 24) | (Color.Black.G << 16) | (Color.Black.B << 8) | Color.Black.A);
			FillColourRGBA = 0;
			// The default thickness depends on the product setting: 4 for Lanyard and 6 otherwise.
			LineThickness = (SettingsManager.Product == Product.Lanyard ? (ushort)4 : (ushort)6);
			HatchStyle = FillHatchStyle.None;
		}

		public MapAnnotation(long packetId, MapAnnotationBrush brush, float zoomScale, uint colourRgba, float topLatitude, float bottomLatitude, float leftLongitude, float rightLongitude)
		{
			_packetId = packetId;
			_colourRgba = colourRgba;
			_zoomScale = zoomScale;
			_points = new List<Location>(16);
			_topLatitude = topLatitude;
			_bottomLatitude = bottomLatitude;
			_leftLongitude = leftLongitude;
			_rightLongitude = rightLongitude;
			FillColourRGBA = 0;
			LineThickness = (SettingsManager.Product == Product.Lanyard ? (ushort)4 : (ushort)6);
			HatchStyle = FillHatchStyle.None;
		}

		/// <summary>
		/// Packs r, g, b and a into RGBA; the uint cast keeps the bit pattern when r is 128 or more
		/// and the shift makes the int negative. It then chains with no fill, an empty bounding
		/// box, thickness 3 and no arrows or dashes.
		/// </summary>
		public MapAnnotation(long packetId, MapAnnotationBrush brush, float zoomScale, byte r, byte g, byte b, byte a)
			: this(packetId, brush, zoomScale, (uint) (((r << 24) | (g << 16) | (b << 8) | (a))), 0, 0.0f, 0.0f, 0.0f, 0.0f, 3, false, false, false)
		{
		}

		/// <summary>
		/// Packs both the line colour and the fill colour channels in the same RGBA order before
		/// chaining.
		/// </summary>
		public MapAnnotation(long packetId, MapAnnotationBrush brush, float zoomScale, byte r, byte g, byte b, byte a, byte rf, byte gf, byte bf, byte af, ushort lineThickness, bool arrowAtStart, bool arrowAtEnd, bool isDashed, FillHatchStyle hatchStyle = FillHatchStyle.None)
			: this(packetId, brush, zoomScale, (uint) (((r << 24) | (g << 16) | (b << 8) | (a))), (uint) ((rf << 24) | (gf << 16) | (bf << 8) | (af)), 0.0f, 0.0f, 0.0f, 0.0f, lineThickness, arrowAtStart, arrowAtEnd, isDashed, hatchStyle)
		{
		}

		public MapAnnotation(long packetId, MapAnnotationBrush brush, float zoomScale, uint colourRgba, uint fillColourRgba, float topLatitude, float bottomLatitude, float leftLongitude, float rightLongitude, ushort lineThickness, bool arrowAtStart, bool arrowAtEnd, bool isDashed, FillHatchStyle hatchStyle = FillHatchStyle.None)
		{
			_packetId = packetId;
			_colourRgba = colourRgba;
			FillColourRGBA = fillColourRgba;
			_zoomScale = zoomScale;
			_points = new List<Location>(16);
			_topLatitude = topLatitude;
			_bottomLatitude = bottomLatitude;
			_leftLongitude = leftLongitude;
			_rightLongitude = rightLongitude;
			LineThickness = lineThickness;
			ArrowAtStart = arrowAtStart;
			ArrowAtEnd = arrowAtEnd;
			IsDashed = isDashed;
			HatchStyle = hatchStyle;
		}

		/// <summary>
		/// Clone an existing annotation
		/// </summary>
		/// <returns> An instance of a clone of this annotation</returns>
		public object Clone()
		{
			// The parameterless constructor gives the copy a new time-based PacketId, so the clone
			// does not share this annotation's id.
			var newAnnotation = new MapAnnotation {ColourRGBA = ColourRGBA, ZoomScale = ZoomScale, LineThickness = LineThickness, IsDashed = IsDashed, ArrowAtEnd = ArrowAtEnd, ArrowAtStart = ArrowAtStart, FillColourRGBA = FillColourRGBA, HatchStyle = HatchStyle};

			// Clone the Points
			foreach (var location in _points)
			{
				// Each point is rebuilt from its latitude and longitude, so edits to the clone's
				// point list don't reach this annotation's list.
				newAnnotation.Points.Add(new Location(location.Latitude, location.Longitude));
			}
			newAnnotation.ThunderCloudUserId = ThunderCloudUserId;
			return newAnnotation;
		}

		#region Methods

		/// <summary>
		/// Keeps the tracked bounding box current without rescanning: the first point sets all four
		/// edges, and each later point only widens them. Adding (10, 20) and then (12, 18) gives
		/// top 12, bottom 10, left 18 and right 20.
		/// </summary>
		public void AddPoint(Location location)
		{
			_points.Add(location);

			// If this is the first location we've added then we need to default other properties to the location...
			if(_points.Count == 1)
			{
				_bottomLatitude = _topLatitude = (float)location.Latitude;
				_leftLongitude = _rightLongitude = (float)location.Longitude;
				return;
			}

			if (location.Latitude > _topLatitude)
				_topLatitude = (float)location.Latitude;

			if(location.Latitude < _bottomLatitude)
				_bottomLatitude = (float)location.Latitude;

			if(location.Longitude > _rightLongitude)
				_rightLongitude = (float)location.Longitude;

			if(location.Longitude < _leftLongitude)
				_leftLongitude = (float)location.Longitude;
		}

		/// <summary>
		/// Replaces the list in two passes, interpolating first and then dropping points that sit
		/// too close for the given metres per pixel. Both steps assign a new list, so a list
		/// obtained earlier from Points no longer reflects the annotation, and the tracked bounding
		/// box fields are not recomputed.
		/// </summary>
		public void InterpolatePoints(float metresPerPixel)
		{
			_points = Location.Interpolate(_points).ToList();
			_points = Location.RemoveLocationsInCloseProximity(_points, metresPerPixel).ToList();
		}
		
		/// <summary>
		/// These are static versions of the channel accessors that work on a bare packed value in
		/// the same RGBA byte order, with no annotation instance needed.
		/// </summary>
		public static float GetRedF(uint colorRGBA)
		{
			return (((byte)(colorRGBA >> 24)) / 255.0f);
		}
		
		public static float GetGreenF(uint colorRGBA)
		{
			return (((byte)(colorRGBA >> 16)) / 255.0f);
		}
		
		public static float GetBlueF(uint colorRGBA)
		{
			return (((byte)(colorRGBA >> 8)) / 255.0f);
		}
		
		public static float GetAlphaF(uint colorRGBA)
		{
			return (((byte)(colorRGBA >> 0)) / 255.0f);
		}

		#endregion
	}
}
