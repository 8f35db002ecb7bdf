/*
 * Draws small symbolic overlays, either a labelled contamination marker or a boxed "NFA" text
 * label, centred in a given rectangle of a Core Graphics context. DrawEmbellishment is the only
 * public entry; it picks the overlay from a fill-style code and passes to one of two private
 * painters. Each painter checks the rectangle is big enough, saves the graphics state, moves the
 * origin to the rectangle's centre, draws, and restores the state in a finally block.
 */
using System;
using Garvelin.Components.Common;
using Garvelin.Desktop.Controls;
using Garvelin.OSX.Graphics;
using CoreGraphics;

namespace Garvelin.iOS.UI
{
    public class EmbellishmentRenderer
    {
        /// <summary>
        /// Codes 105, 106 and 111 give the three contamination shapes and 108 gives the NFA label;
        /// any other value draws nothing but still clears the dash.
        /// </summary>
        public static void DrawEmbellishment(CGContext context, CGRect rect, int fillstyle)
        {
            // Clears any dash pattern before drawing, outside the saved state, so the context
            // stays undashed after the call returns.
            context.SetLineDash(0, ((nfloat[])null));

            switch (fillstyle)
            {
                case 105:
                    {
                        DrawContaminationSymbol(context, rect, ContaminationType.Biological);
                        break;
                    }

                case 106:
                    {
                        DrawContaminationSymbol(context, rect, ContaminationType.Chemical);
                        break;
                    }

                case 111:
                    {
                        DrawContaminationSymbol(context, rect, ContaminationType.Radiation);
                        break;
                    }

                case 108:
                    {
                        DrawNoFireAreaLabel(context, rect);
                        break;
                    }
            }
        }

