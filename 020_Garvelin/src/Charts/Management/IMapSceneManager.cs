/*
 * Contract for driving the map view: centring on GPS, a coordinate or a location, zooming to a
 * rectangle or a geographic region, redrawing its layers, and reporting the centre and viewpoint
 * altitude. It also extends ICoordinateConverter and exposes a location manager and an area
 * coordinate convertor.
 */
namespace Garvelin.Charts.Management
{
    using PRITEDEX.Freedom.Drawing;
    using Garvelin.Components.Common;
    using Garvelin.iOS.MapEngine;
    using System.Drawing;
    using RectangleF = System.Drawing.RectangleF;
    using Region = Garvelin.Components.Common.Region;
    public interface IMapSceneManager : ICoordinateConverter
    {
        bool LockToGps { get; set; }

        void CentreOnCurrentLocation();
        void CentreOnLatitudeLongitude(double latitude, double longitude, bool offsetToTrack, bool animated = true);
        /// <summary>
        /// Overload that takes speed and course as well as the target, and has no animated option.
        /// </summary>
        void CentreOnLatitudeLongitude(double latitude, double longitude, bool offsetToTrack, double speedMetresPerSecond, float courseDegrees);
        void CentreOnLocation(Location location);
        Location CentreLocation { get; }
        void ZoomToSmcRect(RectangleF rect, float paddingMultiplier = 1);
        void ZoomToSmcRect(PrecisionRectangle rect, float paddingMultiplier = 1);
        void ZoomToGeoRegion(Region region, float paddingMultiplier = 1);

        AreaCoordinateConvertor CoordinateConvertor { get; }

        void RefreshTileLayer();
        void RefreshDynamicLayer();
        void RedrawVectorImage();

        CurrentLocationManager CurrentLocationManager { get; }
        string LastSnapToItemName { get; set; }

        Distance ViewpointAltitude { get; }
    }
}
