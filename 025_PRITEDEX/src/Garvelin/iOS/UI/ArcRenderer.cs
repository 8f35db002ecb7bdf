/*
 * Draws an arc or pie sector onto a SituationalAwarenessRenderer's graphics context, using
 * settings fixed at construction. Draw can first fill the sector with a pattern. It then draws
 * either a plain arc or, for line types 10 and above, a patterned line that AwesLineRenderer2
 * draws through points from CalculatePointsAlongArc. It can also add the two radii. Paths are
 * added to the shared context and stroked together at the end, so the fill has to come first,
 * before its FillPath consumes the current path.
 */
using System;
using System.Collections.Generic;
using CoreGraphics;

namespace Garvelin.iOS.UI
{
    public class ArcRenderer
    {
        /// <summary>
        /// Values below 10 give a plain arc; 10 and above go through AwesLineRenderer2, and 22 and
        /// 27 also stroke the underlying arc.
        /// </summary>
        private int _lineType;
        private nfloat _lineWidth;
        /// <summary>
        /// A value of 1 skips the fill; any other value is passed to SetFillPattern2 as the
        /// pattern.
        /// </summary>
        private int _fillType;
        private bool _showRadii;

        /// <summary>
        /// Passed unchanged to AwesLineRenderer2 together with the line type.
        /// </summary>
        private int _echelon;

        #region Constructor

        public ArcRenderer(int lineType, nfloat lineWidth, int fillType, int echelon, bool showRadii)
        {
            _lineType = lineType;
            _lineWidth = lineWidth;
            _fillType = fillType;
            _showRadii = showRadii;
            _echelon = echelon;
        }

        #endregion

        #region Drawing

        public void Draw(SituationalAwarenessRenderer renderer, CGPoint ptCentre, nfloat radius, nfloat startAngle, nfloat endAngle, Garvelin.Core.OrbatColour lineColour, Garvelin.Core.OrbatColour fillColour)
        {
            renderer.Context.SetStrokeColor(lineColour.R, lineColour.G, lineColour.B, 1);

            renderer.Context.SetLineWidth(_lineWidth);

            // The fill is done before any stroke path is added, because FillPath consumes the
            // context's current path. The using block disposes the CGPath after AddPath has given
            // it to the context.
            if (_fillType != 1)
            {
                using (CGPath fillPath = GetFillPath(ptCentre, radius, startAngle, endAngle))
                {
                    renderer.SetFillPattern2(renderer.Context, _fillType, fillColour, new CGRect(0, 0, 10, 10));
                    renderer.Context.AddPath(fillPath);
                    renderer.Context.FillPath();
                }
            }

            if (_lineType < 10)
            {
                renderer.Context.AddArc(ptCentre.X, ptCentre.Y, radius, startAngle, endAngle, true);
            }
            else
            {
                // Work out echelons
                float circ = (float)Math.PI * (float)radius * 2.0f;
                // The arc is drawn clockwise from startAngle down to endAngle, a full turn added
                // when the end lies above the start; the echelon points follow the same span. For
                // example, 0 to -π/2 gives 0.25 of the circumference, and -7π/4 to -π/4 too.
                float sweep = (float)((double)startAngle - (double)endAngle);
                if (sweep < 0)
                {
                    sweep += (float)(Math.PI * 2.0f);
                }
                float arcPercentage = sweep / ((float)(Math.PI * 2.0f));

                float arcLength = circ * arcPercentage;

                AwesLineRenderer2 lineRenderer = new AwesLineRenderer2(renderer.CoordinateConvertor, _lineType, _echelon, 0);

                // Count is the number of whole renderer-width segments that fit along the arc. For
                // example, radius 100 and a sweep of π/2 give an arc length of about 157, so a
                // Width of 20 gives 7.
                int count = (int)(arcLength / lineRenderer.Width);


                // With two or fewer segments, a plain arc is added instead and stroked at the end.
                if (count > 2)
                {
                    // Generate points
                    List<CGPoint> points = CalculatePointsAlongArc(ptCentre, radius, startAngle, startAngle - sweep, count);

                    // For these two types, the arc is stroked here straight away and ShowWireLine
                    // is turned off before the renderer draws along the points.
                    if (_lineType == 22 || _lineType == 27)
                    {
                        lineRenderer.ShowWireLine = false;

                        // Draw the arc itself
                        renderer.Context.AddArc(ptCentre.X, ptCentre.Y, radius, startAngle, endAngle, true);
                        renderer.Context.StrokePath();
                    }

                    lineRenderer.Draw(renderer.Context, points, lineColour, true, false);
                }
                else
                {
                    renderer.Context.AddArc(ptCentre.X, ptCentre.Y, radius, startAngle, endAngle, true);
                }

            }


            // The radii go from the start point to the centre and on to the end point, and they
            // are stroked with any pending arc below.
            if (_showRadii == true)
            {
                CGPoint pt1 = new CGPoint(ptCentre.X + (Math.Cos(startAngle) * radius), ptCentre.Y + (Math.Sin(startAngle) * radius));
                renderer.Context.MoveTo(pt1.X, pt1.Y);
                renderer.Context.AddLineToPoint(ptCentre.X, ptCentre.Y);
                CGPoint pt2 = new CGPoint(ptCentre.X + (Math.Cos(endAngle) * radius), ptCentre.Y + (Math.Sin(endAngle) * radius));
                renderer.Context.AddLineToPoint(pt2.X, pt2.Y);
            }

            // Strokes whatever is still pending: the plain arc, the radii, or nothing once the
            // patterned renderer has drawn the line.
            renderer.Context.StrokePath();

        }

