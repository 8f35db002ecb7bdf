/*
 * Draws indirect-fire areas taken from OrbatManager's situational data onto the shared Core
 * Graphics context held by a SituationalAwarenessRenderer. Draw copies the element list and skips
 * elements hidden by the status filters or by their own Filtered flag. It converts each remaining
 * element's world bounding rect to screen space and skips elements outside the visible rect. It
 * then hands the element to DrawItem between a SaveState/RestoreState pair, so colours, line
 * widths and transforms set for one element never carry over to the next. DrawItem picks a circle,
 * a line or a rotated box from AreaType; any other type draws nothing.
 */
using System;
using Garvelin.ThunderCloud.LiveComms;
using System.Linq;
using Garvelin.Core;
using CoreGraphics;
using Garvelin.Components.Common;
using UIKit;
using Garvelin.Components.ThunderCloud.Client;
using CoreText;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Garvelin.Charts.Management;
using Garvelin.OSX.Graphics;

namespace Garvelin.iOS.UI
{
    public class IndirectFireRenderer
    {
        public IndirectFireRenderer()
        {

        }

        /// <summary>
        /// Everything used here comes from the renderer: its Context, DrawRect,
        /// CoordinateConvertor, ShowLabels and Font.
        /// </summary>
        public static void Draw(SituationalAwarenessRenderer renderer)
        {
            //Indirect Fire;
            var indirectElements = OrbatManager.Instance.SituationalData.IndirectFire.Data.ToList();

            foreach (var element in indirectElements)
            {
                // Only the Executing and Completed statuses have filter toggles; any other status
                // goes straight on to the per-element Filtered check.
                if (element.Status == (int)EIndirectFireStatus.Executing && !OrbatManager.Instance.Filter.IndirectExecuting)
                    continue;

                else if (element.Status == (int)EIndirectFireStatus.Completed && !OrbatManager.Instance.Filter.IndirectCompleted)
                    continue;

                if (element.Filtered)
                    continue;


                // Longitude is negated when building a Location here, matching
                // ScreenRectfromWorldRect, which negates the world rect's Left and Right back.
                Location locCentre = new Location(element.Lat, -element.Lon, (float)0.0);

                var colour = OrbatManager.Instance.GetColour(element.ForceColour);

                var rect = (CGRect)element.GetBoundingRect();

                // The element's bounding rect is in world coordinates, so it must be projected
                // before it can be tested against DrawRect or used as ellipse bounds.
                var screenRect = renderer.ScreenRectfromWorldRect(rect);

                if (renderer.DrawRect.IntersectsWith(screenRect))
                {
                    renderer.Context.SaveState();
                    // RestoreState runs in finally, so an exception in DrawItem still leaves the
                    // context balanced for the caller.
                    try
                    {
                        DrawItem(renderer, element, locCentre, colour, screenRect);
                    }
                    finally
                    {
                        renderer.Context.RestoreState();
                    }

                }
            }
        }

        /// <summary>
        /// bounds is the element's screen rect from Draw; only the circle branch uses it, while the
        /// line and box branches project their own geometry from locCentre.
        /// </summary>
        static void DrawItem(SituationalAwarenessRenderer renderer, IndirectFireElement element, Location locCentre, OrbatColour c, CGRect bounds)
        {
            // Draw as a circle
            if (element.AreaType == (int)EIndirectFireType.Circle)
            {
                // Fill is 40% opaque and the outline 90%, so overlapping areas and the map stay
                // visible beneath; the box branch uses the same values.
                renderer.Context.SetFillColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, (nfloat)0.4f);
                renderer.Context.SetStrokeColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, (nfloat)0.9f);
                renderer.Context.SetLineWidth((nfloat)3f);

                renderer.Context.FillEllipseInRect(bounds);
                renderer.Context.StrokeEllipseInRect(bounds);

                // The crosshair spans the full screen width and height of the circle through its
                // projected centre, which is also where the label is drawn.
                CGPoint p = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(locCentre);

                renderer.Context.MoveTo(p.X - bounds.Width / 2, p.Y);
                renderer.Context.AddLineToPoint(p.X + bounds.Width / 2, p.Y);
                renderer.Context.MoveTo(p.X, p.Y - bounds.Height / 2);
                renderer.Context.AddLineToPoint(p.X, p.Y + bounds.Height / 2);

                renderer.Context.StrokePath();

