using System;
using System.Collections.Generic;
using System.Drawing;

using CoreGraphics;
using UIKit;

using Garvelin.Core;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.iOS.MapEngine;

namespace Garvelin.iOS.UI
{
	/// <summary>
	/// Draws one breadcrumb trail per enabled peer; one instance draws live locations, the other
	/// the static list, chosen by the constructor flag.
	/// </summary>
	public class BreadcrumbDynamicLayerPainter : IDynamicLayerPainter
	{
		private bool _static = false;

		public BreadcrumbDynamicLayerPainter (bool staticCrumbs)
		{
			_static = staticCrumbs;
		}

        public bool HideWhenZoomedOut { get { return true; } }

		public void Draw (CGContext context, RectangleF drawRect, AreaCoordinateConvertor coordinateConvertor)
		{
			if (!SettingsManager.ShowBreadcrumbs)
				return;

			if (coordinateConvertor.Scale < 0.00025f && HideWhenZoomedOut)
				return;

			// Scale is clamped to 0.0005..0.12, so scalePc runs from about 1.002 to 1.5 and the
			// marker grows at most by half.
			var scale = Math.Max (coordinateConvertor.Scale, 0.0005f);
			scale = Math.Min (scale, 0.12f);
			var scalePc = 1 + scale / 0.24f;
			// Minimum canvas spacing in points between drawn crumbs; static crumbs sit closer
			// together (40) than live ones (80).
			var breadcrumbScale = _static ? 40f : 80f;

			foreach (var userId in BreadcrumbManager.Instance.GetPeersSnapshot()) {
				BreadcrumbTrail trail = BreadcrumbManager.Instance.GetSnapshot (userId);
				if (trail == null || !trail.Enabled)
					continue;

				// Empty doubles as "no previous point", so a crumb that maps exactly to the origin
				// is treated as the first one.
				CGPoint lastPoint = CGPoint.Empty;

				using (var crumb = new CGPath ()) {
					// Triangle marker pointing up (negative Y) before rotation; at scalePc 1.5 it
					// spans 12 points wide and 16.5 high.
					crumb.MoveToPoint (4 * scalePc, 4 * scalePc);
					crumb.AddLineToPoint (-4 * scalePc, 4 * scalePc);
					crumb.AddLineToPoint (0, -7 * scalePc);
					crumb.AddLineToPoint (4 * scalePc, 4 * scalePc);

					var peerInfo = PeerTracker.Instance.GetPeer(trail.UserId);

					context.SetFillColor ((nfloat)trail.Colour.R, (nfloat)trail.Colour.G, (nfloat)trail.Colour.B, (nfloat)1.0f);

					// select the correct location list
					var crumbs = _static ? trail.StaticLocations : trail.Locations;		// copy on write collection

					// Draw connecting lines between crumbs
					if (SettingsManager.ShowBreadcrumbLines) {
						// The line pass and the marker pass each take their own lock, so the list
						// may change between them.
						lock (crumbs) {
							foreach (var loc in crumbs) {
								var point = (CGPoint)coordinateConvertor.ToCanvasCoordinate (loc.Location);

								// A start crumb begins a new segment, so no line is drawn into it
								// from the crumb before.
								if (loc.IsStart) {
									lastPoint = point;
								}

								if (lastPoint == CGPoint.Empty) {
									lastPoint = point;
								}

								// calculate the distance between the current location and the previous. if
								// greater than the configured value, draw a line between the points.

								CGSize size = new CGSize (lastPoint.X - point.X, lastPoint.Y - point.Y);
								var distance = Math.Sqrt (size.Width * size.Width + size.Height * size.Height);

								// Only crumbs far enough from the last kept point move lastPoint
								// forward; nearer ones are skipped without a line.
								if (!loc.IsStart && distance > breadcrumbScale) {
									// only draw a line if one of the crumbs is on screen
									if (drawRect.Contains (point) || drawRect.Contains (lastPoint)) {
										DrawConnectingLine (context, lastPoint, point, trail.Colour);
									}

									lastPoint = point;
								}
							}
						}

						// for history, draw an extra line to the first crumb from this history list from 
						// the end of the shorter static breadcrumb list (if there is one)
						if (_static && trail.Locations.Count > 0 && trail.StaticLocations.Count > 0) {
							// Runs after the static lines, so lastPoint is the last kept static
							// crumb, or Empty if none was kept.
							var point = (CGPoint)coordinateConvertor.ToCanvasCoordinate (trail.Locations [0].Location);

	                        if (drawRect.Contains(point) || drawRect.Contains(lastPoint)) {
	                            DrawConnectingLine(context, lastPoint, point, trail.Colour);
	                        }
	                    }
					}

	                // Now do drawing and rotation of peer icons
	                lock (crumbs) {
						// Holds the previous marker actually drawn, so a tracker's bearing is
						// taken between visible crumbs only.
						BreadcrumbLocation? prevCrumb = null;

						bool initialLine = true;

						foreach (var loc in crumbs) {
							var point = (CGPoint)coordinateConvertor.ToCanvasCoordinate (loc.Location);

							// lastPoint carries over from the line pass, so with lines on, the
							// first crumb is spaced from the end of the trail, not from itself.
							if (lastPoint == CGPoint.Empty) {
								lastPoint = point;
							}

							CGSize size = new CGSize (lastPoint.X - point.X, lastPoint.Y - point.Y);
							var distance = Math.Sqrt (size.Width * size.Width + size.Height * size.Height);

							if (distance > breadcrumbScale) {
								// only draw if the crumb is on the map
								if (drawRect.Contains (point)) {
									context.SaveState ();

									try {
										context.SetLineWidth (1.0f);
										context.TranslateCTM (point.X, point.Y);

										if (loc.IsStart) {
											context.SetStrokeColor ((nfloat)trail.Colour.R, (nfloat)trail.Colour.G, (nfloat)trail.Colour.B, (nfloat)1.0f);
											CGRect r = new CGRect (-10, -10, 20, 20);
											context.AddEllipseInRect (r);
											context.StrokePath ();
										}

										context.SetStrokeColor ((nfloat)1.0, (nfloat)1.0, (nfloat)1.0, (nfloat)1.0f);

										float bearing = loc.Heading;

										// The first marker drawn always keeps its stored heading;
										// later tracker markers point from the previous drawn
										// crumb.
										if (initialLine) {
											initialLine = false;
										} else if (peerInfo != null && peerInfo.IsTracker && prevCrumb != null) {
											bearing = CalculationService.GetBearing (prevCrumb.Value.Location, loc.Location).Degrees;
										}

										context.RotateCTM ((nfloat)CalculationService.ToRadians (bearing));
										context.AddPath (crumb);
										context.FillPath ();
										context.AddPath (crumb);
										context.StrokePath ();
									} finally {
										// Restores the translate and rotate so the next marker
										// starts from the unrotated canvas.
										context.RestoreState ();
									}

									prevCrumb = loc;
								}

								// Updated even for off-screen crumbs, so spacing stays the same
								// however the map is panned.
								lastPoint = point;
							}
						}
	                }
				}

				// save the last drawn point - used for "Last Seen" positions on map. We just
				// overwrite the previous value as we re-draw the map enough to keep up with
				// peer movement
				if (_static) {
					// Only the static painter records last-seen points, overwriting the entry on
					// each redraw.
					if (_lastPos.ContainsKey(trail.UserId)) {
						_lastPos[trail.UserId] = lastPoint;
					}
					else {
						_lastPos.Add(trail.UserId, lastPoint);
					}
				}
			}
		}

		// draws lines with a white under layer
		private void DrawConnectingLine(CGContext context, CGPoint start, CGPoint end, BreadcrumbColour colour)
		{
			// A 4-point white stroke under the 2-point coloured one leaves a 1-point white edge on
			// each side.
			context.SetStrokeColor (UIColor.White.CGColor);
			context.SetLineWidth (4);

			context.MoveTo (start.X, start.Y);
			context.AddLineToPoint (end.X, end.Y);
			context.StrokePath ();

			context.SetStrokeColor ((nfloat)colour.R, (nfloat)colour.G, (nfloat)colour.B, (nfloat)1.0f);
			context.SetLineWidth (2);
			context.MoveTo (start.X, start.Y);
			context.AddLineToPoint (end.X, end.Y);
			context.StrokePath ();
		}

		/* used to implement pin drops on map for "last seen" positions */
		private static Dictionary<int, CGPoint> _lastPos = new Dictionary<int, CGPoint> ();
	}
}
