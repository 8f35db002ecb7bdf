/*
 * Draws breadcrumb trails onto a map canvas: a connecting line and heading arrows for each enabled
 * peer trail, taken from BreadcrumbManager snapshots. Each location is converted to canvas
 * coordinates, and points closer than a spacing limit to the last kept point are skipped, so lines
 * and arrows thin out when zoomed out. Lines are drawn in a first pass and arrows in a second pass
 * over the same list. Both passes carry one lastPt value, so the arrow pass measures its first
 * distance from where the line pass ended. Each instance draws either the live Locations or, when
 * built with staticCrumbs, the StaticLocations.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CoreGraphics;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.iOS.MapEngine;
using UIKit;

namespace Garvelin.iOS.UI
{
	public class BreadcrumbDynamicLayerPainter : IDynamicLayerPainter
	{
		/// <summary>
		/// Static, so it is shared by every painter instance; it maps a user id to the last canvas
		/// point kept for that user's trail, and only static painters write to it.
		/// </summary>
		static Dictionary<int, CGPoint> _lastPos = new Dictionary<int, CGPoint>();
		bool _static;

		public BreadcrumbDynamicLayerPainter(bool staticCrumbs)
		{
			_static = staticCrumbs;
		}

		public void Draw(CoreGraphics.CGContext context, RectangleF drawRect, AreaCoordinateConvertor coordinateConvertor)
		{
			if(!SettingsManager.ShowBreadcrumbs) return;
			// HideWhenZoomedOut is always true, so every trail is hidden once Scale falls below
			// 0.00025.
			if(coordinateConvertor.Scale < 0.00025f && HideWhenZoomedOut) return;

			// overall scale for reasonable arrow size
			float scale = Math.Max(coordinateConvertor.Scale, 0.0005f);
			// Scale is clamped to 0.0005..0.12, so scaleFactor runs from about 1.002 to 1.5; for
			// example, Scale 0.06 gives 1 + 0.06/0.24 = 1.25.
			scale = Math.Min(scale, 0.12f);
			float scaleFactor = 1.0f + (scale / 0.24f);
            // This is the minimum canvas distance between kept points. The static trail keeps
            // points twice as densely as the live one.
            float distInterpLimit = _static ? 40f : 80f;

			foreach (int userId in BreadcrumbManager.Instance.GetPeersSnapshot())
			{
				BreadcrumbTrail trail = BreadcrumbManager.Instance.GetSnapshot(userId);
				if (trail == null) continue;
				if (!trail.Enabled) continue;

				CGPoint lastPt = CGPoint.Empty;

				// prepare the drawing shape
				var path = new CGPath();
				// The triangle has its base at y = 4·scaleFactor and its tip at (0,
				// -7·scaleFactor), so at zero rotation it points up the canvas; RotateCTM later
				// turns it to the heading.
				path.MoveToPoint((nfloat)(4f * scaleFactor), (nfloat)(4f * scaleFactor));
				path.AddLineToPoint((nfloat)(-4f * scaleFactor), (nfloat)(4f * scaleFactor));
				path.AddLineToPoint((nfloat)(0f), (nfloat)(-7f * scaleFactor));
				path.AddLineToPoint((nfloat)(4f * scaleFactor), (nfloat)(4f * scaleFactor));

				var peerInfo = PeerTracker.Instance.GetPeer(trail.UserId);

				// prepare filled style
				context.SetFillColor(trail.Colour.R, trail.Colour.G, trail.Colour.B, 1.0f);

				List<BreadcrumbLocation> locations = (_static) ? trail.StaticLocations : trail.Locations;

				// lines
				if (SettingsManager.ShowBreadcrumbLines) {
					lock (locations)
					{
						foreach (var location in locations) {
							CGPoint point = (CGPoint)coordinateConvertor.ToCanvasCoordinate(location.Location);
							// Setting lastPt to the start point makes the distance zero, so no
							// line joins the end of one section to the start of the next.
							if (location.IsStart) {
								// start a new section to draw
								lastPt = point;
                            }

							// in some instances (e.g. print statically) we have a list that is being recalculated and the reset logic doesn't work
							if (lastPt == CGPoint.Empty) {
								lastPt = point;
							}
							CGSize pointDist = new CGSize(lastPt.X - point.X, lastPt.Y - point.Y);
							double distance = Math.Sqrt(pointDist.Width * pointDist.Width + pointDist.Height * pointDist.Height);
							// Short hops are skipped without moving lastPt, so the next line runs
							// from the last kept point. With a limit of 80, points at 0, 30 and 90
							// on one axis give a single line from 0 to 90.
							if (!location.IsStart && distance > distInterpLimit)
							{
								// A segment is drawn when at least one of its ends lies inside
								// drawRect, so lines that enter or leave the visible area are
								// kept.
								if (drawRect.Contains(point) || drawRect.Contains(lastPt))
								{
									// this is technically a bit wrong for the static trails with the first position marked
									// but I would have to pull the value summing across all blue location to make it work properly
									DrawConnectingLine(context, lastPt, point, trail.Colour);
								}
								lastPt = point;
							}
						}

						// Locations[0] is the live point joined to the end of the static trail. It
						// is read while only the static list is locked.
						if (_static && trail.Locations.Count > 0 && trail.StaticLocations.Count > 0)
						{
							// connect the latest crumb if we're in static mode to the most recent one
							var modernPoint = (CGPoint)coordinateConvertor.ToCanvasCoordinate(trail.Locations[0].Location);
							if (drawRect.Contains(modernPoint) || drawRect.Contains(lastPt))
							{
								DrawConnectingLine(context, lastPt, modernPoint, trail.Colour);
							}
						}
					}
				}

				lock (locations) 
				{
					// arrows
					BreadcrumbLocation? lastCrumbLoc = null;

					bool first = true;
					foreach (var location in locations) {
						CGPoint point = (CGPoint)coordinateConvertor.ToCanvasCoordinate(location.Location);
						if (lastPt == CGPoint.Empty) {
							lastPt = point;
                        }

						CGSize pointDist = new CGSize(lastPt.X - point.X, lastPt.Y - point.Y);
						double distance = Math.Sqrt(pointDist.Width * pointDist.Width + pointDist.Height * pointDist.Height);
						// Unlike the line pass, IsStart does not reset lastPt here, so a start
						// marker is drawn only when it is also far enough from the previous kept
						// point.
						if (distance > distInterpLimit)
						{
							if (drawRect.Contains(point)) {
								context.SaveState();
								try {
									context.SetLineWidth(1);
									context.TranslateCTM(point.X, point.Y);
									if (location.IsStart) {
										// draw start marker in the trail colour
										context.SetStrokeColor(trail.Colour.R, trail.Colour.G, trail.Colour.B, 1.0f);
										// The start marker is a stroked circle of radius 10
										// centred on the crumb, since the CTM is already
										// translated to the point.
										var dotRect = new CGRect(-10, -10, 20, 20);
										context.AddEllipseInRect(dotRect);
										context.StrokePath();
                                    }
                                    // reset for rendering the arrow
                                    context.SetStrokeColor(1, 1, 1, 1.0f);
                                    float heading = location.Heading;
									// The first arrow drawn always uses its stored Heading. Later
									// arrows of a tracker peer use the bearing from the previously
									// drawn crumb instead.
									if (first) {
										first = false;
									} else {
										// calculate heading from the last crumb to this crumb
										if (peerInfo != null && peerInfo.IsTracker && lastCrumbLoc.HasValue) {
											heading = (float)CalculationService.GetBearing(lastCrumbLoc.Value.Location, location.Location).Degrees;
										}
									}
									context.RotateCTM((float)Mathmatics.ToRadians(heading));
									context.AddPath(path);
									context.FillPath();
									context.AddPath(path);
									context.StrokePath();
								} finally {
									context.RestoreState();
								}
								// lastCrumbLoc is updated only for arrows inside drawRect, so the
								// bearing comes from the last visible arrow, not the last kept
								// point.
								lastCrumbLoc = location;
							}
							// lastPt advances even when the point lies outside drawRect, so arrow
							// spacing does not depend on what is visible.
							lastPt = point;
						}
					}
				}

				// record the last position
				if (_static) {
					if (_lastPos.ContainsKey(trail.UserId)) {
						_lastPos[trail.UserId] = lastPt;
                    } else {
						_lastPos.Add(trail.UserId, lastPt);
					}
				}
            }
		}

		/// <summary>
		/// The 4-pixel white stroke drawn first leaves a 1-pixel white edge on each side of the
		/// 2-pixel line in the trail colour.
		/// </summary>
		private void DrawConnectingLine(CGContext context, CGPoint start, CGPoint end, BreadcrumbColour colour)
		{
			context.SetStrokeColor(UIColor.White.CGColor);
			context.SetLineWidth(4);
			context.MoveTo(start.X, start.Y);
			context.AddLineToPoint(end.X, end.Y);
			context.StrokePath();
			context.SetStrokeColor(colour.R, colour.G, colour.B, 1.0f);
			context.SetLineWidth(2);
			context.MoveTo(start.X, start.Y);
			context.AddLineToPoint(end.X, end.Y);
			context.StrokePath();
        }

        public bool HideWhenZoomedOut { get { return true; } }
	}
}
