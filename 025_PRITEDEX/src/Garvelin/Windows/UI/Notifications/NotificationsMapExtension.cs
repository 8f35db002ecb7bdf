using System;
using System.Drawing;
using System.Threading;
using CoreGraphics;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.iOS.MapEngine;
using Garvelin.MapEngine;

namespace Garvelin.Windows.UI.Notifications
{
    /// <summary>
    /// Points the user at a place on the map: ShowPing rings it with a circle that widens from 10
    /// to 60 points and fades out over two seconds.
    /// </summary>
    public class NotificationsMapExtension : MapExtension, IDynamicLayerPainter
    {
        private static readonly TimeSpan PingDuration = TimeSpan.FromSeconds(2);

        private readonly object _lock = new object();
        private Location _pingLocation;
        private DateTime _pingStart;
        private Timer _pingTimer;

        public override string Identifier
        {
            get
            {
                return "NOTIFICATIONS";
            }
        }

        public override void Setup()
        {
            DynamicLayerPainters.Add(this);
        }

        public void ShowPing(Location location)
        {
            lock (_lock)
            {
                _pingLocation = location;
                _pingStart = DateTime.Now;
                if (_pingTimer == null)
                {
                    // Redraws at 20 frames a second until the ping has run its course.
                    _pingTimer = new Timer(state => InvokeOnMainThread(RefreshPing), null, 0, 50);
                }
            }
        }

        private void RefreshPing()
        {
            lock (_lock)
            {
                if (_pingLocation != null && DateTime.Now - _pingStart > PingDuration)
                {
                    _pingLocation = null;
                    _pingTimer.Dispose();
                    _pingTimer = null;
                }
            }
            MapSceneManager.RefreshDynamicLayer();
        }

        public bool HideWhenZoomedOut
        {
            get { return false; }
        }

        public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
        {
            Location location;
            double progress;
            lock (_lock)
            {
                location = _pingLocation;
                progress = (DateTime.Now - _pingStart).TotalMilliseconds / PingDuration.TotalMilliseconds;
            }
            if (location == null || progress > 1)
            {
                return;
            }

            PointF centre = coordinateConvertor.ToCanvasCoordinate(location);
            float radius = 10 + 50 * (float)progress;
            context.SaveState();
            try
            {
                context.SetLineWidth(4);
                context.SetStrokeColor(1f, 0f, 0f, 1f - (float)progress);
                context.StrokeEllipseInRect(new CGRect(centre.X - radius, centre.Y - radius, radius * 2, radius * 2));
            }
            finally
            {
                context.RestoreState();
            }
        }
    }
}