        /// <summary>
        /// Draws only when the 24-point bold "NFA" is under half the rectangle's width and height.
        /// A 40x20 text therefore needs a rectangle wider than 80 and taller than 40.
        /// </summary>
        private static void DrawNoFireAreaLabel(CGContext context, CGRect rect)
        {
            var textRect = CoreGraphicsHelper.MeasureBoldString(context, 24, "NFA");
            if (textRect.Width < rect.Width / 2 && textRect.Height < rect.Height / 2)
            {
                context.SaveState();
                try
                {
                    context.TranslateCTM(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                    // Removes any fill pattern so the plain colours set below are used.
                    context.SetFillPattern(null, ((nfloat[])null));
                    var r = textRect;
                    // Centres the text box on the new origin and pads it by 5 on every side. A
                    // 40x20 box becomes 50x30 starting at (-25,-15).
                    r.Offset(-r.Width / 2, -r.Height / 2);
                    r.Inflate(5, 5);
                    // A light grey, nearly opaque backing is drawn first so the black text stays
                    // readable over the filled area.
                    context.SetFillColor(0.8f, 0.8f, 0.8f, 0.9f);
                    context.FillRect(r);
                    context.SetFillColor(0.0f, 0.0f, 0.0f, 1.0f);
                    using (new CoreGraphicsTextTransform(context, textRect.Height))
                    {
                        // The start point is half the measured size back from the centre, so the
                        // text lands centred on the backing box.
                        CoreGraphicsHelper.DrawBoldString(context, 24, new CGPoint(-textRect.Width / 2, -textRect.Height / 2), "NFA");
                    }
                }
                finally
                {
                    context.RestoreState();
                }
            }
        }

        /// <summary>
        /// Draws nothing when the rectangle is under 100 on either side. The shapes reach from 0 up
        /// to -70 around the centre, so smaller rectangles are skipped. The stroke colour is not
        /// set here, so the outline uses whatever colour the context already holds.
        /// </summary>
        private static void DrawContaminationSymbol(CGContext ctx, CGRect rect, ContaminationType contamination)
        {
            if (rect.Width < 100 || rect.Height < 100)
            {
                return;
            }
            ctx.SaveState();
            try
            {
                ctx.TranslateCTM(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
                ctx.SetLineWidth(1);
                ctx.SetFillPattern(null, ((nfloat[])null));
                ctx.SetFillColor(1.0f, 0.9f, 0.0f, 0.9f);
                using (var path = new CGPath())
                {
                    switch (contamination)
                    {
                        case ContaminationType.Biological:
                            {
                                path.MoveToPoint(-25, 0);
                                path.AddLineToPoint(-10, -30);
                                path.AddLineToPoint(-10, -70);
                                path.AddLineToPoint(10, -70);
                                path.AddLineToPoint(10, -30);
                                path.AddLineToPoint(25, 0);
                                path.AddLineToPoint(-25, 0);
                                // The path is added a second time because filling consumes the
                                // context's current path, and the same outline is then stroked.
                                ctx.AddPath(path);
                                ctx.FillPath();
                                ctx.AddPath(path);
                                ctx.StrokePath();

                                // The measurement is used only for its height, which the text
                                // transform needs. The letter is drawn at a fixed point just above
                                // the centre.
                                var textRect = CoreGraphicsHelper.MeasureBoldString(ctx, 16, "B");
                                ctx.SetFillColor(0.0f, 0.0f, 0.0f, 1.0f);
                                using (new CoreGraphicsTextTransform(ctx, textRect.Height))
                                {
                                    CoreGraphicsHelper.DrawBoldString(ctx, 16, new CGPoint(-5, -25), "B");
                                }
                                break;
                            }

                        case ContaminationType.Chemical:
                            {
                                // The arc starts an empty path at its own start point, and the
                                // later lines reach the top of the neck. The fill closes the shape
                                // implicitly, but the stroke leaves the last edge open.
                                path.AddArc(0, -20, 20, (nfloat)CalculationService.ToRadians(-120f), (nfloat)CalculationService.ToRadians(-60f), true);
                                path.AddLineToPoint(10, -70);
                                path.AddLineToPoint(-10, -70);
                                path.AddLineToPoint(-10, -35);
                                ctx.AddPath(path);
                                ctx.FillPath();
                                ctx.AddPath(path);
                                ctx.StrokePath();

                                var textRect = CoreGraphicsHelper.MeasureBoldString(ctx, 16, "C");
                                ctx.SetFillColor(0.0f, 0.0f, 0.0f, 1.0f);
                                using (new CoreGraphicsTextTransform(ctx, textRect.Height))
                                {
                                    CoreGraphicsHelper.DrawBoldString(ctx, 16, new CGPoint(-5, -25), "C");
                                }
                                break;
                            }

                        case ContaminationType.Radiation:
                            {
                                // The 20x40 stem sits on the centre line, and a 25-radius half
                                // circle caps its top at y = -40.
                                path.AddRect(new CGRect(-10, -40, 20, 40));
                                path.AddArc(0, -40, 25, (nfloat)CalculationService.ToRadians(-180f), (nfloat)CalculationService.ToRadians(0f), false);
                                // The line back to the half circle's start closes the cap so it
                                // fills as one solid piece.
                                path.AddLineToPoint(-25, -40);
                                ctx.AddPath(path);
                                ctx.FillPath();
                                ctx.AddPath(path);
                                ctx.StrokePath();

                                var textRect = CoreGraphicsHelper.MeasureBoldString(ctx, 16, "N");
                                ctx.SetFillColor(0.0f, 0.0f, 0.0f, 1.0f);
                                using (new CoreGraphicsTextTransform(ctx, textRect.Height))
                                {
                                    CoreGraphicsHelper.DrawBoldString(ctx, 16, new CGPoint(-5, -25), "N");
                                }
                                break;
                            }
                    }
                }
            }
            finally
            {
                ctx.RestoreState();
            }
        }

        /// <summary>
        /// Picks which outline and letter DrawContaminationSymbol draws.
        /// </summary>
        enum ContaminationType
        {
            Biological,
            Chemical,
            Radiation
        }
    }
}
