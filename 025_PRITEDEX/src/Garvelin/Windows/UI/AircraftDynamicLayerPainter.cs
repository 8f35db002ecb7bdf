using System.Drawing;
using System.IO;
using CoreGraphics;
using UIKit;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.iOS.MapEngine;
using Garvelin.OSX.Graphics;
using Garvelin.RoutePlan;

namespace Garvelin.Windows.UI
{
    /// <summary>
    /// Draws the user's own vehicle on the map at the last GPS position, turned to its course, in
    /// the vehicle's tracking colour.
    /// </summary>
    public class AircraftDynamicLayerPainter : IDynamicLayerPainter
    {
        private readonly CurrentLocationManager _currentLocationManager;
        private readonly VehicleManager _vehicleManager;
        private UIImage _aircraftImage;

        public AircraftDynamicLayerPainter(CurrentLocationManager currentLocationManager, VehicleManager vehicleManager)
        {
            _currentLocationManager = currentLocationManager;
            _vehicleManager = vehicleManager;
            LoadAircraftImage();
        }

        public bool HideWhenZoomedOut
        {
            get { return false; }
        }

        /// <summary>
        /// Colours the vehicle icon with the active vehicle's tracking colour, after the colour or
        /// the vehicle changed.
        /// </summary>
        public void LoadAircraftImage()
        {
            var vehicle = _vehicleManager.ActiveVehicle;
            var colour = TrackerColourManager.Instance.GetColour(vehicle != null ? vehicle.TrackingColourIndex : 0);
            var icon = UIImage.FromFile(Path.Combine("Images", "PeerIcon.png"));
            _aircraftImage = icon == null ? null : ImageUtilities.ColourMatrix(icon.CGImage, colour.Rf, colour.Gf, colour.Bf, (float)icon.CurrentScale);
        }

        public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
        {
            var gpsData = _currentLocationManager.LastLocationGpsData;
            var image = _aircraftImage;
            if (gpsData == null || image == null)
            {
                return;
            }

            PointF point = coordinateConvertor.ToCanvasCoordinate(gpsData.Location);
            context.SaveState();
            context.TranslateCTM(point.X, point.Y);
            context.RotateCTM((float)CalculationService.ToRadians(gpsData.Tracking) - coordinateConvertor.RotationRadians);
            image.Draw(new CGPoint(image.Size.Width / -2.0F, image.Size.Height / -2.0F));
            context.RestoreState();
        }
    }
}
