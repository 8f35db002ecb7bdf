/*
 * Draws one icon per NOTAM on the map, with images loaded once from the NotamIcons folder when the
 * painter is built. Paint only checks the NOTAM is near the canvas, asks NotamIconParser for an
 * icon and queues its position, always returning false. DeferredPaintIcons then draws every queued
 * icon as a 32×32 image centred on its point and empties the queue, so it has to run after the
 * Paint calls for a frame.
 */
using System.Collections.Generic;
using System.Drawing;
using RectangleF = System.Drawing.RectangleF;
using Garvelin.Vector;
using PRITEDEX.Freedom.Drawing;
using System.IO;
using System;
using Garvelin.Common;
using Garvelin.Vector.Drawing;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.DataAccess.Notams
{
	public class NotamIconPainter: IPainter, IDisposable
	{
		/// <summary>
		/// Seventeen images are added; the initial capacity of 12 is only a starting size. An icon
		/// kind with no entry makes the lookup in DeferredPaintIcons throw, which is caught and
		/// logged there.
		/// </summary>
		private readonly Dictionary<NotamCentreIcon, Image> _images;
		private readonly NotamIconParser _notamIconParser;
		private readonly List<DeferredPaintNotamIcon> _deferredPaintIcons;
		public NotamIconPainter()
		{
			// Build dictionary of Images for performance and memory optimisation
			// so we don't have to read individual files and create a new
			// Image instance for each Paint invocation
			_images = new Dictionary<NotamCentreIcon, Image>(12);
			_deferredPaintIcons = new List<DeferredPaintNotamIcon>();
			AddImage(NotamCentreIcon.AerobaticDisplay, @"AerobaticDisplay.png");
			AddImage(NotamCentreIcon.Balloon, @"Balloon.png");
			AddImage(NotamCentreIcon.DangerArea, @"DangerArea.png");
			AddImage(NotamCentreIcon.KiteFlying, @"KiteFlying.png");
			AddImage(NotamCentreIcon.Laser, @"Laser.png");
			AddImage(NotamCentreIcon.Military, @"Military.png");
			AddImage(NotamCentreIcon.Obstacle, @"Obstacle.png");
			AddImage(NotamCentreIcon.Crane, @"Crane.png");
			AddImage(NotamCentreIcon.Ordnance, @"Ordnance.png");
			AddImage(NotamCentreIcon.Fireworks, @"Fireworks.png");
			AddImage(NotamCentreIcon.Parachute, @"Parachute.png");
			AddImage(NotamCentreIcon.Uav, @"UAV.png");
			AddImage(NotamCentreIcon.WindTurbine, @"WindTurbine.png");
			AddImage(NotamCentreIcon.RadioControlled, @"RadioControlled.png");
			AddImage(NotamCentreIcon.TempRestrictedAirspace, @"TempRestrictedAirspace.png");
			AddImage(NotamCentreIcon.Hangglider, @"Hangglider.png");
			AddImage(NotamCentreIcon.Equestrian, @"Equestrian.png");
			_notamIconParser = new NotamIconParser();
		}

		/// <summary>
		/// Image.FromFile throws when a file is missing, and a repeated icon makes Dictionary.Add
		/// throw, either failing the constructor.
		/// </summary>
		private void AddImage(NotamCentreIcon icon, string filename)
		{
			string path = Path.Combine(SystemSettings.Current.ImageDirectory, "NotamIcons");
			_images.Add(icon, Image.FromFile(Path.Combine(path, filename)));
			
		}

		#region IPainter Members
		public void BeginPaint(Graphics g)
		{
		}

		public void EndPaint(Graphics g)
		{
		}

		/// <summary>
		/// The 16-pixel margin is half the icon size, so an icon whose centre lies just off the
		/// canvas is still queued, e.g. on an 800-pixel-wide canvas x = 810 is kept and x = 820
		/// dropped.
		/// </summary>
		public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, ICoordinateConverter coordinateConverter, float rotationRadians)
		{
			NotamDefinition notam = (NotamDefinition) entity;
			PointF centrePoint = coordinateConverter.ToCanvasCoordinate(entity.ShapeExtent.CentrePoint);
			// do not process notams outside of the drawing area
			if ((centrePoint.X < -16) || (centrePoint.Y < -16) || (centrePoint.X > coordinateConverter.CanvasSize.Width + 16) || ((centrePoint.Y > coordinateConverter.CanvasSize.Height + 16)))
				return false;

			NotamCentreIcon? icon = _notamIconParser.SelectNotamIcon(notam.Code, notam.Description);
			if (icon == null)
				return false;
            _deferredPaintIcons.Add(new DeferredPaintNotamIcon(centrePoint, icon.Value));

			return false;
		}

		public void DeferredPaintIcons(Graphics g, ICoordinateConverter coordinateConverter)
		{
			// Each icon is drawn inside its own try, so one failing image does not stop the
			// others.
			for (int i = 0; i < _deferredPaintIcons.Count; i++)
			{
				try
				{
					DeferredPaintNotamIcon notamIcon = _deferredPaintIcons[i];
					PointF screenPoint = notamIcon.ScreenPoint;
					g.DrawImage(_images[notamIcon.Icon], new RectangleF(screenPoint.X - 16, screenPoint.Y - 16, 32, 32));
                }
				catch (Exception e)
				{
					Logging.Instance.LogError("Failed to paint notam icon", e);
                }

            }
			// Clearing here means each queued position is drawn once; the next frame's Paint calls
			// refill the list.
			ClearDeferredPaintIcons();
        }

		public void ClearDeferredPaintIcons()
		{
			_deferredPaintIcons.Clear();
        }

        #endregion

        public void Dispose()
		{
		}
	}

    /// <summary>
    /// Pairs a canvas point with the icon kind chosen during Paint.
    /// </summary>
    struct DeferredPaintNotamIcon
    {
        public readonly PointF ScreenPoint;
        public readonly NotamCentreIcon Icon;

        public DeferredPaintNotamIcon(PointF screenPoint, NotamCentreIcon icon)
        {
            ScreenPoint = screenPoint;
            Icon = icon;
        }
    }
}