        /// <summary>
        /// Builds a closed sector: centre to start point, along the arc in the same direction Draw
        /// uses, then through the end point back to the centre. The caller owns and disposes the
        /// path.
        /// </summary>
        private CGPath GetFillPath(CGPoint ptCentre, nfloat radius, nfloat startAngle, nfloat endAngle)
        {
            CGPath path = new CGPath();
            CGPoint pt1 = new CGPoint(ptCentre.X + (Math.Cos(startAngle) * radius), ptCentre.Y + (Math.Sin(startAngle) * radius));
            path.MoveToPoint(ptCentre.X, ptCentre.Y);
            path.AddLineToPoint(pt1.X, pt1.Y);

            path.AddArc(ptCentre.X, ptCentre.Y, radius, startAngle, endAngle, true);

            CGPoint pt2 = new CGPoint(ptCentre.X + (Math.Cos(endAngle) * radius), ptCentre.Y + (Math.Sin(endAngle) * radius));
            path.AddLineToPoint(pt2.X, pt2.Y);
            path.AddLineToPoint(ptCentre.X, ptCentre.Y);

            return path;
        }

        private List<CGPoint> CalculatePointsAlongArc(CGPoint ptCentre, nfloat radius, nfloat startAngle, nfloat endAngle, int count)
        {
            List<CGPoint> points = new List<CGPoint>();

            // Points are calculated from end to start. This corrects the direction for the line rendering engine via LINE_REFLECT_HORIZONTAL

            nfloat offset = (endAngle - startAngle) / count;


            // Draw passes endAngle as startAngle minus sweep, so offset is -sweep/count and the
            // angles climb from endAngle back to startAngle, giving count + 1 points. For start 0,
            // sweep π/2 and count 4, they are -π/2, -3π/8, -π/4, -π/8 and 0.
            for (int i = 0; i <= count; i++)
            {
                nfloat angle = endAngle - (offset * i);
                points.Add(new CGPoint(ptCentre.X + (Math.Cos(angle) * radius), ptCentre.Y + (Math.Sin(angle) * radius)));
            }

            return points;
        }



        #endregion
    }
}
