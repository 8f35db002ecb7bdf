/*
 * Draws one of twelve fill patterns into a rectangle on a Core Graphics context, in the colour
 * given, picked by a style number fixed at construction. Render sends the call to one private
 * drawing method per style. Most of those set the context's fill and stroke colours at alpha 0.9
 * (the shaded style uses 0.5), build a path and then fill or stroke it. The circle-quartered
 * styles share CircleInRect. None of them saves or restores the context's graphics state, so the
 * colours, line width, dash and cap they set stay on the context after Render returns.
 */
using System;
using CoreGraphics;
using Garvelin.Core;

namespace Garvelin.iOS.UI
{
	public class AwesPatternRenderer
	{
		/// <summary>
		/// Set only by the constructor; Render acts on 1 to 12, and any other value draws nothing.
		/// </summary>
		private int _style;
		public AwesPatternRenderer (int patternStyle)
		{
			_style = patternStyle;
		}

		/// <summary>
		/// Style 5 and style 6 share RenderDiagonal and differ only in line width, 1 against 3.
		/// </summary>
		public void Render(CGContext ctx, CGRect rect, OrbatColour colour)
		{
			switch (_style) 
			{
				case 1:
					RenderSolid (ctx, rect, colour);
					break;

				case 2:
					RenderShaded (ctx, rect, colour);
					break;

				case 3:
					RenderMesh (ctx, rect, colour);
					break;

				case 4:
					RenderDashed (ctx, rect, colour);
					break;

				case 5:
					RenderDiagonal (ctx, rect, colour, 1.0f);
					break;

				case 6:
					RenderDiagonal (ctx, rect, colour, 3.0f);
					break;

				case 7:
					RenderAntipersonnel (ctx, rect, colour);
					break;

				case 8:
					RenderAntipersonnelUnspecified (ctx, rect, colour);
					break;

				case 9:
					RenderAntitank (ctx, rect, colour);
					break;

				case 10:
					RenderAntitankUnspecified (ctx, rect, colour);
					break;

				case 11:
					RenderUnspecified (ctx, rect, colour);
					break;

				case 12:
					RenderRoz (ctx, rect, colour);
					break;
			}
		}

		private void RenderSolid(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.AddRect (rect);
			ctx.FillPath ();
		}

		/// <summary>
		/// Same as RenderSolid but at alpha 0.5, so what lies under the rectangle shows through.
		/// </summary>
		private void RenderShaded(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .5f);
			ctx.AddRect (rect);
			ctx.FillPath ();
		}

		private void RenderMesh(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			// Each square is 1/16 of the rect on each axis, so a 4 by 4 block of them fills one
			// cell of the 4 by 4 grid the loops walk.
			CGSize sz = new CGSize (rect.Width / 16, rect.Height / 16);
			// The steps are a quarter of the width and height, giving 16 cells; a 64 by 64 rect
			// gets cells at 0, 16, 32 and 48 on each axis, each holding 4 by 4 unit squares.
			for (nfloat cx = 0; cx < rect.Width; cx += rect.Width / 4) 
			{
				for (nfloat cy = 0; cy < rect.Height; cy += rect.Height / 4) 
				{
					// The (float) cast cuts the coordinate to single precision before it goes back
					// to nfloat.
					AddMeshPart (ctx, (nfloat)(float)(rect.X + cx), (nfloat)(float)(rect.Y + cy), sz);
				}
			}
			// All 16 cells' squares sit in one path, so a single fill draws the whole mesh.
			ctx.FillPath ();
		}

		/// <summary>
		/// Adds six squares of size sz to the current path at grid positions (column, row) (1,0),
		/// (3,0), (0,1), (1,2), (3,2) and (2,3) of a 4 by 4 block starting at x, y; it does not
		/// fill them.
		/// </summary>
		private void AddMeshPart(CGContext ctx, nfloat x, nfloat y, CGSize sz)
		{
			CGRect r = new CGRect(new CGPoint(x + sz.Width, y + 0), sz);
			ctx.AddRect (r);
			r = new CGRect(new CGPoint(x + sz.Width * 3, y + 0), sz);
			ctx.AddRect (r);

			r = new CGRect(new CGPoint(x + 0, y + sz.Height), sz);
			ctx.AddRect (r);

			r = new CGRect(new CGPoint(x + sz.Width, y + sz.Height * 2), sz);
			ctx.AddRect (r);
			r = new CGRect(new CGPoint(x + sz.Width * 3, y + sz.Height * 2), sz); 
			ctx.AddRect (r);

			r = new CGRect(new CGPoint(x + sz.Width * 2, y + sz.Height * 3), sz);
			ctx.AddRect (r);

		}

