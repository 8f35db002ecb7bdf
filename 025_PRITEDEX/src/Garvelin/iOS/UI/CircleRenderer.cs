/*
 * Draws a circular control measure into a rect in stages: a patterned fill, then an outline, then
 * an embellishment and, for some fill codes, an echelon mark. The outline is either a plain
 * ellipse or a patterned line traced through points spaced evenly around the ellipse. Before
 * drawing, Draw turns certain fill codes into a fill code plus a line code. The static helpers
 * measure the perimeter in small angle steps and then walk along it in equal arc lengths.
 */
using System;
using System.Collections.Generic;
using Garvelin.Core;
using CoreGraphics;

namespace Garvelin.iOS.UI {

	public class CircleRenderer {

		private int _lineType;
		private nfloat _lineWidth;
		private int _fillType;
		private int _echelon;
		private OrbatColour _fillColour;
		private OrbatColour _lineColour;
		private bool _solid;

		/// <summary>
		/// Relative tolerance for the walk to a target arc length: a step is accepted once it lands
		/// within 1% of the distance that remains.
		/// </summary>
		private static double ARC_ACCURACY = 0.01;

		public CircleRenderer(int lineType, nfloat lineWidth, int fillType, int echelon, bool solid) {

			_lineType = lineType;
			_lineWidth = lineWidth;
			_fillType = fillType;
			_solid = solid;
			_echelon = echelon;
		}
		public void Draw(SituationalAwarenessRenderer renderer, CGRect rect, OrbatColour lineColour, OrbatColour fillColour) {

			_lineColour = lineColour;
			_fillColour = fillColour;

			renderer.Context.SetStrokeColor((nfloat)lineColour.R, (nfloat)lineColour.G, (nfloat)lineColour.B, (nfloat)1.0f);
			renderer.Context.SetLineWidth(_lineWidth);
			bool fillCircle = false;

			// The remapping writes back into the fields, so later Draw calls on the same instance
			// no longer see the original codes 107, 109, 110 and 112.
			if (_fillType == 100) {
				fillCircle = true;
			} else if (_fillType == 101) {
				// This is actually a thicker ring and in the outline colour, then fill colour is behind it, just adjust style
				_lineType = 101;
				renderer.Context.StrokeEllipseInRect(rect);
				fillCircle = true;
			} else if (_fillType == 107) {
				_fillType = 1;
				_lineType = 16;
			} else if (_fillType == 109) {
				_fillType = 1;
				_lineType = 14;
			} else if (_fillType == 110 || _fillType == 112) {
				_fillType = 5;
				_lineType = 14;
			}

			// Saving and restoring the state keeps the fill pattern out of the outline and out of
			// later drawing.
			renderer.Context.SaveState();
			try {
				renderer.SetFillPattern2(renderer.Context, _fillType, _fillColour, rect);
				renderer.Context.FillEllipseInRect(rect);
			} finally {
				renderer.Context.RestoreState();
			}

			if (_lineType < 10) {

				renderer.Context.StrokeEllipseInRect(rect);
			}

			if (_lineType >= 10) {

				AwesLineRenderer2 lineRenderer = new AwesLineRenderer2(renderer.CoordinateConvertor, _lineType, _echelon, 0);


				// The patterned outline is used only when the circumference, pi times the width,
				// holds more than ten pattern lengths. A 100-wide circle with a 20-wide pattern
				// gives about 15.7, so it qualifies.
				if ((Math.PI * (float)rect.Width / lineRenderer.Width) > 10) {
					List<CGPoint> points = CalculatePointsAroundEllipse((rect.Width / 2), (rect.Height / 2), lineRenderer.Width);
					points.Add(points[0]);
					if ((_lineType == 22) || (_lineType == 27)) {
						lineRenderer.ShowWireLine = false;

						renderer.Context.StrokeEllipseInRect(rect);
					}
					lineRenderer.Draw(renderer.Context, points, _lineColour, true, true);


				} else {
					renderer.Context.StrokeEllipseInRect(rect);
				}
			}

			renderer.Context.StrokePath();

			EmbellishmentRenderer.DrawEmbellishment(renderer.Context, rect, _fillType);
			// Only fill codes 100 and 101 set fillCircle, so only they get an echelon.
			if (fillCircle) {
				AddEchelon(renderer.Context, rect, _echelon, _lineColour);
			}
		}


