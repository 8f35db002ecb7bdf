/*
 * Fills a rectangle with one of several patterns chosen by an integer code: a translucent solid
 * fill, pairs of stripes, or a two-by-two grid of mine symbols. Render clears any line dash on the
 * context and then hands the stored code to RenderSolid, RenderStripes or RenderMines. RenderMines
 * calls CircleInRect once for each quarter cell. Stripes and mines draw at alpha 0.9 with line
 * width 2, and codes 1, 107, 109, 110 and 112, like any code without a case, draw nothing.
 */
using System;
using Garvelin.Core;
using CoreGraphics;

namespace Garvelin.iOS.UI {

	public class AwesPatternRenderer2 {

		private int _style;

		public AwesPatternRenderer2(int patternStyle) {

			_style = patternStyle;
		}
		public void Render(CGContext ctx, CGRect rect, OrbatColour colour) {

			// Resets dashing so that a dash left on the context by earlier drawing does not break
			// up the stripes or mine outlines.
			ctx.SetLineDash(0, null);

			switch (_style) {

				// The solid codes differ only in alpha: 0 uses 0.9, 8 uses 0.15, 9 uses 0.35 and
				// 10 uses 0.60.
				case 0:
					RenderSolid(ctx, rect, colour, 0.9f);
					break;
				case 2:
					RenderStripes(ctx, rect, colour, StripeFlags.Horizontal);
					break;
				case 3:
					RenderStripes(ctx, rect, colour, StripeFlags.Vertical);
					break;
				case 4:
					RenderStripes(ctx, rect, colour, StripeFlags.DiagForward);
					break;
				case 5:
					RenderStripes(ctx, rect, colour, StripeFlags.DiagBackward);
					break;
				case 6:
					// Combined flags stroke both pairs of lines together: 6 gives a grid of four
					// lines, and 7 gives a diamond joining the midpoints of the edges.
					RenderStripes(ctx, rect, colour, StripeFlags.Vertical | StripeFlags.Horizontal);
					break;
				case 7:
					RenderStripes(ctx, rect, colour, StripeFlags.DiagForward | StripeFlags.DiagBackward);
					break;
				case 8:
					RenderSolid(ctx, rect, colour, 0.15f);
					break;
				case 9:
					RenderSolid(ctx, rect, colour, 0.35f);
					break;
				case 10:
					RenderSolid(ctx, rect, colour, 0.60f);
					break;


				// The three flags are fill, ears and legs: 102 gives hollow rings, 103 filled
				// mines with ears, 104 plain filled mines and 113 filled mines with legs.
				case 102:
					RenderMines(ctx, rect, colour, false, false, false);
					break;
				case 103:
					RenderMines(ctx, rect, colour, true, true, false);
					break;
				case 104:
					RenderMines(ctx, rect, colour, true, false, false);
					break;

				case 105:
					RenderStripes(ctx, rect, colour, StripeFlags.DiagBackward);
					break;
				case 106:
					RenderStripes(ctx, rect, colour, StripeFlags.DiagBackward);
					break;
				case 108:
					RenderStripes(ctx, rect, colour, StripeFlags.DiagBackward);
					break;
				case 111:
					RenderStripes(ctx, rect, colour, StripeFlags.DiagBackward);
					break;
				case 113:
					RenderMines(ctx, rect, colour, true, false, true);
					break;
				case 1:
				case 107:
				case 109:
				case 110:
				case 112:
					break;
			}
		}

		private void RenderSolid(CGContext ctx, CGRect rect, OrbatColour c, nfloat opacity) {
			ctx.SetFillColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, opacity);
			ctx.AddRect(rect);
			ctx.FillPath();
		}