		private void RenderDashed(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetStrokeColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetLineWidth (2.0f);

			// The width is split in fifths for the dash lengths and the height in quarters for the
			// two line positions.
			CGSize sz = new CGSize (rect.Width / 5, rect.Height / 4);
			// Dashes are 3/5 of the width long with 2/5 gaps, starting at phase 0; for a 50-wide
			// rect that is one 30-unit dash and then a 20-unit gap reaching the right edge.
			ctx.SetLineDash (0f, new nfloat[]{sz.Width * 3, sz.Width * 2});

			// Two horizontal lines, at 1/4 and 3/4 of the height, stroked together by the single
			// StrokePath.
			ctx.MoveTo (rect.Left, rect.Top + sz.Height);
			ctx.AddLineToPoint (rect.Right, rect.Top + sz.Height);
			ctx.MoveTo (rect.Left, rect.Top + (sz.Height * 3));
			ctx.AddLineToPoint (rect.Right, rect.Top + (sz.Height * 3));

			ctx.StrokePath ();
		}

		private void RenderDiagonal(CGContext ctx, CGRect rect, OrbatColour c, float linewidth)
		{
			ctx.SetStrokeColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetLineWidth (linewidth);
			// Butt caps end each line exactly at its end point, so the one-unit overshoot below is
			// what carries the lines past the rect's edges.
			ctx.SetLineCap (CGLineCap.Butt);

			// The first line is the full diagonal; each end is pushed one unit outward on both
			// axes.
			ctx.MoveTo (rect.Left - 1, rect.Bottom + 1);
			ctx.AddLineToPoint (rect.Right + 1, rect.Top - 1);
			// These two lines run parallel to the diagonal, offset by half the width and half the
			// height: one from the middle of the Bottom edge to the middle of the right edge, the
			// other from the middle of the left edge to the middle of the Top edge.
			ctx.MoveTo (rect.Left - 1 + rect.Width / 2, rect.Bottom + 1);
			ctx.AddLineToPoint (rect.Right + 1, rect.Top - 1 + rect.Height / 2);
			ctx.MoveTo (rect.Left - 1, rect.Bottom + 1 - rect.Height / 2);
			ctx.AddLineToPoint (rect.Right + 1 - rect.Width / 2, rect.Top - 1);
			ctx.StrokePath ();
		}

