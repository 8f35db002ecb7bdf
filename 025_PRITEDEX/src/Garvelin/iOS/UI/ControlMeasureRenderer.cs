/*
 * Draws the control measures held in OrbatManager's situational data onto the renderer's
 * CoreGraphics context. DrawControlMeasures projects each unfiltered measure's vertices to canvas
 * points and culls the measure against the renderer's DrawRect. It then picks a shape routine from
 * measure.Command: arrow, arc, circle, ellipse, line or closed polygon, rectangle, symbol icon or
 * text. Each routine runs inside a SaveState/RestoreState pair opened by the caller, and most open
 * a nested pair before translating or rotating the CTM, so no transform carries over to the next
 * measure. FixupLineType rewrites a measure's FillType and LineType before its outline is stroked,
 * and callers read those fields afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.OSX.Graphics;
using CoreGraphics;
using CoreText;
using UIKit;

namespace Garvelin.iOS.UI
{
    /// <summary>
    /// Holds only static members, with no state of its own; everything it draws with comes from
    /// OrbatManager.Instance and the renderer passed in.
    /// </summary>
    public class ControlMeasureRenderer
    {
        /// <summary>
        /// Nothing is drawn unless the global ControlMeasureFilter flag is set. The renderer
        /// supplies the context, the coordinate convertor and the visible DrawRect used for
        /// culling.
        /// </summary>
        public static void DrawControlMeasures(SituationalAwarenessRenderer renderer)
        {
            if (OrbatManager.Instance.Filter.ControlMeasureFilter)
            {
                // ToList takes a snapshot, so the loop walks a separate list rather than the live
                // Data sequence while drawing.
                List<ControlMeasure> measures = OrbatManager.Instance.SituationalData.ControlMeasures.Data.ToList();
                foreach (ControlMeasure measure in measures)
                {
                    // A fresh list for each measure: RenderLine appends to it for closed shapes,
                    // so it must not be shared between measures.
                    List<CGPoint> points = new List<CGPoint>();
                    if (!measure.Filtered)
                    {
                        // The colour is looked up once per measure and handed to whichever routine
                        // is chosen below.
                        OrbatColour colour = OrbatManager.Instance.GetColour(measure.Colour);

                        foreach (Vertex vertex in measure.Verticies)
                        {
                            // Longitude is negated before projection; the arc, circle, rectangle
                            // and ellipse routines negate it the same way when they rebuild the
                            // centre from Verticies[0].
                            points.Add((CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Location(vertex.Lat, - vertex.Lon)));
                        }
                        // The culling box comes from the measure's own world bounds, not from the
                        // projected points. A measure whose screen box misses DrawRect is skipped
                        // entirely.
                        CGRect worldRect =(CGRect)measure.GetBoundingRect();
                        CGRect screenRect = renderer.ScreenRectfromWorldRect(worldRect);

                        if (renderer.DrawRect.IntersectsWith(screenRect))
                        {
                            // The finally block restores this state even when a branch leaves
                            // through continue, so the dash pattern and anything a routine sets
                            // outside its own SaveState are undone before the next measure.
                            renderer.Context.SaveState();
                            try
                            {
                                // The dash follows LineType; the third argument is true only when
                                // Status is 0.
                                AwesLineRenderer2.SetLineDashForSimpleType(renderer.Context, measure.LineType, measure.Status == 0);
                                // Command 1 or 2 is an arrow, 3 an arc, 4/12 a circle, 5/13 an
                                // ellipse, 6/7/14/15/16 a line, 8/17 a rectangle, 9 a symbol and
                                // 10 text. Any other value draws nothing but still passes through
                                // save and restore.
                                if (measure.Command == 1 | measure.Command == 2)
                                {
                                    ControlMeasureRenderer.RenderArrow(renderer, measure, colour, points, screenRect, measure.Command == 2);
                                    continue;
                                }
                                if (measure.Command == 3)
                                {
                                    ControlMeasureRenderer.RenderArc(renderer, measure, colour, points);
                                    continue;
                                }
                                if (measure.Command == 4 | measure.Command == 12)
                                {
                                    ControlMeasureRenderer.RenderCircle(renderer, measure, colour, points);
                                    continue;
                                }
                                if (measure.Command == 5 | measure.Command == 13)
                                {
                                    ControlMeasureRenderer.RenderEllipse(renderer, measure, colour, points);
                                    continue;
                                }
                                if (measure.Command == 6 | measure.Command == 14 | measure.Command == 15 | measure.Command == 7 | measure.Command == 16)
                                {
                                    ControlMeasureRenderer.RenderLine(renderer, measure, colour, points, screenRect);
                                    continue;
                                }
                                if (measure.Command == 8 | measure.Command == 17)
                                {
                                    ControlMeasureRenderer.RenderRectangle(renderer, measure, colour, points);
                                    continue;
                                }
                                if (measure.Command == 9)
                                {
                                    ControlMeasureRenderer.RenderSymbol(renderer, measure, points);
                                    continue;
                                }
                                if (measure.Command == 10)
                                {
                                    ControlMeasureRenderer.RenderText(renderer, measure, colour, points);
                                    continue;
                                }
                            }
                            finally
                            {
                                renderer.Context.RestoreState();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Strokes the vertex list as an arrow through AwesLineRenderer2. The line type is 1001
        /// when bigArrow is set (Command 2) and 1000 otherwise, with echelon 0 and the measure's
        /// LineBuffer. Stroke alpha is fixed at 0.9 whatever the colour.
        /// </summary>
        static void RenderArrow(SituationalAwarenessRenderer renderer, ControlMeasure measure, OrbatColour colour, List<CGPoint> points, CGRect bounds, bool bigArrow)
        {
            renderer.Context.SetLineWidth(measure.LineWidth);
            renderer.Context.SetStrokeColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.9f);

            int lineType = bigArrow == true ? 1001 : 1000;

            AwesLineRenderer2 lineRenderer = new AwesLineRenderer2(renderer.CoordinateConvertor, lineType, 0, measure.LineBuffer);
            lineRenderer.Draw(renderer.Context, points, colour, false, false);
            // StrokePath paints the path left by Draw with the width and colour set above.
            renderer.Context.StrokePath();
        }

        /// <summary>
        /// Open lines (6, 14, 15) go straight to the outline stroke. Closed shapes (7, 16) are
        /// first closed, filled with the measure's fill pattern and may gain an echelon mark;
        /// Command 16 also adds an embellishment over bounds. points must hold at least one vertex,
        /// because points[0] is read unconditionally.
        /// </summary>
        static void RenderLine(SituationalAwarenessRenderer renderer, ControlMeasure measure, OrbatColour colour, List<CGPoint> points, CGRect bounds)
        {

            renderer.Context.SetLineWidth(measure.LineWidth);
            renderer.Context.SetStrokeColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.9f);

            bool requiresEchelon = false;
            CGPoint echelonPoint = points[0];
            if (measure.Command == 7 | measure.Command == 16)
            {
                // Appending the first vertex closes the ring, and since the same list goes to
                // lineRenderer.Draw, the stroked outline is closed too. The loop then starts with
                // a zero-length segment from points[0] to itself.
                points.Add(points[0]);
                renderer.Context.MoveTo(points[0].X, points[0].Y);
                foreach (CGPoint p in points)
                {
                    renderer.Context.AddLineToPoint(p.X, p.Y);
                    // echelonPoint ends as the vertex with the largest Y. The echelon mark is centred
                    // there.
                    if (p.Y > echelonPoint.Y)
                    {
                        echelonPoint = p;
                    }
                }
                // Must run before the AwesLineRenderer2 below is built, because it may rewrite
                // measure.LineType, which that constructor reads.
                requiresEchelon = FixupLineType(measure);
                // The fill pattern is set inside a nested state so that it is no longer in effect
                // for the stroke and echelon that follow.
                renderer.Context.SaveState();
                try
                {
                    OrbatColour fillColor = OrbatManager.Instance.GetColour(measure.FillColour);
                    renderer.SetFillPattern2(renderer.Context, measure.FillType, fillColor, bounds);
                    // FillPath consumes the current path. The outline is therefore rebuilt by
                    // lineRenderer.Draw before the stroke.
                    renderer.Context.FillPath();
                }
                finally
                {
                    renderer.Context.RestoreState();
                }
            }

            // LineType here is the value as possibly rewritten by FixupLineType.
            AwesLineRenderer2 lineRenderer = new AwesLineRenderer2(renderer.CoordinateConvertor, measure.LineType, measure.Echelon, measure.LineBuffer);
            lineRenderer.Draw(renderer.Context, points, colour, false, false);
            if (requiresEchelon)
            {
                // Reached only for closed shapes whose FillType is 100 or 101.
                EchelonRenderer echelonRendererForType = EchelonRenderer.GetEchelonRendererForType(measure.Echelon);
                echelonRendererForType.DrawCentered(renderer.Context, echelonPoint, colour);
            }

            renderer.Context.StrokePath();

            if (measure.Command == 16)
            {
                // Drawn after the stroke, over the whole bounds rectangle, using FillType as left
                // by FixupLineType.
                EmbellishmentRenderer.DrawEmbellishment(renderer.Context, bounds, measure.FillType);
            }
        }

        /// <summary>
        /// Returns the area-weighted centroid of the polygon formed by the first count nodes,
        /// closing the ring from the last node back to the first. count must be at least 1 and no
        /// larger than nodes.Length. A polygon with zero area, such as collinear points, returns
        /// PointF.Empty, which is (0,0). Clockwise and anticlockwise orderings give the same point,
        /// because the sign of the area cancels in the division.
        /// </summary>
        public static global::System.Drawing.PointF GetCentroid(global::System.Drawing.PointF[] nodes, int count)
        {
            float x = 0f;
            float y = 0f;
            float crossSum = 0f;
            float cross;
            global::System.Drawing.PointF node;
            // Starting from the last node makes the first iteration handle the closing edge from
            // node count-1 to node 0.
            global::System.Drawing.PointF previousNode = nodes[count - 1];
            for (int i = 0; i < count; i++)
            {
                node = nodes[i];
                cross = (node.Y * previousNode.X) - (node.X * previousNode.Y);
                crossSum += cross;
                x += (node.X + previousNode.X) * cross;
                y += (node.Y + previousNode.Y) * cross;
                previousNode = node;
            }
            // The summed cross products equal twice the signed area, so crossSum becomes 6A. For the
            // unit square (0,0),(1,0),(1,1),(0,1), crossSum is 6 and the sums give x = 3 and y = 3, so
            // the result is (0.5, 0.5).
            crossSum *= 3.0f;
            if (crossSum != 0f)
            {
                return new global::System.Drawing.PointF(x /= crossSum, y /= crossSum);
            }
            return global::System.Drawing.PointF.Empty;
        }

        /// <summary>
        /// Maps some FillType values to a line style by rewriting the measure's own fields, and
        /// reports whether an echelon mark is needed. 100 keeps both fields and returns true; 101
        /// sets LineType 102 and returns true; 107 becomes FillType 1 with LineType 16; 109 becomes
        /// FillType 1 with LineType 14; 110 and 112 become FillType 5 with LineType 14. Any other
        /// value changes nothing and returns false, as do the rewritten values, for example 1 after
        /// 107.
        /// </summary>
        static bool FixupLineType(ControlMeasure measure)
        {
            bool requiresEchelon = false;

            if (measure.FillType == 100)
            {
                requiresEchelon = true;
            }
            else if (measure.FillType == 101)
            {
                measure.LineType = 102;
                requiresEchelon = true;
            }
            else if (measure.FillType == 107)
            {
                measure.FillType = 1;
                measure.LineType = 16;
            }
            else if (measure.FillType == 109)
            {
                measure.FillType = 1;
                measure.LineType = 14;
            }
            else if (measure.FillType == 110 || measure.FillType == 112)
            {
                measure.FillType = 5;
                measure.LineType = 14;
            }
            return requiresEchelon;
        }

        /// <summary>
        /// Draws only when PointCount is 3; any other count draws nothing. The centre is
        /// Verticies[0] and the on-screen radius is half the projected width of the bounds for
        /// Extension.Radius. Start and end angles arrive in mils, are wrapped by NormaliseAngle,
        /// converted to radians and negated like the other shapes' rotations.
        /// </summary>
        static void RenderArc(SituationalAwarenessRenderer renderer, ControlMeasure measure, OrbatColour colour, List<CGPoint> points)
        {
            if (measure.PointCount == 3)
            {
                Location location = new Location(measure.Verticies[0].Lat, -measure.Verticies[0].Lon);
                // GetLocationBounds gives a world box around the centre; projecting its top-left
                // and bottom-right corners gives the canvas size.
                CGRect bounds = renderer.GetLocationBounds(location, measure.Extension.Radius);
                CGPoint p1 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Location(bounds.Top, bounds.Left));
                CGPoint p2 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Location(bounds.Bottom, bounds.Right));
                CGRect rect = new CGRect(p1, new CGSize(p2.X - p1.X, p2.Y - p1.Y));
                float startAngle = -CalculationService.MilsToRadians(ControlMeasureRenderer.NormaliseAngle(measure.Extension.StartAngle));
                float endAngle = -CalculationService.MilsToRadians(ControlMeasureRenderer.NormaliseAngle(measure.Extension.EndAngle));
                OrbatColour fillColor = OrbatManager.Instance.GetColour(measure.FillColour);
                OrbatColour lineColour = OrbatManager.Instance.GetColour(measure.Colour);
                ArcRenderer arcRenderer = new ArcRenderer(measure.LineType, measure.LineWidth, measure.FillType, measure.Echelon, measure.Extension.ShowRadii == 1);
                arcRenderer.Draw(renderer, points[0], rect.Width / 2, (nfloat)startAngle, (nfloat)endAngle, lineColour, fillColor);
                if (renderer.ShowLabels)
                {
                    // The PlanId label is offset by +10 in X and -10 in Y from the centre so that
                    // it does not sit on the centre point.
                    CoreGraphicsHelper.DrawString(renderer.Context, renderer.Font, new CGColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B), new CGPoint(points[0].X + 10.0f, points[0].Y - 10.0f), measure.PlanId.ToString());
                }
            }
        }

        /// <summary>
        /// Wraps a mil angle into 0 to 6399. C#'s % keeps the sign of the dividend, so negatives
        /// need the extra 6400: -100 % 6400 is -100, which becomes 6300, while 6500 gives 100.
        /// </summary>
        static int NormaliseAngle(int angleInMills)
        {
            int normalised = angleInMills % 6400;
            if (normalised < 0)
            {
                normalised += 6400;
            }
            return normalised;
        }

        /// <summary>
        /// Draws a circle of Extension.Radius around Verticies[0]. The CTM is moved to the
        /// projected centre p3 and the rect is built around the origin, so CircleRenderer and the
        /// PlanId label drawn at (0,0) are both placed relative to the centre.
        /// </summary>
        static void RenderCircle(SituationalAwarenessRenderer renderer, ControlMeasure measure, OrbatColour colour, List<CGPoint> points)
        {
            Location location = new Location(measure.Verticies[0].Lat, -measure.Verticies[0].Lon);
            CGRect bounds = renderer.GetLocationBounds(location, measure.Extension.Radius);
            CGPoint p1 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Location(bounds.Top, bounds.Left));
            CGPoint p2 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Location(bounds.Bottom, bounds.Right));
            CGPoint p3 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(location);
            CGSize size = new CGSize(p2.X - p1.X, p2.Y - p1.Y);
            renderer.Context.SaveState();
            try
            {
                renderer.Context.TranslateCTM(p3.X, p3.Y);

                // The size repeats p2 - p1, the same values as size; an origin at minus half of
                // each centres the rect on (0,0).
                CGRect rect = new CGRect(new CGPoint(-size.Width / 2, -size.Height / 2), new CGSize(p2.X - p1.X, p2.Y - p1.Y));
                OrbatColour fillColor = OrbatManager.Instance.GetColour(measure.FillColour);
                OrbatColour lineColour = OrbatManager.Instance.GetColour(measure.Colour);

                // The last argument is true only when Status is 0, matching the dash choice made
                // by the caller.
                CircleRenderer circleRenderer = new CircleRenderer(measure.LineType, measure.LineWidth, measure.FillType, measure.Echelon, measure.Status == 0);
                circleRenderer.Draw(renderer, rect, lineColour, fillColor);

                if (renderer.ShowLabels)
                {
                    CoreGraphicsHelper.DrawString(renderer.Context, renderer.Font, new CGColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B), new CGPoint(0, 0), measure.PlanId.ToString());
                }
            }
            finally
            {
                renderer.Context.RestoreState();
            }
        }

        /// <summary>
        /// Draws the echelon mark at the middle of rect's top edge after rotating by angle radians
        /// about rect's centre. The mark is skipped unless rect is wider than 1.5 times its frame:
        /// with a 20-unit frame, rect must be wider than 30.
        /// </summary>
        static void AddEchelon(CGContext context, CGRect rect, int echelon, OrbatColour colour, float angle = 0)
        {
            EchelonRenderer renderer = EchelonRenderer.GetEchelonRendererForType(echelon);

            if (rect.Width > renderer.Frame.Width * 1.5)
            {
                context.SaveState();
                try
                {
                    context.TranslateCTM(rect.Left + (rect.Width / 2), rect.Top + (rect.Height / 2));
                    context.RotateCTM((nfloat)angle);
                    // After the translate and rotate, (0, -Height/2) is the midpoint of the rect's
                    // top edge, so the mark turns with the shape.
                    CGPoint point = new CGPoint(0, -rect.Height / 2);
                    renderer.DrawCentered(context, point, colour);

                }
                finally
                {
                    context.RestoreState();
                }
            }
        }

        /// <summary>
        /// Draws a Length by Width rectangle centred on Verticies[0], rotated by measure.Rotation.
        /// Unlike the ellipse, the rotation is applied to the corner points rather than to the CTM.
        /// EmbellishmentRenderer and the label therefore receive the unrotated rect and the origin
        /// with no rotation in the CTM.
        /// </summary>
        static void RenderRectangle(SituationalAwarenessRenderer renderer, ControlMeasure measure, OrbatColour colour, List<CGPoint> points)
        {
            Location location = new Location(measure.Verticies[0].Lat, -measure.Verticies[0].Lon);
            CGRect bounds = renderer.GetLocationBounds(location, measure.Extension.Length, measure.Extension.Width);
            CGPoint p1 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Location(bounds.Top, bounds.Left));
            CGPoint p2 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Location(bounds.Bottom, bounds.Right));
            CGRect rect = new CGRect(p1, new CGSize(p2.X - p1.X, p2.Y - p1.Y));

            renderer.Context.SaveState();
            try
            {
                // Translate to the rect's centre, then Offset shifts rect back by the same amount,
                // leaving it centred on (0,0); GetRotatedPath and AddEchelon rely on this to
                // rotate in place. Both lines take the centre as Left + Width/2 and Bottom -
                // Height/2, so they cancel exactly.
                renderer.Context.TranslateCTM(rect.Left + (rect.Width / 2), rect.Bottom - (rect.Height / 2));
                rect.Offset(-rect.Left - (rect.Width / 2), -rect.Bottom + (rect.Height / 2));

                // Rotation is in degrees here and is negated like the other shapes: 90 gives about
                // -1.5708 radians.
                float radians = (float)(-measure.Rotation * (Math.PI / 180.0));
                OrbatColour fillColor = OrbatManager.Instance.GetColour(measure.FillColour);
                renderer.Context.SetStrokeColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.9f);
                renderer.Context.SetLineWidth((nfloat)measure.LineWidth);

                renderer.SetFillPattern2(renderer.Context, measure.FillType, fillColor, rect);

                List<CGPoint> rotatedPath = GetRotatedPath(rect, radians);

                // The path starts at the first corner and the loop visits it again first, giving a
                // zero-length opening segment; the repeated fifth point ends the ring.
                renderer.Context.MoveTo(rotatedPath[0].X, rotatedPath[0].Y);
                foreach (CGPoint point in rotatedPath)
                    renderer.Context.AddLineToPoint(point.X, point.Y);

                renderer.SetFillPattern2(renderer.Context, measure.FillType, fillColor, rect);
                renderer.Context.FillPath();
                renderer.Context.SetFillColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.9f);

                // Called after the fill, so the fill used the original FillType while the outline,
                // embellishment and echelon below use the rewritten LineType and FillType.
                bool isEchelonRequired = FixupLineType(measure);

                // The line buffer is fixed at 0 here, whereas RenderLine passes
                // measure.LineBuffer.
                AwesLineRenderer2 lineRenderer = new AwesLineRenderer2(renderer.CoordinateConvertor, measure.LineType, measure.Echelon, 0);
                lineRenderer.Draw(renderer.Context, rotatedPath, colour, false, false);
                renderer.Context.StrokePath();

                EmbellishmentRenderer.DrawEmbellishment(renderer.Context, rect, measure.FillType);

                if (isEchelonRequired)
                {
                    // radians is the same angle used for the corners, and RotateCTM applies the
                    // same rotation formula as RotatePoint, so the mark follows the rotated top
                    // edge.
                    AddEchelon(renderer.Context, rect, measure.Echelon, colour, radians);
                }

                if (renderer.ShowLabels)
                {
                    CoreGraphicsHelper.DrawString(renderer.Context, renderer.Font, new CGColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B), new CGPoint(0, 0), measure.PlanId.ToString());
                }
            }
            finally
            {
                renderer.Context.RestoreState();
            }
        }

        /// <summary>
        /// Returns the four corners rotated about (0,0), with the first corner repeated to close
        /// the ring (five points). rect must already be centred on the origin to rotate in place.
        /// cornerRect has the same corners as rect.
        /// </summary>
        static List<CGPoint> GetRotatedPath(CGRect rect, nfloat rad)
        {

            List<CGPoint> path = new List<CGPoint>();
            nfloat halfWidth = rect.Width / 2f;
            nfloat halfHeight = rect.Height / 2f;
            CGPoint point = new CGPoint(rect.Left + halfWidth, rect.Top + halfHeight);
            CGRect cornerRect = new CGRect(point.X - halfWidth, point.Y - halfHeight, halfWidth * 2f, halfHeight * 2f);
            // Corners go top-left, top-right, bottom-right, bottom-left, so consecutive points
            // form the edges.
            path.Add(RotatePoint(cornerRect.Left, cornerRect.Top, rad));
            path.Add(RotatePoint(cornerRect.Right, cornerRect.Top, rad));
            path.Add(RotatePoint(cornerRect.Right, cornerRect.Bottom, rad));
            path.Add(RotatePoint(cornerRect.Left, cornerRect.Bottom, rad));
            path.Add(path[0]);

            return path;
        }

        /// <summary>
        /// Rotates (ptX, ptY) about the origin as x cos − y sin, x sin + y cos; a quarter turn maps
        /// (1, 0) to about (0, 1). The trig runs in double and is narrowed to float, so results
        /// carry float precision.
        /// </summary>
        static CGPoint RotatePoint(nfloat ptX, nfloat ptY, nfloat radians)
        {
            return new CGPoint(ptX * (nfloat)(float)Math.Cos((double)radians) - ptY * (nfloat)(float)Math.Sin((double)radians), ptX * (nfloat)(float)Math.Sin((double)radians) + ptY * (nfloat)(float)Math.Cos((double)radians));
        }

        /// <summary>
        /// Draws an ellipse sized by Extension.MajorAxis and MinorAxis around Verticies[0]. Here
        /// the rotation goes on the CTM after translating to the centre, so CircleRenderer's
        /// axis-aligned rect and the PlanId label both turn with measure.Rotation.
        /// </summary>
        static void RenderEllipse(SituationalAwarenessRenderer renderer, ControlMeasure measure, OrbatColour colour, List<CGPoint> points)
        {
            Location location = new Location(measure.Verticies[0].Lat, -measure.Verticies[0].Lon);
            // Same negated-rotation convention as RenderRectangle, converted here by
            // CalculationService.ToRadians.
            float angle = CalculationService.ToRadians(-measure.Rotation);
            CGRect bounds = renderer.GetLocationBounds(location, measure.Extension.MajorAxis, (float)measure.Extension.MinorAxis);
            CGPoint p1 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Location(bounds.Top, bounds.Left));
            CGPoint p2 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Location(bounds.Bottom, bounds.Right));
            CGPoint p3 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(location);
            CGSize size = new CGSize(p2.X - p1.X, p2.Y - p1.Y);
            renderer.Context.SaveState();
            try
            {
                renderer.Context.TranslateCTM(p3.X, p3.Y);
                renderer.Context.RotateCTM(angle);
                CGRect rect = new CGRect(new CGPoint(-size.Width / 2, -size.Height / 2), new CGSize(p2.X - p1.X, p2.Y - p1.Y));
                OrbatColour fillColor = OrbatManager.Instance.GetColour(measure.FillColour);
                OrbatColour lineColour = OrbatManager.Instance.GetColour(measure.Colour);

                CircleRenderer circleRenderer = new CircleRenderer(measure.LineType, measure.LineWidth, measure.FillType, measure.Echelon, measure.Status == 0);
                circleRenderer.Draw(renderer, rect, lineColour, fillColor);

                if (renderer.ShowLabels)
                {
                    CoreGraphicsHelper.DrawString(renderer.Context, renderer.Font, new CGColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B), new CGPoint(0, 0), measure.PlanId.ToString());
                }
            }
            finally
            {
                renderer.Context.RestoreState();
            }
        }

        /// <summary>
        /// Draws the icon for Extension.Symbol centred on the first vertex and rotated by the
        /// negated Rotation. GetSymbolIcon receives the raw measure.Colour value, not a looked-up
        /// OrbatColour. The drawn size is the image size divided by IconScale: a 64 by 64 image
        /// with IconScale 2 fills a 32 by 32 rect starting at (-16, -16).
        /// </summary>
        static void RenderSymbol(SituationalAwarenessRenderer renderer, ControlMeasure measure, List<CGPoint> points)
        {
            float angle = CalculationService.ToRadians(-measure.Rotation);
            UIImage image = SituationalAwarenessRenderer.GetSymbolIcon(measure.Extension.Symbol, measure.Colour, renderer.ScreenScale, true);
            renderer.Context.SaveState();
            try
            {
                renderer.Context.TranslateCTM(points[0].X, points[0].Y);
                renderer.Context.RotateCTM((nfloat)angle);
                CGSize iconSize = new CGSize(image.Size.Width / renderer.IconScale, image.Size.Height / renderer.IconScale);
                image.Draw(new CGRect(-iconSize.Width / 2, -iconSize.Height / 2, iconSize.Width, iconSize.Height));
            }
            finally
            {
                renderer.Context.RestoreState();
            }
        }

        /// <summary>
        /// Draws Extension.Text centred on the first vertex, rotated by the negated Rotation, in
        /// the font chosen by FontType and FontSize. The stroke colour and width are set before
        /// SaveState, so they survive this method's RestoreState and are undone only by the
        /// caller's restore.
        /// </summary>
        static void RenderText(SituationalAwarenessRenderer renderer, ControlMeasure measure, OrbatColour colour, List<CGPoint> points)
        {
            float angle = CalculationService.ToRadians(-measure.Rotation);
            renderer.Context.SetStrokeColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.9f);
            renderer.Context.SetLineWidth(measure.LineWidth);
            renderer.Context.SaveState();

            try
            {
                renderer.Context.TranslateCTM(points[0].X, points[0].Y);
                renderer.Context.RotateCTM(angle);
                using (CTFont font = GetFontForType(measure))
                {
                    // The text is measured with the same font. Subtracting half its width and
                    // height puts its centre on the translated origin: a 40 by 12 box starts at
                    // (-20, -6).
                    CGRect bounds = CoreGraphicsHelper.MeasureString(renderer.Context, font, measure.Extension.Text);

                    // CoreGraphicsTextTransform receives the measured height and is disposed at
                    // the end of this block, before the font.
                    using (new CoreGraphicsTextTransform(renderer.Context, bounds.Height))
                    {
                        CGPoint point = new CGPoint(-bounds.Width / 2, -bounds.Height / 2);
                        CoreGraphicsHelper.DrawString(renderer.Context, font, new CGColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B), point, measure.Extension.Text);
                    }
                }
            }
            finally
            {
                renderer.Context.RestoreState();
            }
        }
        /// <summary>
        /// Maps FontType to a generic family and two flags for FontCache.GetGenericFont: 0–3 Serif,
        /// 5–7 SansSerif, 8–11 MonoSpace, 12–15 Script. Within each group the offset picks the
        /// flags: +0 neither, +1 only the first, +2 only the second, +3 both; 9, for example, is
        /// MonoSpace with only the first flag. Any value not listed, including 4 and negatives,
        /// falls to default.
        /// </summary>
        static CTFont GetFontForType(ControlMeasure measure)
        {
            CTFont result;
            switch (measure.FontType)
            {
                case 0:
                    result = FontCache.GetGenericFont("Serif", measure.FontSize, false, false);
                    break;
                case 1:
                    result = FontCache.GetGenericFont("Serif", measure.FontSize, true, false);
                    break;
                case 2:
                    result = FontCache.GetGenericFont("Serif", measure.FontSize, false, true);
                    break;
                case 3:
                    result = FontCache.GetGenericFont("Serif", measure.FontSize, true, true);
                    break;
                // The position of default among the case labels does not matter in C#; it is taken
                // only when no case matches, and gives SansSerif with neither flag, which is what
                // 4 would give in the pattern.
                default:
                    result = FontCache.GetGenericFont("SansSerif", measure.FontSize, false, false);
                    break;
                case 5:
                    result = FontCache.GetGenericFont("SansSerif", measure.FontSize, true, false);
                    break;
                case 6:
                    result = FontCache.GetGenericFont("SansSerif", measure.FontSize, false, true);
                    break;
                case 7:
                    result = FontCache.GetGenericFont("SansSerif", measure.FontSize, true, true);
                    break;
                case 8:
                    result = FontCache.GetGenericFont("MonoSpace", measure.FontSize, false, false);
                    break;
                case 9:
                    result = FontCache.GetGenericFont("MonoSpace", measure.FontSize, true, false);
                    break;
                case 10:
                    result = FontCache.GetGenericFont("MonoSpace", measure.FontSize, false, true);
                    break;
                case 11:
                    result = FontCache.GetGenericFont("MonoSpace", measure.FontSize, true, true);
                    break;
                case 12:
                    result = FontCache.GetGenericFont("Script", measure.FontSize, false, false);
                    break;
                case 13:
                    result = FontCache.GetGenericFont("Script", measure.FontSize, true, false);
                    break;
                case 14:
                    result = FontCache.GetGenericFont("Script", measure.FontSize, false, true);
                    break;
                case 15:
                    result = FontCache.GetGenericFont("Script", measure.FontSize, true, true);
                    break;
            }
            return result;
        }

    }
}
