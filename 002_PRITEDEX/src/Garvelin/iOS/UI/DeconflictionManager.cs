/*
 * Moves a label rectangle until it touches no peer point and no other rectangle, then gives the
 * two pointer anchors for the moved label. DeconflictRectangle places candidates on circles round
 * the item's origin with NewPos and tests each one with RectIntersect. GetArrowAnchors returns two
 * points on the rectangle corner nearest the origin, measured from the origin, which TextDrawData
 * uses to draw its pointer.
 */
using Garvelin.Components.Common;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Garvelin.iOS.UI
{
    public class DeconflictionManager
    {
        /// <summary>
        /// Starts from the given rectangle and returns it unchanged if it hits nothing. The
        /// starting radius is the distance from the origin to the rectangle's centre: origin
        /// (100,100) and a 60-wide rectangle centred at (130,100) give 30.
        /// </summary>
        public static RectangleF DeconflictRectangle(RectangleF itemRect, PointF itemOrigin, List<PointF> peers, List<RectangleF> itemRects)
        {
            var radius = (float)(Math.Sqrt(Math.Pow(itemOrigin.X - itemRect.X - itemRect.Width / 2, 2) + Math.Pow(itemOrigin.Y - itemRect.Y - itemRect.Height / 2, 2)));
            var r = itemRect;
            var angle = 0f;
            bool intersect = RectIntersect(r, peers, itemRects);
            // Each pass tries +angle and then -angle, stepping by 10 up to 180. After that the
            // sweep restarts at 0 on a ring half a width further out, e.g. radius 30 then 60 for
            // width 60. With radius 0, the first sweep keeps the rectangle centred on the origin.
            while (intersect)
            {
                r = NewPos(r, itemOrigin, radius, angle);
                intersect = RectIntersect(r, peers, itemRects);
                if (intersect)
                {
                    r = NewPos(r, itemOrigin, radius, -angle);
                    intersect = RectIntersect(r, peers, itemRects);
                }
                angle += 10;
                if (Math.Abs(angle) > 180)
                {
                    angle = 0;
                    radius += (r.Width / 2);
                }
            }
            return r;
        }

        /// <summary>
        /// Centres the rectangle on the point at the given radius and angle from the origin and
        /// keeps its size.
        /// </summary>
        static RectangleF NewPos(RectangleF rect, PointF itemOrigin, float radius, float angle)
        {
            var newRect = rect;
            newRect.X = itemOrigin.X + (float)Math.Cos(CalculationService.ToRadians(angle)) * radius - (rect.Width / 2);
            newRect.Y = itemOrigin.Y + (float)Math.Sin(CalculationService.ToRadians(angle)) * radius - (rect.Height / 2);

            return newRect;
        }

        static bool RectIntersect(RectangleF rect, List<PointF> peers, List<RectangleF> items)
        {
            var intersect = false;
            foreach (var peer in peers)
            {
                // Each peer point counts as a 40 by 40 square centred on it. Peers are checked
                // before rectangles, and empty lists never intersect.
                var peerRect = new RectangleF(peer.X - 20, peer.Y - 20, 40, 40);
                if (rect.IntersectsWith(peerRect))
                {
                    intersect = true;
                    break;
                }
            }

            if (!intersect)
            {
                foreach (var item in items)
                {
                    if (rect.IntersectsWith(item))
                    {
                        intersect = true;
                        break;
                    }
                }
            }

            return intersect;
        }

        /// <summary>
        /// The returned points are relative to origin. Example: rect (50,50,20,10) and origin
        /// (100,100) put the centre up and to the left, so the bottom-right corner gives (-30,-45)
        /// and (-35,-40), 5 apart along each edge.
        /// </summary>
        public static void GetArrowAnchors(RectangleF rect, PointF origin, out PointF arrowPoint1, out PointF arrowPoint2)
        {
            // offset
            var offsetX = rect.X - origin.X;
            var offsetY = rect.Y - origin.Y;

            // calculate slant
            var center = new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);

            // A centre on the origin's X counts as right, and a centre on its Y counts as below.
            if (center.X < origin.X) // left
            {
                if (center.Y < origin.Y) // top
                {
                    arrowPoint1 = new PointF(offsetX + rect.Width, offsetY + rect.Height - 5f);
                    arrowPoint2 = new PointF(offsetX + rect.Width - 5f, offsetY + rect.Height);
                }
                else
                {
                    arrowPoint1 = new PointF(offsetX + rect.Width - 5f, offsetY);
                    arrowPoint2 = new PointF(offsetX + rect.Width, offsetY + 5f);
                }
            }
            else // right
            {
                if (center.Y < origin.Y) // top
                {
                    arrowPoint1 = new PointF(offsetX, offsetY + rect.Height - 5f);
                    arrowPoint2 = new PointF(offsetX + 5f, offsetY + rect.Height);
                }
                else
                {
                    arrowPoint1 = new PointF(offsetX + 5f, offsetY);
                    arrowPoint2 = new PointF(offsetX, offsetY + 5f);
                }
            }
        }
    }
}