		/// <summary>
		/// Returns points around an ellipse centred on (0,0), spaced at equal arc lengths. The
		/// perimeter is split into the largest whole number of pieces no shorter than width. A
		/// circle of radius 50 (perimeter about 314.16) with width 20 gives 15 pieces of about
		/// 20.94 each, and each point is one piece further on from the last.
		/// </summary>
		private static List<CGPoint> CalculatePointsAroundEllipse(double r1, double r2, float width) {

			List<CGPoint> points = new List<CGPoint>();

			double deltaAngle = 0.001;

			double ellipseSize = GetLengthOfEllipse(deltaAngle, r1, r2);

			double maxBreaks = (int)(ellipseSize / width);

			double arcSeg = ellipseSize / maxBreaks;

			double prevAngle = 0;

			for (int i = 0; i < maxBreaks; i++) {

				prevAngle = GetAngleForArcLengthRecursively(0, arcSeg, prevAngle, deltaAngle, r1, r2);

				double x = r1 * Math.Sin(-prevAngle);
				double y = r2 * Math.Cos(-prevAngle);


				points.Add(new CGPoint((nfloat)x, (nfloat)y));
			}

			return points;
		}

		/// <summary>
		/// Sums 6283 steps of 0.001 radians to approximate the full perimeter.
		/// </summary>
		private static double GetLengthOfEllipse(double deltaAngle, double r1, double r2) {

			double maxBreaks = Math.Round((Math.PI * 2) / deltaAngle);

			double total = 0;

			for (int i = 0; i < maxBreaks; i++) {

				total += ComputeArcOverAngle(r1, r2, (i * deltaAngle), deltaAngle);
			}
			return total;
		}

		/// <summary>
		/// Steps forward by angleSeg while the total stays short of the goal and halves the step
		/// whenever it would overshoot. It returns the angle at the start of the step that lands
		/// within tolerance. Every forward step is a recursive call, so a 20.94 arc on a 50-radius
		/// circle goes roughly 420 calls deep.
		/// </summary>
		private static double GetAngleForArcLengthRecursively(double currentArcPos, double goalArcPos, double angle, double angleSeg, double r1, double r2) {

			double arcSeg = ComputeArcOverAngle(r1, r2, angle + angleSeg, angleSeg);

			if (currentArcPos + arcSeg > goalArcPos) {
				return GetAngleForArcLengthRecursively(currentArcPos, goalArcPos, angle, angleSeg / 2, r1, r2);
			}
			if (currentArcPos + arcSeg < goalArcPos - ((goalArcPos - currentArcPos) * ARC_ACCURACY)) {
				return GetAngleForArcLengthRecursively(currentArcPos + arcSeg, goalArcPos, angle + angleSeg, angleSeg, r1, r2);
			}
			return angle;
		}

		/// <summary>
		/// Approximates the arc over a small step as the length of (r1·cos θ, r2·sin θ) times the
		/// step; for a circle this is radius times step.
		/// </summary>
		private static double ComputeArcOverAngle(double r1, double r2, double angle, double angleSeg) {
			double radiusSqX = Math.Pow(r1 * Math.Cos(-angle), 2);
			double radiusSqY = Math.Pow(r2 * Math.Sin(-angle), 2);
			return Math.Sqrt(radiusSqX + radiusSqY) * angleSeg;
		}

		private static void AddEchelon(CGContext context, CGRect rect, int echelon, OrbatColour colour) {

			// Only draw echelon if the circle is wider than the echelon
			EchelonRenderer echelonRenderer = EchelonRenderer.GetEchelonRendererForType(echelon);

			// The echelon needs a circle more than 1.5 times as wide as the symbols: two crosses
			// (40 wide) need more than 60. It is centred on the rect's bottom edge.
			if (rect.Width > echelonRenderer.Frame.Width * 1.5) {

				CGPoint ptCentre = new CGPoint(rect.Left + rect.Width / 2, rect.Bottom);

				echelonRenderer.DrawCentered(context, ptCentre, colour);
			}
		}
	}
}
