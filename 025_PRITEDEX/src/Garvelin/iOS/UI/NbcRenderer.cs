/*
 * Renders the situational data's NBC missions onto the renderer's context as tinted polygons with
 * a centre cross and an optional id label. Missions are read from the OrbatManager singleton and
 * filtered by status, visibility and whether their screen bounds meet the renderer's draw
 * rectangle. Each one is drawn inside a saved graphics state that is restored in a finally block,
 * so colours, dash and line width do not leak between missions.
 */
using System;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.Desktop.Controls;
using Garvelin.OSX.Graphics;
using CoreGraphics;

namespace Garvelin.iOS.UI
{
    public class NbcRenderer
    {
        public static void DrawNbcMissions(SituationalAwarenessRenderer renderer)
        {
            //Draw the Nbc Missions
            var nbcs = Garvelin.Core.OrbatManager.Instance.SituationalData.NbcMissions.Data;

            // When the NBC filter is off, no missions are drawn at all.
            if (OrbatManager.Instance.Filter.NbcFilter)
            {
                // The loop runs over a copy, so later changes to the mission list do not disturb
                // it.
                foreach (var nbc in nbcs.ToList())
                {
                    if (nbc.Status == (int)ENbcStatus.Deleted && !OrbatManager.Instance.Filter.NbcDeleted) continue; //If it's deleted and we shouldn't show deleted's continue
                    if (nbc.Status == (int)ENbcStatus.Incoming && !OrbatManager.Instance.Filter.NbcPlanned) continue; //If it's planned and we shouldn't show planned continue
                    if (nbc.Status == (int)ENbcStatus.Active && !OrbatManager.Instance.Filter.NbcActive) continue; //If it's active and we shouldn't show active continue
                    if (nbc.Status == (int)ENbcStatus.Completed && !OrbatManager.Instance.Filter.NbcCompleted) continue; //if it's completed and we shouldn't show completed continue

                    if (!nbc.Visible) continue;

                    // Longitude is negated here and for every vertex below, so the centre point
                    // and the outline use the same convention.
                    var location = new Garvelin.Components.Common.Location(nbc.Lat, -nbc.Lon, 0);
                    var colour = OrbatManager.Instance.GetColour(nbc.Colour);
                    var boundingBox = (CGRect)nbc.GetBoundingRect();

                    // Missions whose screen bounds miss the draw rectangle are skipped before any
                    // drawing state is touched.
                    CGRect screenRect = renderer.ScreenRectfromWorldRect(boundingBox);
                    if (renderer.DrawRect.IntersectsWith(screenRect))
                    {
                        renderer.Context.SaveState();
                        try
                        {
                            CGPoint point = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(location);

                            // The area uses the mission colour at 0.4 alpha, and the border and
                            // cross use it at 0.9 alpha.
                            renderer.Context.SetFillColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, 0.4f);
                            renderer.Context.SetStrokeColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, 0.9f);

                            renderer.Context.SetLineWidth(3);

                            using (var path = new CGPath())
                            {
                                bool isFirst = true;
                                var first = CGPoint.Empty;
                                // The first vertex gets both a move and a line, which adds a
                                // zero-length segment. The line after the loop joins the last
                                // vertex back to it.
                                foreach (var v in nbc.Verticies)
                                {
                                    var plot = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(new Garvelin.Components.Common.Location(v.Lat, -v.Lon, 0));
                                    if (isFirst)
                                    {
                                        isFirst = false;
                                        path.MoveToPoint(plot.X, plot.Y);
                                        first = plot;
                                    }
                                    path.AddLineToPoint(plot.X, plot.Y);
                                }
                                path.AddLineToPoint(first.X, first.Y);

                                renderer.Context.AddPath(path);
                                renderer.Context.FillPath();
                                // Incoming missions get a 10-on, 10-off dashed border. Every other
                                // status gets a solid border.
                                if (nbc.Status == (int)ENbcStatus.Incoming)
                                {
                                    renderer.Context.SetLineDash(0, new nfloat[] { 10, 10 });
                                }
                                else
                                {
                                    renderer.Context.SetLineDash(0, ((nfloat[])null));
                                }
                                renderer.Context.AddPath(path);
                                renderer.Context.StrokePath();

                                // The dash is reset so the centre cross is always solid.
                                renderer.Context.SetLineDash(0, ((nfloat[])null));

                                // The cross spans 40 units in total, 20 each side of the mission's
                                // centre point.
                                int threatSize = 40 / 2;
                                renderer.Context.MoveTo(point.X - threatSize, point.Y);
                                renderer.Context.AddLineToPoint(point.X + threatSize, point.Y);
                                renderer.Context.MoveTo(point.X, point.Y - threatSize);
                                renderer.Context.AddLineToPoint(point.X, point.Y + threatSize);
                                renderer.Context.StrokePath();
                            }

                            if (renderer.ShowLabels)
                            {
                                // The id is drawn in the mission colour, 10 right of and 10 above
                                // the centre point, so it clears the cross lines.
                                CoreGraphicsHelper.DrawString(renderer.Context, renderer.Font, new CGColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B), new CGPoint(point.X + 10, point.Y - 10), nbc.CloudId.ToString()
                                );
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
}