		private void RenderAntipersonnel(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetStrokeColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetLineWidth (2.0f);

			// The rect is split into four equal quarters, and CircleInRect draws one circle per
			// quarter; the fill and ears flags passed per quarter are all that set this style
			// apart from the next four methods.
			CGSize sz = new CGSize (rect.Width / 2, rect.Height / 2);

			CGRect ul = new CGRect (new CGPoint(rect.X, rect.Y), sz);
			CGRect ur = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y), sz);
			CGRect ll = new CGRect (new CGPoint(rect.X, rect.Y + sz.Height), sz);
			CGRect lr = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y + sz.Height), sz);

			CircleInRect (ctx, ul, true, true);
			CircleInRect (ctx, ur, true, true);
			CircleInRect (ctx, ll, true, true);
			CircleInRect (ctx, lr, true, true);

		}

		/// <summary>
		/// Only ur and ll are filled and get ears; ul and lr come out as plain outlined circles.
		/// </summary>
		private void RenderAntipersonnelUnspecified(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetStrokeColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetLineWidth (2.0f);

			CGSize sz = new CGSize (rect.Width / 2, rect.Height / 2);

			CGRect ul = new CGRect (new CGPoint(rect.X, rect.Y), sz);
			CGRect ur = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y), sz);
			CGRect ll = new CGRect (new CGPoint(rect.X, rect.Y + sz.Height), sz);
			CGRect lr = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y + sz.Height), sz);

			CircleInRect (ctx, ul, false, false);
			CircleInRect (ctx, ur, true, true);
			CircleInRect (ctx, ll, true, true);
			CircleInRect (ctx, lr, false, false);
		}

		/// <summary>
		/// All four circles are filled and none gets ears.
		/// </summary>
		private void RenderAntitank(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetStrokeColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetLineWidth (2.0f);

			CGSize sz = new CGSize (rect.Width / 2, rect.Height / 2);

			CGRect ul = new CGRect (new CGPoint(rect.X, rect.Y), sz);
			CGRect ur = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y), sz);
			CGRect ll = new CGRect (new CGPoint(rect.X, rect.Y + sz.Height), sz);
			CGRect lr = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y + sz.Height), sz);

			CircleInRect (ctx, ul, true, false);
			CircleInRect (ctx, ur, true, false);
			CircleInRect (ctx, ll, true, false);
			CircleInRect (ctx, lr, true, false);
		}

		/// <summary>
		/// ur and ll are filled without ears, and ul and lr are outlines.
		/// </summary>
		private void RenderAntitankUnspecified(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetStrokeColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetLineWidth (2.0f);

			CGSize sz = new CGSize (rect.Width / 2, rect.Height / 2);

			CGRect ul = new CGRect (new CGPoint(rect.X, rect.Y), sz);
			CGRect ur = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y), sz);
			CGRect ll = new CGRect (new CGPoint(rect.X, rect.Y + sz.Height), sz);
			CGRect lr = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y + sz.Height), sz);

			CircleInRect (ctx, ul, false, false);
			CircleInRect (ctx, ur, true, false);
			CircleInRect (ctx, ll, true, false);
			CircleInRect (ctx, lr, false, false);
		}

		/// <summary>
		/// All four circles are outlines with no ears.
		/// </summary>
		private void RenderUnspecified(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetStrokeColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetLineWidth (2.0f);

			CGSize sz = new CGSize (rect.Width / 2, rect.Height / 2);

			CGRect ul = new CGRect (new CGPoint(rect.X, rect.Y), sz);
			CGRect ur = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y), sz);
			CGRect ll = new CGRect (new CGPoint(rect.X, rect.Y + sz.Height), sz);
			CGRect lr = new CGRect (new CGPoint(rect.X + sz.Width, rect.Y + sz.Height), sz);

			CircleInRect (ctx, ul, false, false);
			CircleInRect (ctx, ur, false, false);
			CircleInRect (ctx, ll, false, false);
			CircleInRect (ctx, lr, false, false);
		}

		private void RenderRoz(CGContext ctx, CGRect rect, OrbatColour c)
		{
			ctx.SetStrokeColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetFillColor ((nfloat) c.R, (nfloat) c.G, (nfloat) c.B, (nfloat) .9f);
			ctx.SetLineWidth (2.0f);

			// r is the rect inset by a tenth on every side, leaving 8/10 of each dimension; s is
			// then reset to a quarter of r, so r.Left + 2 * s.Width and r.Top + 2 * s.Height are
			// r's centre.
			CGSize s = new CGSize (rect.Width / 10, rect.Height / 10);
			CGRect r = new CGRect (rect.X + s.Width, rect.Y + s.Height, s.Width * 8, s.Height * 8);
			s = new CGSize (r.Width / 4, r.Height / 4);
			// Angles are 0, PI/10 and PI/5 (0, 18 and 36 degrees). Each pass draws lines toward
			// the left, right, Top and Bottom edges, starting on an ellipse with half-axes of
			// s.Width / 2 and s.Height / 2 around the centre, so the middle is left empty.
			for (int i = 0; i < 3; i++) 
			{
				double angle = Math.PI / 10 * i;
				CGPoint start = new CGPoint ((r.Left + (s.Width * 2)) - (System.Math.Cos(angle) * s.Width / 2), (r.Top + (s.Height * 2)) - (System.Math.Sin(angle) * s.Height / 2)); 
				// The end point sits on the left edge, offset from the centre height by tan(angle)
				// times half r's height; for an 80-square r at 18 degrees that is about 0.325 *
				// 40, near 13 units.
				CGPoint end = new CGPoint (r.Left, (r.Top + (s.Height * 2)) - (System.Math.Tan (angle) * s.Height * 2));
				ctx.MoveTo (start.X, start.Y);
				ctx.AddLineToPoint (end.X, end.Y);

				// Each mirrored line only runs when i > 0, because at angle 0 it would lie on the
				// line just drawn; this gives 4 lines for i = 0 and 8 each for i = 1 and 2, 20 in
				// all.
				if (i > 0) 
				{
					start = new CGPoint ((r.Left + (s.Width * 2)) - (System.Math.Cos(angle) * s.Width / 2), (r.Top + (s.Height * 2)) + (System.Math.Sin(angle) * s.Height / 2));
					end = new CGPoint (r.Left, (r.Top + (s.Height * 2)) + (System.Math.Tan (angle) * s.Height * 2));
					ctx.MoveTo (start.X, start.Y);
					ctx.AddLineToPoint (end.X, end.Y);
				}

				start = new CGPoint ((r.Left + (s.Width * 2)) + (System.Math.Cos(angle) * s.Width / 2), (r.Top + (s.Height * 2)) + (System.Math.Sin(angle) * s.Height / 2));
				end = new CGPoint (r.Right, (r.Top + (s.Height * 2)) + (System.Math.Tan(angle) * s.Height * 2));
				ctx.MoveTo (start.X, start.Y);
				ctx.AddLineToPoint (end.X, end.Y);

				if (i > 0) 
				{
					start = new CGPoint ((r.Left + (s.Width * 2)) + (System.Math.Cos(angle) * s.Width / 2), (r.Top + (s.Height * 2)) - (System.Math.Sin(angle) * s.Height / 2));
					end = new CGPoint (r.Right, (r.Top + (s.Height * 2)) - (System.Math.Tan(angle) * s.Height * 2));
					ctx.MoveTo (start.X, start.Y);
					ctx.AddLineToPoint (end.X, end.Y);
				}

				// For the Top and Bottom lines sin and cos trade places, so the angle is measured
				// from the vertical; the x offset at the edge also uses s.Height.
				start = new CGPoint ((r.Left + (s.Width*2)) + (System.Math.Sin(angle) * s.Width / 2), (r.Top + (s.Height * 2)) - (System.Math.Cos(angle) * s.Height / 2)); 
				end = new CGPoint ((r.Left + (s.Width*2)) + (System.Math.Tan(angle) * s.Height * 2), r.Top);
				ctx.MoveTo (start.X, start.Y);
				ctx.AddLineToPoint (end.X, end.Y);

				if (i > 0) 
				{
					start = new CGPoint ((r.Left + (s.Width * 2)) - (System.Math.Sin(angle) * s.Width / 2), (r.Top + (s.Height * 2)) - (System.Math.Cos(angle) * s.Height / 2));
					end = new CGPoint ((r.Left + (s.Width*2)) - (System.Math.Tan(angle) * s.Height * 2), r.Top);
					ctx.MoveTo (start.X, start.Y);
					ctx.AddLineToPoint (end.X, end.Y);
				}

				start = new CGPoint ((r.Left + (s.Width * 2)) + (System.Math.Sin(angle) * s.Width / 2), (r.Top + (s.Height * 2)) + (System.Math.Cos(angle) * s.Height / 2));
				end = new CGPoint ((r.Left + (s.Width*2)) + (System.Math.Tan(angle) * s.Height * 2), r.Bottom);
				ctx.MoveTo (start.X, start.Y);
				ctx.AddLineToPoint (end.X, end.Y);

				if (i > 0) 
				{
					start = new CGPoint ((r.Left + (s.Width * 2)) - (System.Math.Sin(angle) * s.Width / 2), (r.Top + (s.Height * 2)) + (System.Math.Cos(angle) * s.Height / 2));
					end = new CGPoint ((r.Left + (s.Width*2)) - (System.Math.Tan(angle) * s.Height * 2), r.Bottom);
					ctx.MoveTo (start.X, start.Y);
					ctx.AddLineToPoint (end.X, end.Y);
				}
			}
				
			// The border of r joins the same path, so one StrokePath draws the border and all the
			// lines at width 2.
			ctx.AddRect (r);
			ctx.StrokePath ();
		}

		/// <summary>
		/// Adds a circle half the size of r, centred in it; FillPath uses up the path, so a filled
		/// circle is not stroked afterwards, and the final StrokePath then draws only the ears, or
		/// the outline when fill is false.
		/// </summary>
		private void CircleInRect(CGContext ctx, CGRect r, bool fill, bool ears)
		{
			// Inset by a quarter on each side; a 20 by 20 r at 0,0 gives a circle in (5,5,10,10).
			CGRect c = new CGRect (r.Left + r.Size.Width / 4, r.Top + r.Size.Height / 4, r.Width / 2, r.Height / 2);
			ctx.AddEllipseInRect (c);
			if (fill) 
			{
				ctx.FillPath ();
			}

			if (ears) 
			{
				// Ears are two lines from points inset by an eighth of r near its two Top corners
				// to r's centre; for that 20 by 20 r they run from (2.5,2.5) and (17.5,2.5) to
				// (10,10), drawn over the filled circle because the fill has already happened.
				CGSize e = new CGSize (r.Size.Width / 8, r.Size.Height / 8);
				ctx.MoveTo (r.Left + e.Width, r.Top + e.Height);
				ctx.AddLineToPoint (r.Left + r.Width / 2, r.Top + r.Height / 2);
				ctx.MoveTo (r.Right- e.Width, r.Top + e.Height);
				ctx.AddLineToPoint (r.Left + r.Width / 2, r.Top + r.Height / 2);
			}
			ctx.StrokePath ();
		}
	}
}
