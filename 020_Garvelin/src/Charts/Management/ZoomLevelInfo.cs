using System;
using System.Collections.Generic;
using System.Drawing;

using PRITEDEX.Freedom.DataAccess.Charts;

using Garvelin.Components.Common;


namespace Garvelin.Charts.Management
{
	/// <summary>
	/// Holds the charts that share one zoom level, together with the union of their tile extents
	/// and the projection data used to place positions in pixels.
	/// </summary>
	public class ZoomLevelInfo
	{
		readonly IList<ChartInfo> _charts;

		ZoomExtent _bounds;

		public ZoomLevelInfo(int zoomLevel)
		{
			ZoomLevel = zoomLevel;

			_charts = new List<ChartInfo>();
		}

		/// <summary>
		/// EXTENDS THE BOUNDS IF THE SIZE OF THE NEW CHART IS LARGER
		/// </summary>
		/// <param name="chart">CHART</param>
		/// <param name="zoomExtent">CHART BOUNDS</param>
		public void AddChart(ChartInfo chart, ZoomExtent zoomExtent)
		{
			// The first chart sets the bounds outright. Each later one can only grow them, one
			// edge at a time, so the bounds never shrink.
			if (_charts.Count == 0)
			{
				Bounds = zoomExtent;
			}
			else
			{	
				// IS FIRST/LEFT EDGE OF NEW CHART LEFTER THAN BOUNDS?
				if (zoomExtent.FirstX < _bounds.FirstX)
				{
					// Each edge is rebuilt separately, so a chart wider on several sides widens
					// every one of those edges.
					_bounds = new ZoomExtent(ZoomLevel, zoomExtent.FirstX, _bounds.FirstY, _bounds.LastX, _bounds.LastY);
				}

				// IS FIRST/TOP EDGE OF NEW CHART HIGHER THAN BOUNDS?
				if (zoomExtent.FirstY < _bounds.FirstY)
				{
					_bounds = new ZoomExtent(ZoomLevel, _bounds.FirstX, zoomExtent.FirstY, _bounds.LastX, _bounds.LastY);
				}

				// IS RIGHT EDGE OF NEW CHART RIGHTER THAN BOUNDS?
				if (zoomExtent.LastX > _bounds.LastX)
				{
					_bounds = new ZoomExtent(ZoomLevel, _bounds.FirstX, _bounds.FirstY, zoomExtent.LastX, _bounds.LastY);
				}

				// IS BOTTOM EDGE OF NEW CHART BELOW BOUNDS?
				if (zoomExtent.LastY > _bounds.LastY)
				{
					_bounds = new ZoomExtent(ZoomLevel, _bounds.FirstX, _bounds.FirstY, _bounds.LastX, zoomExtent.LastY);
				}
			}

			_charts.Add(chart);
		}

		public int ZoomLevel { get; private set; }

		public ZoomExtent Bounds
		{
			get { return _bounds; }
			set { _bounds = value; }
		}

		public PointF TopLeftPixelOrigin { get; internal set; }

		public Size TilePixelSize { get; internal set; }

		public Size TotalPixelSize { get; internal set; }

		public IList<ChartInfo> Charts
		{
			get { return _charts; }
		}
		public PrecisionPoint ProjectedTopLeft { get; internal set; }

		public PrecisionPoint ProjectedBottomRight { get; internal set; }

		public double PixelWidth { get; internal set; }

		/// <summary>
		/// Width/longitude of tile set in meters
		/// </summary>
		public Double ProjectedWidth
		{
			get { return ProjectedBottomRight.X - ProjectedTopLeft.X; }
		}

		/// <summary>
		/// Height/latitude of tile set in meters
		/// </summary>
		public Double ProjectedHeight
		{
			// Projected Y grows northward while pixel Y grows downward, so top minus bottom gives
			// a positive height.
			get { return ProjectedTopLeft.Y - ProjectedBottomRight.Y; }
		}

			/// <summary>
		/// Converts a decimal latitude and longitude into a pixel position
		/// </summary>
		/// <returns>The to pixel.</returns>
		/// <param name="latitude">Latitude.</param>
		/// <param name="longitude">Longitude.</param>
		public PrecisionPoint LatitudeLongitudeToPixel(Double latitude, Double longitude)
		{                               
			// Normalize out to Sperical Mercator
			var mercator = SphericalMercator.LatLonToProjection(latitude, longitude, true);

			// Position in meters from TopLeft origin
			var transformMeters = new PrecisionPoint(mercator.X - ProjectedTopLeft.X, ProjectedTopLeft.Y - mercator.Y);

			// Convert location to global pixel position
			return new PrecisionPoint(transformMeters.X / ProjectedWidth * TotalPixelSize.Width,
			                          transformMeters.Y / ProjectedHeight * TotalPixelSize.Height);
		}


		public override string ToString()
		{
			return string.Format("[ZoomLevelInfo: ZoomLevel={0}, Bounds={1}, Charts={2}, ProjectedTopLeft={3}, ProjectedBottomRight={4}, PixelWidth={5}, ProjectedWidth={6}, ProjectedHeight={7}]", ZoomLevel, Bounds, Charts, ProjectedTopLeft, ProjectedBottomRight, PixelWidth, ProjectedWidth, ProjectedHeight);
		}


		/// <summary>
		/// USED TO LAYER THE CHARTS WITHIN TILE
		/// THIS WILL TELL US IF THE CURRENT TILE
		/// HAVE THE HIGHEST LEVEL, MEDIUM LEVEL OR
		/// THE LOWEST LEVEL OF CHARTS
		/// THE PARENT CLASS OF THIS ONE WILL DETERMINE
		/// THE OVERALL PRIORITY.
		/// </summary>
		public ChartDisplayOrder ChartDisplayOrder
		{
			get;
			private set;
		}
	}
}
