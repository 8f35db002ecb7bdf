/*
 * Draws echelon marks as a row of identical small symbols (bars, slashed circles, crosses or dots)
 * and first clears a thin strip underneath them. GetEchelonRendererForType maps an integer code to
 * a symbol and a count, and the constructor works out Frame from the two. DrawCentered positions
 * that frame around a point before Draw lays out the symbols from left to right.
 */
using System;
using Garvelin.Core;
using CoreGraphics;

namespace Garvelin.iOS.UI {

	// For drawing the echelon symbols on control measures				
	public class EchelonRenderer {

		private EchelonSymbol _symbol;
		private int _symbolCount;
		/// <summary>
		/// Size of one symbol; Frame's width is this width times the count.
		/// </summary>
		private CGSize _symbolSize;
		public CGSize Frame { get; set; }

		public EchelonRenderer(EchelonSymbol symbol, int count) {

			_symbol = symbol;
			_symbolCount = count;
			Frame = CalculateSize();
		}

		private CGSize CalculateSize() {

			// Symbol None matches no case and keeps a zero size, so its Frame is empty.
			_symbolSize = new CGSize(0, 0);
			switch (_symbol) {
			case EchelonSymbol.Bar: _symbolSize = new CGSize(10, 20); break;
			case EchelonSymbol.Circle:
			case EchelonSymbol.Cross: _symbolSize = new CGSize(20, 20); break;
			case EchelonSymbol.Dot: _symbolSize = new CGSize(20, 20); break;
			}
			return new CGSize(_symbolCount * _symbolSize.Width, _symbolSize.Height);
		}

		public void Draw(CGContext ctx, CGPoint ptStart, OrbatColour colour) {

			ctx.SetFillColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, 1);
			ctx.SetStrokeColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, 1);
			ctx.SetLineDash(0.0f, null);


			// Clears a strip 4 high that extends 5 past each end of the frame, so a line
			// underneath does not run through the symbols.
			ctx.ClearRect(new CGRect(ptStart.X - 5, ptStart.Y - 2, Frame.Width + 10, 4));

			for (int i = 0; i < _symbolCount; i++) {

				// Symbols sit side by side from ptStart: three 20-wide dots get centres at +10,
				// +30 and +50 across a 60-wide frame.
				CGPoint ptEchelon = new CGPoint(ptStart.X + i * _symbolSize.Width + _symbolSize.Width / 2, ptStart.Y);
				DrawEchelonSymbol(ctx, ptEchelon);
			}

			// Bars, circles and crosses are only added to the path and appear with this stroke;
			// dots were already filled.
			ctx.StrokePath();
		}

		public void DrawCentered(CGContext ctx, CGPoint ptCentre, OrbatColour colour) {

			// Centres horizontally only, so the row stays on ptCentre.Y.
			CGPoint ptStart = new CGPoint(ptCentre.X - Frame.Width / 2, ptCentre.Y);

			Draw(ctx, ptStart, colour);
		}

		private void DrawEchelonSymbol(CGContext ctx, CGPoint pt) {

			switch (_symbol) {
			case EchelonSymbol.Bar:

				ctx.MoveTo(pt.X, pt.Y - _symbolSize.Height / 2);
				ctx.AddLineToPoint(pt.X, pt.Y + _symbolSize.Height / 2);

				break;
			case EchelonSymbol.Circle:

				CGRect circle = new CGRect(pt.X - _symbolSize.Width / 2, pt.Y - _symbolSize.Height / 2, _symbolSize.Width, _symbolSize.Height);
				ctx.AddEllipseInRect(circle);
				ctx.MoveTo(pt.X - _symbolSize.Width / 2, pt.Y + _symbolSize.Height / 2);
				ctx.AddLineToPoint(pt.X + _symbolSize.Width / 2, pt.Y - _symbolSize.Height / 2);

				break;
			case EchelonSymbol.Cross:

				// The cross is inset 2 on its left side and 4 on its right.
				ctx.MoveTo(pt.X - _symbolSize.Width / 2 + 2, pt.Y + _symbolSize.Height / 2);
				ctx.AddLineToPoint(pt.X + _symbolSize.Width / 2 - 4, pt.Y - _symbolSize.Height / 2);
				ctx.MoveTo(pt.X + _symbolSize.Width / 2 - 4, pt.Y + _symbolSize.Height / 2);
				ctx.AddLineToPoint(pt.X - _symbolSize.Width / 2 + 2, pt.Y - _symbolSize.Height / 2);

				break;
			case EchelonSymbol.Dot:

				CGRect dot = new CGRect(pt.X - _symbolSize.Width / 4, pt.Y - _symbolSize.Height / 4, _symbolSize.Width / 2, _symbolSize.Height / 2);
				ctx.FillEllipseInRect(dot);

				break;
			}
		}


		public static EchelonRenderer GetEchelonRendererForType(int echelonType) {

			// 0 and unknown codes give nothing; 1 is one circle, 2 to 4 are one to three dots, 5
			// to 7 are one to three bars, and 8 to 13 are one to six crosses.
			switch (echelonType) {
			case 0: return new EchelonRenderer(EchelonSymbol.None, 0);
			case 1: return new EchelonRenderer(EchelonSymbol.Circle, 1);
			case 2: return new EchelonRenderer(EchelonSymbol.Dot, 1);
			case 3: return new EchelonRenderer(EchelonSymbol.Dot, 2);
			case 4: return new EchelonRenderer(EchelonSymbol.Dot, 3);
			case 5: return new EchelonRenderer(EchelonSymbol.Bar, 1);
			case 6: return new EchelonRenderer(EchelonSymbol.Bar, 2);
			case 7: return new EchelonRenderer(EchelonSymbol.Bar, 3);
			case 8: return new EchelonRenderer(EchelonSymbol.Cross, 1);
			case 9: return new EchelonRenderer(EchelonSymbol.Cross, 2);
			case 10: return new EchelonRenderer(EchelonSymbol.Cross, 3);
			case 11: return new EchelonRenderer(EchelonSymbol.Cross, 4);
			case 12: return new EchelonRenderer(EchelonSymbol.Cross, 5);
			case 13: return new EchelonRenderer(EchelonSymbol.Cross, 6);
			default: return new EchelonRenderer(EchelonSymbol.None, 0);
			}
		}
	}
}
