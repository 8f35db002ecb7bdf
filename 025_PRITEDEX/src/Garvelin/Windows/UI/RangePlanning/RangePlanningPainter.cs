using System;
using System.Drawing;
using CoreGraphics;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.iOS.MapEngine;
using Engine = Garvelin.Desktop.MapEngine.NewEngine.MapEngine;

namespace Garvelin.Windows.UI.RangePlanning
{
	/// <summary>
	/// Draws the range plan of the engine's RangePlanningMapExtension around its base: the ring the
	/// vehicle reaches one way on its Range (nautical miles), and inside it the radius of action,
	/// there and back with HoverTime minutes at cruise speed spent on station. A destination set is
	/// joined to the base by a line, green when it lies within the radius of action, red beyond it.
	/// </summary>
	public class RangePlanningPainter : IDynamicLayerPainter
	{
		private readonly Engine _mapEngine;

		public RangePlanningPainter(Engine mapEngine)
		{
			_mapEngine = mapEngine;
		}

		public bool HideWhenZoomedOut
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Out and back with the hover time taken off the range; never below nought.
		/// </summary>
		public static float RadiusOfAction(float range, int hoverMinutes, Speed cruiseSpeed)
		{
			float hoverNauticalMiles = cruiseSpeed.Knots * hoverMinutes / 60f;
			return Math.Max(0f, (range - hoverNauticalMiles) / 2f);
		}

		public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
		{
			RangePlanningMapExtension extension = _mapEngine.GetMapExtension<RangePlanningMapExtension>();
			if (extension == null || extension.BaseLocation == null || extension.Range <= 0f)
			{
				return;
			}

			Location centre = extension.BaseLocation.Location;
			Speed cruiseSpeed = _mapEngine.CurrentVehicle != null ? _mapEngine.CurrentVehicle.CruiseSpeed : Speed.Zero;
			float radiusOfAction = RadiusOfAction(extension.Range, extension.HoverTime, cruiseSpeed);

			context.SaveState();
			try
			{
				context.SetLineWidth(3);
				context.SetStrokeColor(0f, 0f, 1f, 0.8f);
				AddRing(context, coordinateConvertor, centre, extension.Range);
				context.StrokePath();

				context.SetStrokeColor(1f, 0.5f, 0f, 0.9f);
				AddRing(context, coordinateConvertor, centre, radiusOfAction);
				context.StrokePath();

				if (extension.DestinationLocation != null)
				{
					bool inRange = CalculationService.DistanceBetween(centre, extension.DestinationLocation).GetValue(DistanceUnit.NauticalMiles) <= radiusOfAction;
					if (inRange)
					{
						context.SetStrokeColor(0f, 0.6f, 0f, 1f);
					}
					else
					{
						context.SetStrokeColor(0.9f, 0f, 0f, 1f);
					}
					PointF start = coordinateConvertor.ToCanvasCoordinate(centre);
					PointF end = coordinateConvertor.ToCanvasCoordinate(extension.DestinationLocation);
					context.MoveTo(start.X, start.Y);
					context.AddLineToPoint(end.X, end.Y);
					context.StrokePath();
				}
			}
			finally
			{
				context.RestoreState();
			}
		}

		/// <summary>
		/// A circle of that many nautical miles round the centre, as 72 points on the ground.
		/// </summary>
		private static void AddRing(CGContext context, AreaCoordinateConvertor coordinateConvertor, Location centre, float nauticalMiles)
		{
			if (nauticalMiles <= 0f)
			{
				return;
			}

			Distance radius = new Distance(nauticalMiles, DistanceUnit.NauticalMiles);
			for (int degrees = 0; degrees <= 360; degrees += 5)
			{
				Location point = CalculationService.PointAtBearingFrom(centre, new Bearing(degrees, BearingUnit.Degrees), radius);
				PointF canvas = coordinateConvertor.ToCanvasCoordinate(point);
				if (degrees == 0)
				{
					context.MoveTo(canvas.X, canvas.Y);
				}
				else
				{
					context.AddLineToPoint(canvas.X, canvas.Y);
				}
			}
		}
	}
}
