using System;
using System.Collections.Generic;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.OSX.Graphics;
using CoreGraphics;

namespace Garvelin.iOS.UI
{
    public class ObstacleRenderer
    {
        /// <summary>
        /// Outlines and labels every visible obstacle whose status passes the filter, but only when
        /// the obstacle layer is enabled: circles and ellipses as ellipses in their bounds,
        /// rectangles as their bounds, lines and multi-paths through their points with the
        /// obstacle pattern.
        /// </summary>
        public static void DrawObstacles(SituationalAwarenessRenderer renderer)
        {
            if (!OrbatManager.Instance.Filter.ObstacleFilter)
                return;

            foreach (var obstacle in OrbatManager.Instance.SituationalData.Obstacles.Data.ToList())
            {
                // Status 0 deletes an obstacle, so one held is active (1) or inactive.
                if (obstacle.Status == 1 && !OrbatManager.Instance.Filter.ObstacleActive) continue;
                if (obstacle.Status != 1 && !OrbatManager.Instance.Filter.ObstacleInactive) continue;

                if (!obstacle.Visible) continue;

                // Longitudes are negated, as for the other situational data.
                var location = new Location(obstacle.Lat, -obstacle.Lon, 0);
                var colour = OrbatManager.Instance.GetColour(obstacle.ForceColour);
                var screenRect = renderer.ScreenRectfromWorldRect((CGRect)obstacle.GetBoundingRect());

                if (!renderer.DrawRect.IntersectsWith(screenRect) && obstacle.AreaType < 3)
                    continue;

                renderer.Context.SaveState();
                try
                {
                    renderer.Context.SetStrokeColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)0.9f);
                    renderer.Context.SetLineWidth(3);
                    AwesLineRenderer2.SetLineDashForSimpleType(renderer.Context, 0, false);

                    switch (obstacle.AreaType)
                    {
                        case 0:
                        case 2:
                            renderer.Context.StrokeEllipseInRect(screenRect);
                            break;
                        case 1:
                            renderer.Context.StrokeRect(screenRect);
                            break;
                        default:
                            var points = Points(obstacle).Select(l => (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(l)).ToList();
                            new AwesLineRenderer2(renderer.CoordinateConvertor, 10, 0, 0).Draw(renderer.Context, points, colour, false, false);
                            renderer.Context.StrokePath();
                            break;
                    }

                    if (renderer.ShowLabels)
                    {
                        CGPoint point = (CGPoint)renderer.CoordinateConvertor.ToCanvasCoordinate(location);
                        CoreGraphicsHelper.DrawString(renderer.Context, renderer.Font, new CGColor((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B), new CGPoint(point.X + 10, point.Y - 10), obstacle.DisplayId);
                    }
                }
                finally
                {
                    renderer.Context.RestoreState();
                }
            }
        }

        /// <summary>
        /// The points of a line or multi-path: the obstacle's own location then V3 to V7, V1 of
        /// them in all.
        /// </summary>
        private static IEnumerable<Location> Points(Obstacle obstacle)
        {
            var all = new[]
            {
                new Location(obstacle.Lat, -obstacle.Lon, 0),
                new Location(obstacle.V3Lat, -obstacle.V3Lon, 0),
                new Location(obstacle.V4Lat, -obstacle.V4Lon, 0),
                new Location(obstacle.V5Lat, -obstacle.V5Lon, 0),
                new Location(obstacle.V6Lat, -obstacle.V6Lon, 0),
                new Location(obstacle.V7Lat, -obstacle.V7Lon, 0)
            };
            return all.Take(Math.Min(Math.Max(obstacle.V1, 2), all.Length));
        }
    }
}
