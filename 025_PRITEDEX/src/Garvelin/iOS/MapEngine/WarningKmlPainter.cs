/*
 * Draws obstacle-warning shapes as a map layer and loads them from the KML manager for the last
 * GPS fix. LoadWarningObstructions replaces the shape list, then shows or hides the obstructions
 * warning through the map engine's obstruction extension. Draw only reads that list, so nothing
 * appears until a load has run.
 */
using System.Drawing;
using System.Collections.Generic;
using PRITEDEX.Freedom.DataAccess.Obstructions;
using CoreGraphics;
using Garvelin.Components.Analytics;
using Garvelin.Desktop.MapEngine.NewEngine;
using Garvelin.KML;
using Garvelin.Charts.Management;
using Garvelin.Windows.UI;
using Location = Garvelin.Components.Common.Location;

namespace Garvelin.iOS.MapEngine
{
	using MapEngine = Garvelin.Desktop.MapEngine.NewEngine.MapEngine;

	public class WarningKmlPainter : IDynamicLayerPainter
	{
		/// <summary>
		/// Each inner list is one shape in map coordinates: two or more points make a closed
		/// outline, one point makes a dot. The field is null until the first load.
		/// </summary>
		private IList<IList<PointF>> _warningShapes;
		/// <summary>
		/// Set while a load runs, so a call arriving meanwhile returns at once instead of starting
		/// a second query.
		/// </summary>
		private volatile bool _loadingWarnings;
		private readonly IMapSceneManager _mapViewController;
		
		public WarningKmlPainter(IMapSceneManager mapViewController)
		{
			_mapViewController = mapViewController;
		}
		
		public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
		{
			// Read once into a local so the loop keeps working on one list even if a load replaces
			// the field during drawing.
			var warningShapes = _warningShapes;
			if (warningShapes != null)
			{
				context.SetStrokeColor(1f, 0, 0.4f, 0.75f);
				context.SetLineWidth(8f);
				context.SetFillColor(1f, 0, 0.4f, 0.75f);
				for (int i = 0; i < warningShapes.Count; i++)
				{
					var polygon = warningShapes[i];
					if (polygon != null && polygon.Count > 1)
					{
						PointF start = coordinateConvertor.ToCanvasCoordinate(polygon[0]);
						context.MoveTo(start.X, start.Y);
						for (int j = 1; j < polygon.Count; j++)
						{
							var point = coordinateConvertor.ToCanvasCoordinate(polygon[j]);
							context.AddLineToPoint(point.X, point.Y);
						}
						// The line back to the first point closes the outline; every outline is
						// stroked together by the single StrokePath below.
						context.AddLineToPoint(start.X, start.Y);
					}
					else if (polygon != null && polygon.Count == 1)
					{
						PointF point = coordinateConvertor.ToCanvasCoordinate(polygon[0]);
						// A 12-unit dot centred on the point, filled in the colour set above.
						context.FillEllipseInRect(new CGRect(point.X - 6, point.Y - 6, 12, 12));
					}
				}
				context.StrokePath();
				
			}
		}
		public bool HideWhenZoomedOut => false;
		public void LoadWarningObstructions(CurrentLocationManager currentLocationManager)
		{
			if (_loadingWarnings)
			{
				return;
			}
			_loadingWarnings = true;
			try
			{
			KmlManager.Instance.GetObstaclesInPath(currentLocationManager.LastLocationGpsData.Location, 
			                                       ((Location)currentLocationManager.LastLocationGpsData).AltitudeDistance, 
			                                       currentLocationManager.LastLocationGpsData.TrackingBearing, 
			                                       currentLocationManager.LastLocationGpsData.Speed, out _warningShapes);
			}
			finally
			{
				_loadingWarnings = false;
			}
			// Any shape found shows the warning and none hides it; the cast requires the scene
			// manager to be a MapEngine.
			if (_warningShapes.Count > 0)
			{
				((MapEngine)_mapViewController).GetMapExtension<ObstructionsMapExtension>().ShowObstructionsWarningOnMainThread();
			}
			else
			{
				((MapEngine)_mapViewController).GetMapExtension<ObstructionsMapExtension>().HideObstructionsWarningOnMainThread();
			}
		}
		public bool Warning => _warningShapes != null && _warningShapes.Count > 0;
	}
}
