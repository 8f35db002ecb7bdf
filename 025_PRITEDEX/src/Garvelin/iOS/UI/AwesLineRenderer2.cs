using System;
using System.Collections.Generic;
using Garvelin.Charts.Management;
using Garvelin.Core;
using CoreGraphics;

namespace Garvelin.iOS.UI
{
	/// <summary>
	/// Adds the outline of a control measure or obstacle to the context's path, for the caller to
	/// stroke. Simple line types (below 10) are a plain line, dashed by SetLineDashForSimpleType.
	/// Patterned types (10 and above) carry a tick every Width points along the line, on its left.
	/// Types 1000 and 1001 are arrows, 1001 with the bigger head.
	/// </summary>
	public class AwesLineRenderer2
	{
		private readonly int _lineType;

		/// <summary>
		/// The length in points of one repeat of the line's pattern.
		/// </summary>
		public float Width;

		/// <summary>
		/// When false only the pattern is added, not the line it runs along (wire drawn round a
		/// circle or arc whose outline is stroked on its own).
		/// </summary>
		public bool ShowWireLine = true;

		public AwesLineRenderer2(AreaCoordinateConvertor coordinateConvertor, int lineType, int echelon, int lineBuffer)
		{
			_lineType = lineType;
			Width = 20.0f;
		}

		/// <summary>
		/// Planned measures (and line type 1) are dashed, line type 2 dotted, the rest solid.
		/// </summary>
		public static void SetLineDashForSimpleType(CGContext context, int lineType, bool planned)
		{
			if (planned || lineType == 1)
			{
				context.SetLineDash(0, new nfloat[] { 10, 10 });
			}
			else if (lineType == 2)
			{
				context.SetLineDash(0, new nfloat[] { 2, 4 });
			}
			else
			{
				context.SetLineDash(0, null);
			}
		}

		/// <summary>
		/// points run along the line; alongCurve says they are already one pattern repeat apart
		/// (points worked out round an arc or ellipse), closed that the last joins the first.
		/// </summary>
		public void Draw(CGContext ctx, List<CGPoint> points, OrbatColour colour, bool alongCurve, bool closed)
		{
			if (points.Count < 2)
			{
				return;
			}

			if (ShowWireLine)
			{
				ctx.MoveTo(points[0].X, points[0].Y);
				for (int i = 1; i < points.Count; i++)
				{
					ctx.AddLineToPoint(points[i].X, points[i].Y);
				}
			}

			if (_lineType == 1000 || _lineType == 1001)
			{
				AddArrowHead(ctx, points[points.Count - 2], points[points.Count - 1], _lineType == 1001 ? 24.0f : 12.0f);
			}
			else if (_lineType >= 10)
			{
				for (int i = 0; i < points.Count - 1; i++)
				{
					AddTicks(ctx, points[i], points[i + 1], alongCurve);
				}
			}
		}

		private void AddTicks(CGContext ctx, CGPoint start, CGPoint end, bool oneRepeat)
		{
			double dx = end.X - start.X;
			double dy = end.Y - start.Y;
			double length = Math.Sqrt(dx * dx + dy * dy);
			if (length < 1)
			{
				return;
			}

			// Unit vector along the line and the normal to its left.
			double ux = dx / length, uy = dy / length;
			double nx = uy, ny = -ux;
			float tick = Width / 2;
			double step = oneRepeat ? length : Width;
			for (double d = step / 2; d < length; d += step)
			{
				double x = start.X + ux * d, y = start.Y + uy * d;
				ctx.MoveTo((nfloat)x, (nfloat)y);
				ctx.AddLineToPoint((nfloat)(x + nx * tick), (nfloat)(y + ny * tick));
			}
		}

		private static void AddArrowHead(CGContext ctx, CGPoint from, CGPoint tip, float size)
		{
			double angle = Math.Atan2(tip.Y - from.Y, tip.X - from.X);
			for (int side = -1; side <= 1; side += 2)
			{
				double a = angle + Math.PI + side * Math.PI / 6;
				ctx.MoveTo(tip.X, tip.Y);
				ctx.AddLineToPoint((nfloat)(tip.X + Math.Cos(a) * size), (nfloat)(tip.Y + Math.Sin(a) * size));
			}
		}
	}
}