                if(renderer.ShowLabels)
                    CoreGraphicsHelper.DrawString(renderer.Context, renderer.Font, new CGColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B), p, element.DisplayId);


            }
            // Draw as a line
            else if (element.AreaType == (int)EIndirectFireType.Line)
            {
                CGPoint p = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(locCentre);

                // Orientation is in mils. The line is V1 metres long and centred on locCentre,
                // with one end V1/2 along the bearing and the other V1/2 along the opposite
                // bearing; for V1 = 1000, each end lies 500 m from the centre.
                var theta = CalculationService.MilsToDegrees(element.Orientation);
                var dis = new Distance(element.V1 / 2f, DistanceUnit.Metres);
                var l1 = CalculationService.PointAtBearingFrom(locCentre, new Bearing(theta, BearingUnit.Degrees), dis);
                var l2 = CalculationService.PointAtBearingFrom(locCentre, new Bearing(180 + theta , BearingUnit.Degrees), dis);

                CGPoint p1 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(l1);
                CGPoint p2 = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(l2);

                renderer.Context.SetStrokeColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, (nfloat)0.9f);
                renderer.Context.SetLineWidth((nfloat)3f);

                renderer.Context.MoveTo(p1.X, p1.Y);
                renderer.Context.AddLineToPoint(p2.X, p2.Y);

                renderer.Context.StrokePath();

                if (renderer.ShowLabels)
                    CoreGraphicsHelper.DrawString(renderer.Context, renderer.Font, new CGColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B), p, element.DisplayId);


            }

            // Draw as box
            else if (element.AreaType == (int)EIndirectFireType.Box)
            {
                // The corners come from the half-diagonal at the diagonal's angle; for V1 = 300
                // and V2 = 400 the angle is atan(400/300) ≈ 53.13° and the half-diagonal is 500 /
                // 2 = 250 m.
                var angle = (float)CalculationService.ToDegrees(Math.Atan(((float)element.V2 / (float)element.V1)));
                var disTL = new Distance(
                    (float)Math.Sqrt(element.V1 * element.V1 + element.V2 * element.V2) / 2,
                    DistanceUnit.Metres
                );

                // Bearings of -angle and 180 - angle give two opposite corners of the unrotated
                // box.
                var boundLocTL = CalculationService.PointAtBearingFrom(locCentre, new Bearing(-angle, BearingUnit.Degrees), disTL);


                var boundLocBR = CalculationService.PointAtBearingFrom(locCentre, new Bearing(180 - angle, BearingUnit.Degrees), disTL);

                // Only the Size of this rect is used after projection, because the next step moves
                // the rectangle so it is centred on the origin.
                var boundLocRect = new CGRect((nfloat)(-boundLocTL.Longitude),
                                  (nfloat)boundLocTL.Latitude,
                                  (nfloat)(boundLocBR.Longitude - boundLocTL.Longitude),
                                  (nfloat)(boundLocTL.Latitude - boundLocBR.Latitude));
            
                CGRect rect = renderer.ScreenRectfromWorldRect(boundLocRect);
                // Centring the rectangle on the origin makes the rotation below pivot about the
                // element's centre once the CTM is translated there.
                var offsetBounds = new CGRect(new CGPoint(-rect.Width / 2, -rect.Height / 2), rect.Size);

                CGPoint centre = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(locCentre);

                renderer.Context.SaveState();

                try
                {
                    renderer.Context.TranslateCTM(centre.X, centre.Y);

                    // Convert from mils to radians then rotate by the set amount.
                    var orientationRadians = (float)(element.Orientation * (Math.PI / 3200.0));
                    // With 3200 mils per π radians, a full turn is 6400 mils; for example 1600
                    // mils gives π/2.
                    renderer.Context.RotateCTM((nfloat)orientationRadians);

                    renderer.Context.SetFillColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, (nfloat)0.4f);
                    renderer.Context.SetStrokeColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B, (nfloat)0.9f);
                    renderer.Context.SetLineWidth((nfloat)3f);

                    renderer.Context.FillRect(offsetBounds);
                    renderer.Context.StrokeRect(offsetBounds);

                    // These crosshair lines are drawn in the rotated frame, so they follow the
                    // box's orientation.
                    renderer.Context.MoveTo(-offsetBounds.Width / 2, 0);
                    renderer.Context.AddLineToPoint(offsetBounds.Width / 2, 0);

                    renderer.Context.MoveTo(0, -offsetBounds.Height / 2);
                    renderer.Context.AddLineToPoint(0, offsetBounds.Height / 2);

                    renderer.Context.StrokePath();
                }
                finally
                {
                    // The rotation is undone before the label is drawn, so the text stays upright.
                    renderer.Context.RestoreState();
                }

                if (renderer.ShowLabels)
                    CoreGraphicsHelper.DrawString(renderer.Context, renderer.Font, new CGColor((nfloat)c.R, (nfloat)c.G, (nfloat)c.B), centre, element.DisplayId);


            }
        }
    }
}
