/*
 * Draws obstruction warnings: route obstructions in blue, other obstructions in red, and the
 * obstruction alert's cone of influence in black. Each Draw takes both lists from the map engine's
 * obstruction extension and draws nothing when there are no route obstructions.
 * LoadWarningObstructions asks that extension for a warning list and keeps it for
 * LoadedObstructions, which Draw does not read. Every use of the scene manager casts it to
 * MapEngine, so it must be one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PRITEDEX.Freedom.DataAccess.Obstructions;
using PRITEDEX.Freedom.Service.Classes;
using Garvelin.Charts.Management;
using Garvelin.Components.Analytics;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.Desktop.Common;
using Garvelin.Desktop.MapEngine.NewEngine;
using Garvelin.Vector;
using Garvelin.Vector.Domain;
using CoreGraphics;
using Garvelin.OSX.Graphics;
using Location = Garvelin.Components.Common.Location;
using Garvelin.Windows.UI;

namespace Garvelin.iOS.MapEngine
{
	using MapEngine = Garvelin.Desktop.MapEngine.NewEngine.MapEngine;

	public class WarningObstructionsPainter : IDynamicLayerPainter
	{
		private readonly IMapSceneManager _mapViewController;
		public WarningObstructionsPainter(IMapSceneManager mapViewController)
		{
			_mapViewController = mapViewController;
		}
		public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
		{
			// The alert's route bounds are emptied at the start of every draw, whether or not
			// anything is drawn afterwards.
			ObstructionAlert.Instance.RouteBounds.Clear();

			IList<VectorWrapper<ObstructionDefinition2>> warningObs = ((MapEngine)_mapViewController).GetMapExtension<ObstructionsMapExtension>().RouteObstructions;

			IList<VectorWrapper<ObstructionDefinition2>> obstacleObs = ((MapEngine)_mapViewController).GetMapExtension<ObstructionsMapExtension>().Obstructions;
			if (warningObs != null && warningObs.Count > 0)
			{
				DrawWarningObstructions(context, warningObs, new CGColor(0f, 0f, 1f, 1f), 4f);
				// Red obstructions are drawn only inside the route check, so they stay hidden
				// while the route list is empty.
				if (obstacleObs != null && obstacleObs.Count > 0)
				{
					DrawWarningObstructions(context, obstacleObs, new CGColor(1, 0, 0, 1), 6f);
				}
				context.SetLineWidth(3);
				context.SetStrokeColor(0, 0, 0, 1);

				if (SettingsManager.ObstructionConeOfInfluenceShow)
				{
					Location[] coneOfInfluenceShape = ObstructionAlert.Instance.LastConeOfInfluenceShape;
					// A path needs at least two points; the closing line back to the first point
					// completes the cone outline.
					if (coneOfInfluenceShape != null && coneOfInfluenceShape.Length > 1)
					{
						var start = (CGPoint)coordinateConvertor.ToCanvasCoordinate(coneOfInfluenceShape[0]);
						context.MoveTo(start.X, start.Y);
						for (int j = 1; j < coneOfInfluenceShape.Length; j++)
						{
							var point = (CGPoint)coordinateConvertor.ToCanvasCoordinate(coneOfInfluenceShape[j]);

							context.AddLineToPoint(point.X, point.Y);
						}
						context.AddLineToPoint(start.X, start.Y);

						context.StrokePath();
					}
				}
			}
		}
		public bool HideWhenZoomedOut => false;
		public void LoadWarningObstructions()
		{
			var renderer = VectorManager.Instance.GetRenderer<ObstructionDefinition2>();
			// If obstructions are not installed, there is no renderer, or the filter hides them,
			// the kept list stays as it was. It is null before any load.
			if (SettingsManager.ObstructionsInstalled && renderer != null && renderer.Filter.ShowOnMap)
			{
				_obstructions = ((MapEngine)_mapViewController).GetMapExtension<ObstructionsMapExtension>().LoadObstructionWarning();
			}
		}
		private IList<VectorWrapper<ObstructionDefinition2>> _obstructions;
		public IList<VectorWrapper<ObstructionDefinition2>> LoadedObstructions 
		{
			get
			{
				return _obstructions;
			}
		}
		/// <summary>
		/// Draws one list in one stroke colour and width. Points become 10-unit red dots and
		/// polygons become open subpaths through their points in order. The final StrokePath
		/// strokes every subpath in the colour passed in. Positions come from the map engine rather
		/// than a coordinate convertor.
		/// </summary>
		private void DrawWarningObstructions(CGContext context, IList<VectorWrapper<ObstructionDefinition2>> obstructions, CGColor strokeColour, float lineWidth)
		{
			context.SetStrokeColor(strokeColour);
			context.SetFillColor(1f, 0, 0f, 1f);
			context.SetLineWidth(lineWidth);
			MapEngine mapEngine = (MapEngine)_mapViewController;
			foreach (var obs in obstructions)
			{
				var headerType = (ObstructionType)obs.WrappedEntity.Type;
				if (headerType == ObstructionType.Point)
				{
					// Only the first point is used, so a point obstruction must have at least one.
					var convertLocation = obs.GetAllPoints()[0];
					PointF headerpoint = mapEngine.LatitudeLongitudeToScreen(convertLocation);
					context.MoveTo(headerpoint.X, headerpoint.Y);
					context.FillEllipseInRect(new RectangleF(headerpoint.X - 5, headerpoint.Y - 5, 10, 10));
				}
				else if (headerType == ObstructionType.Polygon)
				{
					var latlons = obs.GetAllPoints();
					if (latlons.Count > 0)
					{
						PointF mapPoint = mapEngine.LatitudeLongitudeToScreen(latlons[0]);
						context.MoveTo(mapPoint.X, mapPoint.Y);
						for (int i = 1; i < latlons.Count; i++)
						{
							mapPoint = mapEngine.LatitudeLongitudeToScreen(latlons[i]);
							var st = obs.WrappedEntity.GetStyleMappings();
							context.AddLineToPoint(mapPoint.X, mapPoint.Y);
						}
					}
				}
			}
			context.StrokePath();
		}


	}
}
