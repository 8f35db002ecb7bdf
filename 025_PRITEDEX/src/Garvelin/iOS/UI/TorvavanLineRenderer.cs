/*
 * Draws a tactical line style along a polyline onto a CoreGraphics context, one segment at a time.
 * The constructor fixes a style number and derives Width, the repeat period or symbol size that
 * most patterns use. Draw stores the colour and hands each consecutive point pair to DrawSegment,
 * which clears any dash and dispatches on the style. Patterned styles save the graphics state,
 * then translate and rotate the context so the segment runs along the positive x axis from the
 * origin. They draw in that local frame and restore the state afterwards. Most patterned helpers
 * fall back to a plain straight line when the rounded segment length is below Width.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;
using Garvelin.Core;
using CoreGraphics;

namespace Garvelin.iOS.UI
{
	public class TorvavanLineRenderer
	{
		/// <summary>
		/// Style number fixed at construction; DrawSegment switches on it for every segment.
		/// </summary>
		private int _style;
		/// <summary>
		/// Colour from the latest Draw call; helpers read its R, G and B for fills at 0.9 alpha.
		/// </summary>
		private OrbatColour _colour;
		/// <summary>
		/// Pattern period or symbol size in points, read by the helpers at draw time; being public,
		/// it can be changed after construction.
		/// </summary>
		public float Width;

		public TorvavanLineRenderer(int style)
		{
			_style = style;

			// Widths by style: 50 for 2–5, 17–19 and 23–26; 20 for 6–8, 16 and 20–22; 30 for 9–10;
			// 15 for 11–12; 40 for 13–14; 0 for 0 and 1.
			switch (style)
			{
				case 0:
					{
						Width = 0.0f;
						break;
					}
				case 1:
					{
						Width = 0.0f;
						break;
					}
				case 2: //Esprit
				case 3:
				case 4:
				case 5:
				case 17:
				case 18:
				case 19:
				case 23:
				case 24:
				case 25:
					{
						Width = 50.0f;
						break;
					}
				case 6:
					{           //Front
						Width = 20.0f;
						break;
					}
				case 7:
				case 8:
					{
						Width = 20.0f;
						break;
					}
				case 9:
				case 10:
					{
						Width = 30.0f;
						break;
					}
				case 11:
				case 12:
					{
						Width = 15.0f;
						break;
					}
				case 13:
				case 14:
					{
						Width = 40.0f;
						break;
					}
				case 16:
					{
						Width = 20.0f;
						break;
					}
				case 20:
				case 21:
				case 22:
					{
						Width = 20.0f;
						break;
					}
				case 26:
					{
						Width = 50.0f;
						break;
					}
				// Style 15 and any unlisted style keep Width at its default of 0.
				default:
					break;
			}
		}

		/// <summary>
		/// Draws one segment per consecutive pair, so n points give n-1 segments and fewer than two
		/// points draw nothing; each segment is patterned on its own, so repeats restart at every
		/// vertex.
		/// </summary>
		public void Draw(CGContext ctx, List<CGPoint> points, OrbatColour c)
		{
			// Stored before any segment so the fill helpers use this call's colour.
			_colour = c;
			for (int i = 0; i < points.Count - 1; i++)
			{
				CGPoint ptStart = points[i];
				CGPoint ptEnd = points[i + 1];
				DrawSegment(ctx, ptStart, ptEnd);
			}
		}

		/// <summary>
		/// Dispatches on _style; stroke colour and line width are never set here, so they come from
		/// whatever the caller put on ctx.
		/// </summary>
		private void DrawSegment(CGContext ctx, CGPoint ptStart, CGPoint ptEnd)
		{
			// Unrounded length, used by styles 2 and 3 as the segment end in the rotated frame.
			float length = (float)Math.Sqrt((ptEnd.X - ptStart.X) * (ptEnd.X - ptStart.X) + (ptEnd.Y - ptStart.Y) * (ptEnd.Y - ptStart.Y));

			// Clears any dash left by an earlier segment of style 1, 5 or 26, which set it outside
			// a saved state.
			ctx.SetLineDash(0, null);
			switch (_style)
			{
				case 0:
					{
						ctx.MoveTo(ptStart.X, ptStart.Y);
						ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);
						break;
					}
				case 1:
					{
						// 10-point dash and 10-point gap, starting one point into the pattern.
						ctx.SetLineDash(1, new nfloat[] { 10, 10 });
						ctx.MoveTo(ptStart.X, ptStart.Y);
						ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);
						ctx.StrokePath();
						break;
					}
				case 2:
					{   //Esprit
						// RestoreState in finally undoes the translation and rotation even if
						// drawing throws.
						ctx.SaveState();
						try
						{
							DoTransform(ctx, ptStart, ptEnd);

							// Two strokes 5 points either side of the segment's axis.
							ctx.MoveTo(0, -5);
							ctx.AddLineToPoint(length, -5);

							ctx.MoveTo(0, 5);
							ctx.AddLineToPoint(length, 5);
							ctx.StrokePath();
						}
						finally
						{
							ctx.RestoreState();
						}
						break;
					}
				case 3:
					{   //ArrowEsprit
						ctx.SaveState();
						try
						{
							DoTransform(ctx, ptStart, ptEnd);

							ctx.MoveTo(0, 0);
							ctx.AddLineToPoint(length, 0);
							ctx.StrokePath();

							// Head is 16 points long and 16 wide with its tip at the segment end;
							// for length 100 its base sits at x 84, from y -8 to 8.
							float ah = 16.0f;
							ctx.SetFillColor(_colour.R, _colour.G, _colour.B, 0.9f);
							using (CGPath arrowHead = new CGPath())
							{
								arrowHead.MoveToPoint(length, 0);
								arrowHead.AddLineToPoint(length - ah, -ah / 2);
								arrowHead.AddLineToPoint(length - ah, ah / 2);
								arrowHead.AddLineToPoint(length, 0);

								ctx.AddPath(arrowHead);
								ctx.FillPath();
							}
							ctx.StrokePath();
						}
						finally
						{
							ctx.RestoreState();
						}

						break;
					}
				case 4:
					{       //Fat Arrow
						DrawFatArrow(ctx, ptStart, ptEnd);
						break;
					}
				case 5:
					{       //Fat Assumed
						// Set before DrawFatArrow saves state, so the dash is part of the saved
						// state and survives that method's restore; the next segment clears it at
						// the top of DrawSegment.
						ctx.SetLineDash(1, new nfloat[] { 10, 5 });
						DrawFatArrow(ctx, ptStart, ptEnd);
						break;
					}
				case 6:
					{       //Front
						DrawFront(ctx, ptStart, ptEnd);
						break;
					}
				case 7:
					{
						DrawAntiTank(ctx, ptStart, ptEnd, true);
						break;
					}
				case 8:
					{          //AntiTank
						DrawAntiTank(ctx, ptStart, ptEnd, false);
						break;
					}
				case 9:
					{          //AntiTankMines
						DrawAntiTankMines(ctx, ptStart, ptEnd, true);
						break;
					}
				case 10:
					{          //AntiTankMines
						DrawAntiTankMines(ctx, ptStart, ptEnd, false);
						break;
					}
				case 11:
					{          //BarbedWire
						DrawBarbedWire(ctx, ptStart, ptEnd, false);
						break;
					}
				case 12:
					{          //BarbedWireGaps
						DrawBarbedWire(ctx, ptStart, ptEnd, true);
						break;
					}
				case 13:
					{          //UnspecifiedWire
						DrawUnspecifiedWire(ctx, ptStart, ptEnd, false);
						break;
					}
				case 14:
					{          //UnspecifiedWireGaps
						DrawUnspecifiedWire(ctx, ptStart, ptEnd, true);
						break;
					}
				case 15:
					{          //GroundObstacle6.5
						DrawGroundObstacle(ctx, ptStart, ptEnd);
						break;
					}
				case 16:
					{          //Line with fwd head
						DrawHeadedLine(ctx, ptStart, ptEnd, 0);
						break;
					}
				case 17:
					{          //Line with bkwd head
						DrawHeadedLine(ctx, ptStart, ptEnd, 1);
						break;
					}
				case 18:
					{          //Line with both head
						DrawHeadedLine(ctx, ptStart, ptEnd, 2);
						break;
					}
				case 19:
					{           //Fortified line
						DrawFortified(ctx, ptStart, ptEnd);
						break;
					}
				case 20:
					{           //Strongpoint
						DrawStrongPoint(ctx, ptStart, ptEnd);
						break;
					}
				case 21:
					{           //Comms Trench
						DrawCommsTrench(ctx, ptStart, ptEnd);
						break;
					}
				case 22:
					{           //Boundary1Style2
						DrawBoundary1(ctx, ptStart, ptEnd, 2);
						break;
					}
				case 23:
					{           //Boundary1Style3
						DrawBoundary1(ctx, ptStart, ptEnd, 3);
						break;
					}
				case 24:
					{           //Boundary2
						DrawBoundary2(ctx, ptStart, ptEnd, 1);
						break;
					}
				case 25:
					{           //Boundary3
						DrawBoundary2(ctx, ptStart, ptEnd, 2);
						break;
					}
				case 26:
					{           //PowerLine;
						// Short dots: 2 points on, 3 off.
						ctx.SetLineDash(1, new nfloat[] { 2, 3 });
						ctx.MoveTo(ptStart.X, ptStart.Y);
						ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);
						ctx.StrokePath();
						break;
					}
				default:
					break;
			}
		}

		/// <summary>
		/// Outline of a hollow arrow: two rails at ±5 run up to 20 points before the tip, step out
		/// to ±10 and meet at the tip. For length 100 the shoulders are at x 80.
		/// </summary>
		private void DrawFatArrow(CGContext ctx, CGPoint ptStart, CGPoint ptEnd)
		{
			float w = 5.0f;
			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);
				float length = (float)Math.Sqrt((ptEnd.X - ptStart.X) * (ptEnd.X - ptStart.X) + (ptEnd.Y - ptStart.Y) * (ptEnd.Y - ptStart.Y));

				float headStart = length - w * 4;

				ctx.MoveTo(0, -w);
				ctx.AddLineToPoint(headStart, -w);
				ctx.AddLineToPoint(headStart, -w * 2);
				ctx.AddLineToPoint(length, 0);

				ctx.MoveTo(0, w);
				ctx.AddLineToPoint(headStart, w);
				ctx.AddLineToPoint(headStart, w * 2);
				ctx.AddLineToPoint(length, 0);
				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// Rounds to the nearest whole point by adding 0.5 and truncating, so 64.5 becomes 65 and
		/// 64.4 becomes 64; helpers use it for repeat counts and the tail end.
		/// </summary>
		private float GetLength(CGPoint ptStart, CGPoint ptEnd)
		{
			return (int)((float)Math.Sqrt((ptEnd.X - ptStart.X) * (ptEnd.X - ptStart.X) + (ptEnd.Y - ptStart.Y) * (ptEnd.Y - ptStart.Y)) + 0.5); //round the length to the nearest pixel.
		}

		private void DrawFront(CGContext ctx, CGPoint ptStart, CGPoint ptEnd)
		{
			float length = GetLength(ptStart, ptEnd);
			// Whole repeats that fit; the leftover is drawn as a plain tail. Length 65 and Width
			// 20 give 3 repeats and a 5-point tail.
			int numCurves = (int)(length / Width);

			// Too short for one repeat: plain line in untransformed coordinates, without saving
			// state.
			if (length < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);
				float i = 0.0f;
				// Each repeat rises to its middle at height Width/2, goes on up as a spike to
				// Width, jumps back to the middle and descends to the next repeat's start on the
				// axis.
				for (int p = 0; p < numCurves; p++)
				{
					ctx.AddLineToPoint(i + (Width / 2), Width / 2);
					ctx.AddLineToPoint(i + (Width / 2), Width);
					ctx.MoveTo(i + (Width / 2), Width / 2);
					ctx.AddLineToPoint(i + Width, 0);
					i += Width;
				}
				// Joins the end of the last repeat to the rounded segment end.
				ctx.AddLineToPoint(length, 0);

				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		private void DrawAntiTank(CGContext ctx, CGPoint ptStart, CGPoint ptEnd, bool filled)
		{
			float l = GetLength(ptStart, ptEnd);
			// Each triangle spans Width along the axis with its apex Width/2 off it.
			int numTriangles = (int)(l / Width);

			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);
				float i = 0.0f;
				for (int p = 0; p < numTriangles; p++)
				{
					ctx.AddLineToPoint(i + (Width / 2), Width / 2);
					ctx.AddLineToPoint(i + Width, 0);
					ctx.AddLineToPoint(i + 0, 0);
					// FillPath consumes the current path, so the base is added again and stroked
					// on its own to keep an outline along the axis.
					if (filled)
					{
						ctx.SetFillColor(_colour.R, _colour.G, _colour.B, 0.9f);
						ctx.FillPath();
						ctx.MoveTo(i + 0, 0);
						ctx.AddLineToPoint(i + Width, 0);

						ctx.StrokePath();
					}
					// The pen is back at this triangle's start, so it jumps to the next triangle's
					// start.
					ctx.MoveTo(i + Width, 0);
					i += Width;
				}
				// Tail from the last triangle to the rounded length.
				ctx.AddLineToPoint(l, 0);

				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// Each Width-long period holds a triangle over its first two thirds and a filled circle of
		/// diameter Width/3 in the last third, over a stroked baseline. For Width 30 the triangle
		/// runs 0 to 20 with its apex at (10, 10), and the circle's box starts at (20, 2.5) with
		/// side 10.
		/// </summary>
		private void DrawAntiTankMines(CGContext ctx, CGPoint ptStart, CGPoint ptEnd, bool filled)
		{
			float l = GetLength(ptStart, ptEnd);
			int numTriangles = (int)(l / Width);

			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);

				// Set once; used by the optional triangle fill and by every circle.
				ctx.SetFillColor(_colour.R, _colour.G, _colour.B, 0.9f);

				float i = 0.0f;
				for (int p = 0; p < numTriangles; p++)
				{
					ctx.MoveTo(i, 0);
					ctx.AddLineToPoint(i + (Width / 3), Width / 3);
					ctx.AddLineToPoint(i + (Width / 3) * 2, 0);
					ctx.AddLineToPoint(i + 0, 0);
					if (filled)
					{
						// When filled, FillPath consumes the triangle, so the stroke that follows
						// finds no path and the triangle has no outline.
						ctx.FillPath();
					}
					ctx.StrokePath();
					ctx.FillEllipseInRect(new CGRect(i + (Width / 3) * 2, (Width / 3) / 4, Width / 3, Width / 3));
					ctx.MoveTo(i + 0, 0);
					ctx.AddLineToPoint(i + Width, 0);
					ctx.StrokePath();
					i += Width;
				}
				// Tail after the last period, as its own subpath.
				ctx.MoveTo(i, 0);
				ctx.AddLineToPoint(l, 0);

				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// Moves the origin to ptStart and rotates so the positive x axis points at ptEnd. The
		/// angle is atan(dy/dx), plus pi when dx is negative. Example: dx -3 and dy 4 give
		/// atan(-1.333) = -0.927, plus pi = 2.214 radians. A vertical segment divides by zero in
		/// double arithmetic, so atan gets ±infinity and yields ±pi/2. With dx and dy both 0,
		/// Math.Sign returns 0 and the angle is pi.
		/// </summary>
		private void DoTransform(CGContext ctx, CGPoint ptStart, CGPoint ptEnd)
		{
			ctx.TranslateCTM(ptStart.X, ptStart.Y);

			nfloat dx = ptEnd.X - ptStart.X;
			nfloat dy = ptEnd.Y - ptStart.Y;

			float a = 0.0f;

			if (dy == 0)
			{
				if (Math.Sign(dx) == 1)
				{
					a = 0.0f;
				}
				else
				{
					a = (float)Math.PI;
				}
			}
			else
			{
				if (dx < 0)
				{
					a = (float)Math.PI + (float)Math.Atan((double)dy / dx);
				}
				else
				{
					a = (float)Math.Atan((double)dy / dx);
				}
			}

			ctx.RotateCTM(a);
		}

		/// <summary>
		/// Width 15 gives wireWidth 1.5. Each period adds an ellipse box at (i+3, -1.5), 9 wide
		/// with height -15, and two arcs of radius Width centred Width off the axis at i and
		/// i+Width; each is stroked at once.
		/// </summary>
		private void DrawBarbedWire(CGContext ctx, CGPoint ptStart, CGPoint ptEnd, bool gaps)
		{
			float wireWidth = Width / 10.0f;
			float l = GetLength(ptStart, ptEnd);
			int numTriangles = (int)(l / Width);

			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				// Unrounded length, used here for the tail end instead of the rounded l.
				float length = (float)Math.Sqrt((ptEnd.X - ptStart.X) * (ptEnd.X - ptStart.X) + (ptEnd.Y - ptStart.Y) * (ptEnd.Y - ptStart.Y));
				ctx.MoveTo(0, 0);
				float i = 0.0f;
				for (int p = 0; p < numTriangles; p++)
				{
					ctx.AddEllipseInRect(new CGRect(i + wireWidth * 2, -wireWidth, wireWidth * 6, -wireWidth * 10));
					ctx.StrokePath();
					ctx.AddArc(i, -Width, Width, (nfloat)CalculationService.ToRadians(90.0f), (nfloat)CalculationService.ToRadians(60.0f), true);
					ctx.StrokePath();
					ctx.AddArc(i + Width, -Width, Width, (nfloat)CalculationService.ToRadians(120.0f), (nfloat)CalculationService.ToRadians(90.0f), true);
					ctx.StrokePath();
					if (gaps)
					{
						// ClearRect erases pixels already drawn, here the band from 7 to 4 wire
						// widths off the axis across the whole period, in the rotated frame.
						ctx.ClearRect(new CGRect(i, -wireWidth * 7, Width, wireWidth * 3));
					}

					i = i + Width;
				}

				// The repeats draw nothing on the axis itself; only this tail does.
				ctx.MoveTo(i, 0);
				ctx.AddLineToPoint(length, 0);

				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// Width 40 gives wireWidth 2. Each period draws an X from i to i+20 reaching ±10 and an
		/// axis line from i. Without gaps the axis line runs on to i+40; with gaps it stops at i+20
		/// and a dash follows from i+26 to i+36. Everything builds one path that is stroked once at
		/// the end.
		/// </summary>
		private void DrawUnspecifiedWire(CGContext ctx, CGPoint ptStart, CGPoint ptEnd, bool gaps)
		{
			float wireWidth = Width / 20.0f;
			float l = GetLength(ptStart, ptEnd);
			int numSegments = (int)(l / Width);

			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);
				float i = 0.0f;
				for (int p = 0; p < numSegments; p++)
				{
					ctx.MoveTo(i, -Width / 4);
					ctx.AddLineToPoint(i + Width / 2, Width / 4);

					ctx.MoveTo(i, Width / 4);
					ctx.AddLineToPoint(i + Width / 2, -Width / 4);

					ctx.MoveTo(i, 0);
					ctx.AddLineToPoint(i + Width / 2, 0);
					if (gaps)
					{
						ctx.MoveTo(i + Width / 2 + wireWidth * 3, 0);
						ctx.AddLineToPoint(i + Width / 2 + wireWidth * 8, 0);
					}
					else
					{
						ctx.AddLineToPoint(i + Width, 0);
					}
					i = i + Width;
				}

				ctx.MoveTo(i, 0);
				ctx.AddLineToPoint(l, 0);

				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// Each period is a triangle rising 2w, that is 2·Width/3, between i and i+2w, then a flat
		/// run to i+Width.
		/// </summary>
		private void DrawGroundObstacle(CGContext ctx, CGPoint ptStart, CGPoint ptEnd)
		{
			float w = Width / 3;
			float l = GetLength(ptStart, ptEnd);
			int numTriangles = (int)(l / Width);

			// The constructor has no case for style 15, so unless Width is set from outside it is
			// 0 here and this branch draws a plain line.
			if (l < Width || Width <= 0)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);
				float i = 0.0f;
				for (int p = 0; p < numTriangles; p++)
				{
					ctx.MoveTo(i, 0);
					ctx.AddLineToPoint(i + w, -w * 2);
					ctx.AddLineToPoint(i + w * 2, 0);
					ctx.AddLineToPoint(i + Width, 0);
					i = i + Width;
				}

				ctx.AddLineToPoint(l, 0);

				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// head 0 puts a circle of diameter Width/3 with an inscribed X at each end; head 1 puts a
		/// chevron at each end pointing towards the middle; head 2 puts a bar across the axis with
		/// an inward stub of length w. Any other value draws only the middle line.
		/// </summary>
		private void DrawHeadedLine(CGContext ctx, CGPoint ptStart, CGPoint ptEnd, int head)
		{
			float w = Width / 3;
			float w2 = w / 2;
			float l = GetLength(ptStart, ptEnd);
			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);
				switch (head)
				{
					case 0:
						{       //forward heads
								//1
						ctx.AddEllipseInRect(new CGRect(0, -w2, w, w));
						// 0.707 approximates cos 45°, placing the ends of the X on the circle of
						// radius w2 around (w2, 0).
						ctx.MoveTo(w2 - w2 * 0.707f, -w2 * 0.707f);
						ctx.AddLineToPoint(w2 + w2 * 0.707f, w2 * 0.707f);
						ctx.MoveTo(w2 - w2 * 0.707f, w2 * 0.707f);
						ctx.AddLineToPoint(w2 + w2 * 0.707f, -w2 * 0.707f);

						//2
						ctx.AddEllipseInRect(new CGRect(l - w, -w2, w, w));
						ctx.MoveTo(l - w2 - w2 * 0.707f, -w2 * 0.707f);
						ctx.AddLineToPoint(l - w2 + w2 * 0.707f, w2 * 0.707f);
						ctx.MoveTo(l - w2 - w2 * 0.707f, w2 * 0.707f);
						ctx.AddLineToPoint(l - w2 + w2 * 0.707f, -w2 * 0.707f);
						break;
						}
					case 1:
						{       //backward heads
							ctx.MoveTo(0, -w);
						ctx.AddLineToPoint(w, 0);
						ctx.AddLineToPoint(0, w);

						ctx.MoveTo(l, -w);
						ctx.AddLineToPoint(l - w, 0);
						ctx.AddLineToPoint(l, w);
						break;
						}
					case 2:
						{       //both heads
							ctx.MoveTo(0, -w);
						ctx.AddLineToPoint(0, w);
						ctx.MoveTo(0, 0);
						ctx.AddLineToPoint(w, 0);

						ctx.MoveTo(l, -w);
						ctx.AddLineToPoint(l, w);
						ctx.MoveTo(l, 0);
						ctx.AddLineToPoint(l - w, 0);
						break;
						}
				}

				// The shared middle line starts and ends w in from each end, so it meets the
				// circles, the chevron tips and the stubs.
				ctx.MoveTo(w, 0);
				ctx.AddLineToPoint(l - w, 0);
				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// Square notches: each period rises Width/2 off the axis for its first half, then runs
		/// along the axis for its second half.
		/// </summary>
		private void DrawFortified(CGContext ctx, CGPoint ptStart, CGPoint ptEnd)
		{
			float h = Width / 2;
			float l = GetLength(ptStart, ptEnd);
			int numPeaks = (int)(l / Width);

			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);
				float i = 0.0f;
				for (int p = 0; p < numPeaks; p++)
				{
					ctx.MoveTo(i, 0);
					ctx.AddLineToPoint(i, -h);
					ctx.AddLineToPoint(i + (Width / 2.0f), -h);
					ctx.AddLineToPoint(i + (Width / 2.0f), 0);
					ctx.AddLineToPoint(i + Width, 0);

					i += Width;
				}

				ctx.AddLineToPoint(l, 0);

				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// One baseline over the full rounded length, plus a tick of length Width across it at the
		/// middle of each whole period; the leftover tail gets no tick.
		/// </summary>
		private void DrawStrongPoint(CGContext ctx, CGPoint ptStart, CGPoint ptEnd)
		{
			float h = Width / 2;
			float l = GetLength(ptStart, ptEnd);
			int numPeaks = (int)(l / Width);

			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);
				ctx.AddLineToPoint(l, 0);
				float i = 0.0f;
				for (int p = 0; p < numPeaks; p++)
				{
					ctx.MoveTo(i + h, 0);
					ctx.AddLineToPoint(i + h, -Width);
					i += Width;
				}
				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// Triangular peaks of height Width/2 fill each whole period; the tail after the last peak
		/// is flat.
		/// </summary>
		private void DrawCommsTrench(CGContext ctx, CGPoint ptStart, CGPoint ptEnd)
		{
			float h = Width / 2;
			float l = GetLength(ptStart, ptEnd);
			int numPeaks = (int)(l / Width);

			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				float i = 0.0f;
				for (int p = 0; p < numPeaks; p++)
				{
					ctx.MoveTo(i, 0);
					ctx.AddLineToPoint(i + h, -h);
					ctx.AddLineToPoint(i + Width, 0);
					i += Width;
				}
				ctx.AddLineToPoint(l, 0);
				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// Draws count ticks spaced Width/5 apart, centred on the segment, with the axis line
		/// broken across them. Width 20, count 2 (style 22) and length 100 give w 4 and s 46, so
		/// ticks sit at x 48 and 52 reaching ±4 and the line resumes at 54.
		/// </summary>
		private void DrawBoundary1(CGContext ctx, CGPoint ptStart, CGPoint ptEnd, int count)
		{
			float w = Width / 5;
			float h = w / 2;
			float l = GetLength(ptStart, ptEnd);

			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);
				// Centres the group by stepping back half its total width, count·w, from the
				// midpoint.
				float s = l / 2 - count * w / 2;
				ctx.AddLineToPoint(s, 0);
				for (int p = 0; p < count; p++)
				{
					ctx.MoveTo(s + h, -w);
					ctx.AddLineToPoint(s + h, w);
					s += w;
				}
				ctx.MoveTo(s, 0);
				ctx.AddLineToPoint(l, 0);

				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}

		/// <summary>
		/// Same layout as DrawBoundary1, but each of count slots is Width/2.5 wide and holds an X.
		/// Width 50 gives w 20 and h 2, so each X spans s+4 to s+16 and ±6. Style 24 draws one X
		/// and style 25 two, with no axis line under the group.
		/// </summary>
		private void DrawBoundary2(CGContext ctx, CGPoint ptStart, CGPoint ptEnd, int count)
		{
			float w = Width / 2.5f;
			float h = w / 10;
			float l = GetLength(ptStart, ptEnd);

			if (l < Width)
			{
				ctx.MoveTo(ptStart.X, ptStart.Y);
				ctx.AddLineToPoint(ptEnd.X, ptEnd.Y);

				ctx.StrokePath();
				return;
			}

			ctx.SaveState();
			try
			{
				DoTransform(ctx, ptStart, ptEnd);

				ctx.MoveTo(0, 0);
				float s = l / 2 - count * w / 2;
				ctx.AddLineToPoint(s, 0);
				for (int p = 0; p < count; p++)
				{
					ctx.MoveTo(s + h * 2, -h * 3);
					ctx.AddLineToPoint(s + h * 8, h * 3);
					ctx.MoveTo(s + h * 2, h * 3);
					ctx.AddLineToPoint(s + h * 8, -h * 3);

					s += w;
				}
				ctx.MoveTo(s, 0);
				ctx.AddLineToPoint(l, 0);

				ctx.StrokePath();
			}
			finally
			{
				ctx.RestoreState();
			}
		}
	}
}