		/// <summary>
		/// Each flag adds two subpaths, and all of them are stroked once at the end with butt caps,
		/// so the lines stop flush at the rect's edges. For a 40 by 40 rect at the origin, Vertical
		/// draws x=10 and x=30. DiagForward runs from (20,0) to (40,20) and from (0,20) to (20,40).
		/// The fill colour is set, but only the stroke is used.
		/// </summary>
		private void RenderStripes(CGContext ctx, CGRect rect, OrbatColour c, StripeFlags flags) {
			ctx.SetStrokeColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, 0.9f);
			ctx.SetFillColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, 0.9f);
			ctx.SetLineWidth(2);
			ctx.SetLineCap(CGLineCap.Butt);

			if (flags.HasFlag(StripeFlags.Vertical)) {
				ctx.MoveTo(rect.Left + rect.Width / 4, rect.Top);
				ctx.AddLineToPoint(rect.Left + rect.Width / 4, rect.Bottom);

				ctx.MoveTo(rect.Left + 3 * rect.Width / 4, rect.Top);
				ctx.AddLineToPoint(rect.Left + 3 * rect.Width / 4, rect.Bottom);
			}
			if (flags.HasFlag(StripeFlags.Horizontal)) {
				ctx.MoveTo(rect.Left, rect.Top + rect.Height / 4);
				ctx.AddLineToPoint(rect.Right, rect.Top + rect.Height / 4);

				ctx.MoveTo(rect.Left, rect.Top + 3 * rect.Height / 4);
				ctx.AddLineToPoint(rect.Right, rect.Top + 3 * rect.Height / 4);
			}
			if (flags.HasFlag(StripeFlags.DiagForward)) {
				ctx.MoveTo(rect.Left + rect.Width / 2, rect.Top);
				ctx.AddLineToPoint(rect.Right, rect.Top + rect.Height / 2);

				ctx.MoveTo(rect.Left, rect.Top + rect.Height / 2);
				ctx.AddLineToPoint(rect.Left + rect.Width / 2, rect.Bottom);
			}
			if (flags.HasFlag(StripeFlags.DiagBackward)) {
				ctx.MoveTo(rect.Left + rect.Width / 2, rect.Bottom);
				ctx.AddLineToPoint(rect.Right, rect.Top + rect.Height / 2);

				ctx.MoveTo(rect.Left, rect.Top + rect.Height / 2);
				ctx.AddLineToPoint(rect.Left + rect.Width / 2, rect.Top);
			}

			ctx.StrokePath();
		}

		/// <summary>
		/// Splits the size into four quarter cells and draws a mine in each. The cells are placed
		/// from the rect's origin.
		/// </summary>
		private void RenderMines(CGContext ctx, CGRect rect, OrbatColour c, bool fill, bool ears, bool legs) {
			ctx.SetStrokeColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, 0.9f);
			ctx.SetFillColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, 0.9f);
			ctx.SetLineWidth(2);

			// Each cell is half the rect in each direction, so a 60 by 40 rect gives four 30 by 20
			// cells.
			CGSize size = new CGSize(rect.Width / 2, rect.Height / 2);
			CGRect topLeft = new CGRect(new CGPoint(rect.Left, rect.Top), size);
			CGRect topRight = new CGRect(new CGPoint(rect.Left + size.Width, rect.Top), size);
			CGRect bottomLeft = new CGRect(new CGPoint(rect.Left, rect.Top + size.Height), size);
			CGRect bottomRight = new CGRect(new CGPoint(rect.Left + size.Width, rect.Top + size.Height), size);

			CircleInRect(ctx, topLeft, fill, ears, legs);
			CircleInRect(ctx, topRight, fill, ears, legs);
			CircleInRect(ctx, bottomLeft, fill, ears, legs);
			CircleInRect(ctx, bottomRight, fill, ears, legs);
		}

		/// <summary>
		/// The ellipse, ears and legs gather on the current path and are stroked together at the
		/// end. When fill is set, FillPath consumes the ellipse first, so a filled mine has no
		/// separate outline.
		/// </summary>
		private void CircleInRect(CGContext ctx, CGRect r, bool fill, bool ears, bool legs) {
			CGRect circle;

			// With ears or legs, the circle is half the cell and centred in it. Otherwise it
			// starts a third of the way in and spans two thirds, so in a 30-wide cell it runs from
			// 10 to 30 and reaches the cell's right and bottom edges.
			if (ears || legs) {
				circle = new CGRect(r.Left + r.Size.Width / 4, r.Top + r.Size.Height / 4, r.Width / 2, r.Height / 2);
			} else {
				circle = new CGRect(r.Left + r.Size.Width / 3, r.Top + r.Size.Height / 3, r.Width * 2 / 3, r.Height * 2 / 3);
			}

			ctx.AddEllipseInRect(circle);
			if (fill) {
				ctx.FillPath();
			}

			// The ears are two lines from points an eighth in from the top corners to the cell
			// centre, forming a V.
			if (ears) {
				ctx.SetLineWidth(2);
				CGSize ear_size = new CGSize(r.Size.Width / 8, r.Size.Height / 8);
				ctx.MoveTo(r.Left + ear_size.Width, r.Top + ear_size.Height);
				ctx.AddLineToPoint(r.Left + r.Width / 2, r.Top + r.Height / 2);

				ctx.MoveTo(r.Right - ear_size.Width, r.Top + ear_size.Height);
				ctx.AddLineToPoint(r.Left + r.Width / 2, r.Top + r.Height / 2);
			}

			// The legs are two zigzags along the bottom, built on sixths of the cell. For a 60 by
			// 60 cell the points pass through x = 10, 20, 30, 40 and 50, alternating between
			// Bottom - 20 and Bottom.
			if (legs) {
				ctx.SetLineWidth(2);
				CGSize ear_size = new CGSize(r.Size.Width / 6, r.Size.Height / 6);
				ctx.MoveTo(r.Left + ear_size.Width, r.Bottom - ear_size.Height * 2);
				ctx.AddLineToPoint(r.Left + ear_size.Width * 2, r.Bottom);
				ctx.AddLineToPoint(r.Left + ear_size.Width * 3, r.Bottom - ear_size.Height * 2);

				ctx.MoveTo(r.Left + ear_size.Width * 3, r.Bottom - ear_size.Height * 2);
				ctx.AddLineToPoint(r.Left + ear_size.Width * 4, r.Bottom);
				ctx.AddLineToPoint(r.Left + ear_size.Width * 5, r.Bottom - ear_size.Height * 2);
			}

			ctx.StrokePath();
		}
		[Flags]
		private enum StripeFlags {
			None = 0,
			Vertical = 1,
			Horizontal = 2,
			DiagForward = 4,
			DiagBackward = 8
		}
	}
}
