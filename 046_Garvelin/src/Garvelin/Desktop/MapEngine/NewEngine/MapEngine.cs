/*
 * Holds the map viewport, which is a global-pixel top-left corner, a scale and a screen size, and
 * converts between screen, global-pixel, projected and latitude/longitude coordinates through the
 * current ChartManager. Paint builds each frame in layers. It draws offline tiles or streamed
 * tiles, chosen by the online-maps setting and network reachability, then the vector scene image,
 * the active approach plate, georeferenced drone images and the dynamic painters. The background
 * renderers draw images into their own buffers and raise RenderComplete, and this class answers by
 * invalidating the map through the host's main-thread invoker. Map extensions must be added before
 * Setup, which sets them up and gathers their painters. The zoom and pan methods only change Scale
 * and WorldPixelTopLeft, and some of them then ask the host to repaint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITEDEX.Freedom.Drawing;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Garvelin.Core;
using Garvelin.RoutePlan;
using Garvelin.Charts.Management;
using Garvelin.Common;
using Garvelin.Components.Common;
using System.Windows.Forms;
using System.Drawing;
using Garvelin.Vector.WindowsSupport;
using Garvelin.iOS.MapEngine;
using UIKit;
using Garvelin.MapEngine;
using RectangleF = System.Drawing.RectangleF;

namespace Garvelin.Desktop.MapEngine.NewEngine
{
    /// <summary>
    /// The viewport maps a point by screen = (global - WorldPixelTopLeft) * Scale, so Scale is
    /// screen pixels per global pixel. For example, with Scale 0.5 and top-left (1000, 2000), the
    /// global point (1100, 2100) lands at screen (50, 50).
    /// </summary>
    public class MapEngine : IMapSceneManager, ICoordinateConverter
    {
        /// <summary>
        /// Raised once at the end of Setup, after every registered extension has run CallSetup and
        /// handed over its painters.
        /// </summary>
        public event EventHandler SetupComplete;
        /// <summary>
        /// Raised only from RefreshDynamicLayer, and only while GroundMode is Off.
        /// </summary>
        public event EventHandler LoadWarningData;

        /// <summary>
        /// Not readonly because the PostRebuild handler swaps it. Every conversion reads this field
        /// at call time, so it follows a rebuilt catalogue.
        /// </summary>
        private ChartManager _chartManager;
        public Vehicle CurrentVehicle { get; set; }
        private readonly TiledImageRenderer _tileImageRenderer;
        private readonly StreamedTileImageRenderer _streamedTileImageRenderer;
        private readonly VectorScenePainter _vectorScenePainter;
        private readonly VectorSceneImageRenderer _vectorSceneImageRenderer;
        /// <summary>
        /// Drawn on top of everything by DrawDynamicLayer on each Paint, in insertion order. Filled
        /// by Setup and by AddDynamicLayerPainter.
        /// </summary>
        private readonly IList<IDynamicLayerPainter> _dynamicLayerPainters = new List<IDynamicLayerPainter>();
        /// <summary>
        /// Drawn into the vector scene image before the vector scene itself, through the
        /// PreVectorScenePaint handler.
        /// </summary>
        private readonly IList<IDynamicLayerPainter> _preVectorScenePainters = new List<IDynamicLayerPainter>();
        /// <summary>
        /// Drawn into the vector scene image after the vector scene, through the
        /// PostVectorScenePaint handler.
        /// </summary>
        private readonly IList<IDynamicLayerPainter> _postVectorScenePainters = new List<IDynamicLayerPainter>();
        /// <summary>
        /// Keyed by each extension's concrete runtime type, so at most one extension per type can
        /// be held.
        /// </summary>
        private readonly IDictionary<Type, MapExtension> _mapExtensions = new Dictionary<Type, MapExtension>();
        /// <summary>
        /// Supplied by the host. Render-completion handlers pass the invalidate action through it
        /// instead of calling it directly.
        /// </summary>
        private readonly Action<Action> _mainThreadInvoke;
        private readonly Action _invalidateMapAction;
        private CurrentLocationManager _currentLocationManager;

        /// <summary>
        /// MIN_ZOOM and MAX_ZOOM bound Scale in ZoomOnCentreTo (both exclusive), ZoomOut (lower
        /// bound only) and ZoomPanOnLocation (both).
        /// </summary>
        private const float MIN_ZOOM = 0.000005f;
        private const float MAX_ZOOM = 0.499f;

        /// <summary>
        /// Rendering starts disabled, so Paint draws nothing until the host sets EnableRendering.
        /// All three background renderers report completion to the same handler.
        /// </summary>
        public MapEngine(Action<Action> mainThreadInvoke, Action invalidateMapAction)
        {
            _mainThreadInvoke = mainThreadInvoke;
            _invalidateMapAction = invalidateMapAction;
            EnableRendering = false;
            _chartManager = ChartManager.Instance;
            // A rebuilt catalogue (charts installed) replaces the one the map draws from.
            ChartManager.PostRebuild += (sender, e) => _chartManager = e.ChartManager;
            // The starting scale lies between MIN_ZOOM and MAX_ZOOM; the zoom methods change it
            // later.
            Scale = 0.0000076293945f;
            _tileImageRenderer = new TiledImageRenderer(this);
            _tileImageRenderer.RenderComplete += backgroundImage_RenderComplete;
            _streamedTileImageRenderer = new StreamedTileImageRenderer(this);
            _streamedTileImageRenderer.RenderComplete += backgroundImage_RenderComplete;
            _vectorScenePainter = new VectorScenePainter();
            _vectorScenePainter.PreVectorScenePaint += _vectorScenePainter_PreVectorScenePaint;
            _vectorScenePainter.PostVectorScenePaint += _vectorScenePainter_PostVectorScenePaint;
            // The vector image renderer wraps the painter configured above, so the pre and post
            // painter lists run inside each vector image render.
            _vectorSceneImageRenderer = new VectorSceneImageRenderer(_vectorScenePainter);
            _vectorSceneImageRenderer.RenderComplete += backgroundImage_RenderComplete;
        }

        /// <summary>
        /// Invalidates only. The next Paint picks up the finished image from the renderer through
        /// GetLastImage in DrawImagePosition.
        /// </summary>
        private void backgroundImage_RenderComplete(object sender, ImageRenderCompletedEventArgs e)
        {
            _mainThreadInvoke(_invalidateMapAction);
        }

        /// <summary>
        /// Extensions added after this call are neither set up nor asked for painters. A second
        /// call repeats CallSetup and appends every extension's painters again.
        /// </summary>
        public void Setup(Vehicle currentVehicle)
        {
            VehicleImageManager.Shared.Vehicle = currentVehicle;
            CurrentVehicle = currentVehicle;
            foreach (var mapExtension in _mapExtensions.Values)
            {
                // The invoker is handed over before CallSetup so that the extension's setup can
                // already use it.
                mapExtension.MainThreadInvokeAction = MainThreadInvoke;
                mapExtension.CallSetup();
                
                // An extension may leave any of its three painter lists null; a null list is
                // simply skipped.
                if (mapExtension.DynamicLayerPainters != null)
                    foreach (var painter in mapExtension.DynamicLayerPainters)
                        _dynamicLayerPainters.Add(painter);
                if (mapExtension.PreVectorScenePainters != null)
                    foreach (var painter in mapExtension.PreVectorScenePainters)
                        _preVectorScenePainters.Add(painter);
                if (mapExtension.PostVectorScenePainters != null)
                    foreach (var painter in mapExtension.PostVectorScenePainters)
                        _postVectorScenePainters.Add(painter);
            }

            if (SetupComplete != null)
                SetupComplete(this, EventArgs.Empty);
        }

        public Action<Action> MainThreadInvoke { get { return _mainThreadInvoke; } }

        private void _vectorScenePainter_PreVectorScenePaint(object sender, VectorScenePaintEventArgs args)
        {
            // Each painter receives the full-screen rectangle from ScreenSize, while the
            // coordinate converter comes from the vector renderer's event arguments.
            RectangleF rect = new RectangleF(PointF.Empty, new SizeF(this.ScreenSize.Width, this.ScreenSize.Height));
            // Iterates a snapshot, so a painter list changed during drawing does not break the
            // enumeration.
            foreach (var painter in _preVectorScenePainters.ToList())
            {
                painter.Draw(args.Context, rect, args.CoordinateConvertor);
            }
        }

        private void _vectorScenePainter_PostVectorScenePaint(object sender, VectorScenePaintEventArgs args)
        {
            // Same as the pre-paint handler, but for painters layered above the vector scene.
            RectangleF rect = new RectangleF(PointF.Empty, new SizeF(this.ScreenSize.Width, this.ScreenSize.Height));
            foreach (var painter in _postVectorScenePainters.ToList())
            {
                painter.Draw(args.Context, rect, args.CoordinateConvertor);
            }
        }

        public ChartManager ChartManager
        {
            get { return _chartManager; }
        }

        public Size ScreenSize { get; set; }

        public float Scale { get; set; }

        /// <summary>
        /// The zoom level comes from ChartManager.GetZoomExtentForScale for the current Scale, so
        /// it changes whenever Scale does.
        /// </summary>
        public int OsmZoomLevel
        {
            get
            {
                return CurrentZoomLevel.ZoomLevel;
            }
        }

        public ZoomLevelInfo CurrentZoomLevel
        {
            get
            {
                return _chartManager.GetZoomExtentForScale(Scale);
            }
        }

        private Size OsmZoomLevelTileSize
        {
            get
            {
                // Width is 256 raised to (MaxZoomInLevel - OsmZoomLevel + 1). For example, a max
                // level of 3 at level 2 gives 256^2 = 65536.
                int zoomLevelWorldPixelWidth = FastMaths.Pow(256, _chartManager.MaxZoomInLevel - OsmZoomLevel + 1);
                return new Size(zoomLevelWorldPixelWidth, zoomLevelWorldPixelWidth);
            }
        }

        private SizeF OsmZoomLevelTileSizeF
        {
            get
            {
                // Same value as OsmZoomLevelTileSize, returned as floats.
                int zoomLevelWorldPixelWidth = FastMaths.Pow(256, _chartManager.MaxZoomInLevel - OsmZoomLevel + 1);
                return new SizeF(zoomLevelWorldPixelWidth, zoomLevelWorldPixelWidth);
            }
        }

        //Point at top left of the visible screen in global pixel space
        public PointF WorldPixelTopLeft { get; set; }


        /// <summary>
        /// The screen covers ScreenSize / Scale global pixels. An 800-pixel-wide screen at Scale
        /// 0.5 spans 1600 global pixels, so X is top-left X + 1600.
        /// </summary>
        public PointF WorldPixelBottomRight
        {
            get
            {
                return new PointF(WorldPixelTopLeft.X + ScreenSize.Width / Scale, WorldPixelTopLeft.Y + ScreenSize.Height / Scale);
            }
        }

        /// <summary>
        /// Goes into the same list that Setup fills, and is drawn after the painters already there.
        /// </summary>
        public void AddDynamicLayerPainter(IDynamicLayerPainter painter)
        {
            _dynamicLayerPainters.Add(painter);
        }

        /// <summary>
        /// Layers are drawn in order, with later ones on top: background tiles, vector image,
        /// approach plate, drone images, then dynamic painters. Background images are re-requested
        /// only when the last one no longer fits the view.
        /// </summary>
        public void Paint(Graphics graphics)
        {
            // Returns before Clear, so a zero-sized or disabled map leaves the Graphics as it was.
            if (ScreenSize == Size.Empty || !EnableRendering)
                return;

            // Light blue shows wherever no background image covers the screen.
            graphics.Clear(Color.LightBlue);

            // Built once per pass, so every layer in this paint uses the same viewport.
            AreaCoordinateConvertor coordConvertor = CoordinateConvertor;

            // Offline tiles are used when online maps are off or the network is unreachable;
            // otherwise streamed tiles are used. The same test is repeated below when choosing
            // which image to draw.
            if (ApplicationSettings.Current.UseOnlineMaps == OnOff.Off || !Reachability2.Instance.IsReachable)
            {
                //If the last tile render pass isn't sufficient for the current painting then request a re-render.
                if (!_tileImageRenderer.LastImageGlobalPixelBounds.Contains(coordConvertor.GlobalPixelBounds) ||
                    _tileImageRenderer.LastScale != coordConvertor.Scale)
                {
                    // Pads the render by 15% on each side. A 1000x600 screen gives padding of 150
                    // and 90 and a render rect of (-150, -90, 1300, 780). Pans that stay inside
                    // that area keep using the last image.
                    var paddingWidth = (int)(ScreenSize.Width * 0.15f);
                    var paddingHeight = (int)(ScreenSize.Height * 0.15f);

                    _tileImageRenderer.PaintImage(
                        CreateCoordinateConverter(new RectangleF(-paddingWidth, -paddingHeight, ScreenSize.Width + paddingWidth + paddingWidth, ScreenSize.Height + paddingHeight + paddingHeight)));
                }
            }
            else if (!_streamedTileImageRenderer.LastImageGlobalPixelBounds.Contains(coordConvertor.GlobalPixelBounds) ||
                    _streamedTileImageRenderer.LastScale != coordConvertor.Scale)
            {
                // Same 15% padding as the offline branch, applied to the streamed renderer.
                var paddingWidth = (int)(ScreenSize.Width * 0.15f);
                var paddingHeight = (int)(ScreenSize.Height * 0.15f);

                _streamedTileImageRenderer.PaintImage(
                    CreateCoordinateConverter(new RectangleF(-paddingWidth, -paddingHeight, ScreenSize.Width + paddingWidth + paddingWidth, ScreenSize.Height + paddingHeight + paddingHeight)));
            }

            // The vector image is rendered for exactly the visible bounds, with no padding. Any
            // pan or zoom changes those bounds and requests a new vector image.
            if (_vectorSceneImageRenderer.LastImageGlobalPixelBounds != coordConvertor.GlobalPixelBounds)
            {
                _vectorSceneImageRenderer.PaintImage(coordConvertor);
            }


            // Draws the image from the same source that the request step above chose.
            if (ApplicationSettings.Current.UseOnlineMaps == OnOff.Off || !Reachability2.Instance.IsReachable)
            {
                DrawImagePosition(graphics, _tileImageRenderer);
            }
            else
            {
                DrawImagePosition(graphics, _streamedTileImageRenderer);
            }
            DrawImagePosition(graphics, _vectorSceneImageRenderer);

            DrawApproachPlate(graphics);

            DrawDroneImage(graphics, coordConvertor);
            DrawDynamicLayer(graphics, coordConvertor);
        }

        /// <summary>
        /// Wraps the Graphics in a CGContext and pushes it as the current UIGraphics context, so
        /// painters written against that API draw into this frame. The context is popped after all
        /// painters run.
        /// </summary>
        private void DrawDynamicLayer(Graphics graphics, AreaCoordinateConvertor coordinateConverter)
        {
            var rect = new RectangleF(PointF.Empty, CanvasSize);
            var context = new CoreGraphics.CGContext(graphics, rect);
            UIGraphics.PushContext(context);

            foreach (var painter in _dynamicLayerPainters)
            {
                painter.Draw(context, rect, coordinateConverter);
            }
            UIGraphics.PopContext();
        }

        /// <summary>
        /// Each georeferenced image is centred on its latitude/longitude, rotated, and scaled by
        /// Scale * 64. Save and Restore keep these transforms from leaking into later drawing. A
        /// failure is logged and the loop moves on to the next image.
        /// </summary>
        private void DrawDroneImage(Graphics graphics, AreaCoordinateConvertor coordinateConverter)
        {
            foreach (var georefVideoImage in RSVideoManager.Instance.GeorefImage)
            {
                try
                {
                    var droneImage = georefVideoImage.Image;
                    var point = coordinateConverter.ToCanvasCoordinate(new Garvelin.Components.Common.Location(georefVideoImage.ImageLat, georefVideoImage.ImageLon, 0));
                    var gState = graphics.Save();
                    graphics.TranslateTransform(point.X, point.Y);
                    // ImageRotation is in radians and is converted to degrees for RotateTransform;
                    // for example, π/2 becomes 90.
                    graphics.RotateTransform(georefVideoImage.ImageRotation * 180f / (float)Math.PI);
                    graphics.ScaleTransform(coordinateConverter.Scale * 64f, coordinateConverter.Scale * 64f);
                    // The rectangle is centred on the origin, so the image centre sits on the
                    // translated point and rotation pivots around it.
                    graphics.DrawImage(droneImage, new Rectangle((int)(-georefVideoImage.ImageWidth / 2), (int)(-georefVideoImage.ImageHeight) / 2, (int)georefVideoImage.ImageWidth, (int)georefVideoImage.ImageHeight));
                    graphics.Restore(gState);
                }
                catch (Exception ex)
                {
                    Garvelin.Common.Logging.Instance.LogError("Garvelin.Desktop.MapEngine.NewEngine.MapEngine.DrawDroneImage()" + ex.Message,ex);
                }
            }
        }
        

        /// <summary>
        /// Maps the rendered image's global-pixel rectangle to the screen and stretches its brush
        /// over that area. For example, an image 1300 pixels wide whose bounds map to 650 screen
        /// pixels gets zoomRatioX 0.5.
        /// </summary>
        private void DrawImagePosition(Graphics graphics, BackgroundImageRenderer imageRenderer)
        {
            var backgroundImage = imageRenderer.GetLastImage();

            // An image without a brush, such as before any render has finished, is not drawn but
            // is still returned to the renderer below.
            if (backgroundImage.BitmapBrush != null)
            {
                var imageBounds = backgroundImage.GlobalPixelRect;
                PointF topLeft = WorldToScreen(imageBounds.Location);
                PointF bottomRight = WorldToScreen(imageBounds.Right, imageBounds.Bottom);
                float zoomRatioX = (bottomRight.X - topLeft.X) / backgroundImage.ManagedImage.Width;
                float zoomRatioY = (bottomRight.Y - topLeft.Y) / backgroundImage.ManagedImage.Height;
                // Translate then scale, so the texture origin sits at the screen top-left and each
                // image pixel spans zoomRatio screen pixels.
                backgroundImage.BitmapBrush.TranslateTransform(topLeft.X, topLeft.Y);
                backgroundImage.BitmapBrush.ScaleTransform(zoomRatioX, zoomRatioY);
                try
                {
                    var gRect = new RectangleF(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
                    // Rounded to whole pixels for the integer Rectangle overload.
                    var rect = new Rectangle((int)System.Math.Round(gRect.X), (int)System.Math.Round(gRect.Y), (int)System.Math.Round(gRect.Width), (int)System.Math.Round(gRect.Height));
                    graphics.FillRectangle(backgroundImage.BitmapBrush, rect);
                }
                catch (OverflowException ex)
                {
                    Console.WriteLine("Overflow ex: {0}", ex);

                }
                ///Seems to be a bug in the TextureBrush implementation - it is remembering the modifcations
                ///that were applied in the previous iteration.
                backgroundImage.BitmapBrush.Transform = new System.Drawing.Drawing2D.Matrix();
            }
            // Every GetLastImage call is paired with ReturnImage, whether or not anything was
            // drawn.
            imageRenderer.ReturnImage(backgroundImage);
        }

        /// <summary>
        /// A converter for exactly the visible screen, built fresh from the current Scale and
        /// top-left on each read.
        /// </summary>
        public AreaCoordinateConvertor CoordinateConvertor
        {
            get
            {
                return CreateCoordinateConverter(new RectangleF(0, 0, ScreenSize.Width, ScreenSize.Height));                 
            }
        }

        /// <summary>
        /// Converts the screen rectangle's corners to global pixels to get the world bounds, and
        /// uses the rectangle's size as the canvas size with rotation 0. A padded rectangle with
        /// negative origin yields world bounds larger than the visible area.
        /// </summary>
        AreaCoordinateConvertor CreateCoordinateConverter(RectangleF screenRect)
        {
            var topLeft = ScreenToWorld(screenRect.Location);
            var bottomRight = ScreenToWorld(new PointF(screenRect.Right, screenRect.Bottom));
            var worldBounds = new RectangleF(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
            return new AreaCoordinateConvertor(_chartManager, worldBounds, Scale, 0, screenRect.Size);
        }

        ///Global Pixel coordinates are in regular, 'unprojected' space not spherical mercator.
        ///Map units are per world pixel at the current zoom.
        ///Canvas Pixel coordinates are map units. These are screen coordinates where Top Left Corner = (0.0, 0.0) and Bottom Right 

        public PointF GlobalPixelLocationToScreen(PointF globalPixel)
        {
            // Same formula as WorldToScreen: offset from the viewport's top-left, then multiply by
            // Scale.
            float screenX = globalPixel.X - WorldPixelTopLeft.X;
            float screenY = globalPixel.Y - WorldPixelTopLeft.Y;
            return new PointF(screenX * Scale, screenY * Scale);
        }

        public PointF GlobalPixelLocationToScreen(float globalPixelX, float globalPixelY)
        {
            float screenX = globalPixelX - WorldPixelTopLeft.X;
            float screenY = globalPixelY - WorldPixelTopLeft.Y;
            return new PointF(screenX * Scale, screenY * Scale);
        }

        /// <summary>
        /// The inverse of GlobalPixelLocationToScreen: divide by Scale, then add the top-left. With
        /// Scale 0.5 and top-left (1000, 2000), screen (50, 50) gives (1100, 2100).
        /// </summary>
        public PointF ScreenPixelLocationToGlobal(PointF screenPixel)
        {
            PointF wpTopLeft = WorldPixelTopLeft;
            return new PointF(wpTopLeft.X + screenPixel.X / Scale, wpTopLeft.Y + screenPixel.Y / Scale);
        }

        public PointF ScreenPixelLocationToGlobal(float screenPixelX, float screenPixelY)
        {
            PointF wpTopLeft = WorldPixelTopLeft;
            return new PointF(wpTopLeft.X + screenPixelX / Scale, wpTopLeft.Y + screenPixelY / Scale);
        }

        /// <summary>
        /// Delegates the projection to the current ChartManager; the other latitude/longitude
        /// conversions here build on this call.
        /// </summary>
        public PointF LatitudeLongitudeToGlobalPixel(double latitude, double longitude)
        {
            return _chartManager.LatitudeLongitudeToPixelF(latitude, longitude, true);
        }

        public PointF LatitudeLongitudeToGlobalPixel(Location location)
        {
            return LatitudeLongitudeToGlobalPixel(location.Latitude, location.Longitude);
        }

        /// <summary>
        /// Latitude/longitude to global pixel, then global pixel to screen.
        /// </summary>
        public PointF LatitudeLongitudeToScreen(Location location)
        {
            return WorldToScreen(LatitudeLongitudeToGlobalPixel(location));
        }


        public PointF LatitudeLongitudeToScreen(double latitude, double longitude)
        {
            return WorldToScreen(LatitudeLongitudeToGlobalPixel(latitude, longitude));
        }

        /// <summary>
        /// Puts the point at the screen centre. For an 800x600 screen at Scale 0.5, the
        /// half-extents are 800 and 600 global pixels, so centring on (5000, 5000) sets the
        /// top-left to (4200, 4400). Does not invalidate; callers that need a repaint do that
        /// themselves.
        /// </summary>
        public void CentreOnGlobalPixel(PointF globalPixelPoint)
        {
            //Get world pixels covered by current visible area
            float worldPixelsToScreenWidth = ScreenSize.Width / Scale / 2f;
            float worldPixelsToScreenHeight = ScreenSize.Height / Scale / 2f;
            WorldPixelTopLeft = new PointF(globalPixelPoint.X - worldPixelsToScreenWidth, globalPixelPoint.Y - worldPixelsToScreenHeight);
        }

        private ApproachPlateInfoToFile _activeApproachPlate;
        /// <summary>
        /// Setting null clears both the plate and its brush. Otherwise the setter computes the
        /// plate's global-pixel bounds from its corner coordinates, loads its bitmap into a
        /// TextureBrush, and zooms the map to show it.
        /// </summary>
        public ApproachPlateInfoToFile ActiveApproachPlate
        {
            get
            {
                return _activeApproachPlate;
            }
            set
            {
                if (value == null)
                {
                    _activeApproachPlate = null;
                    _activeApproachPlateImage = null;
                    return;
                }

                _activeApproachPlate = value;

                var topLeftPixel = _chartManager.LatitudeLongitudeToPixelF(value.ApproachPlateInfo.TopLatitude, value.ApproachPlateInfo.LeftLongitude, true);
                var bottomRightPixel = _chartManager.LatitudeLongitudeToPixelF(value.ApproachPlateInfo.BottomLatitude, value.ApproachPlateInfo.RightLongitude, true);

                _activeApproachPlateGlobalPixelBounds = new RectangleF(topLeftPixel, new SizeF(bottomRightPixel.X - topLeftPixel.X, bottomRightPixel.Y - topLeftPixel.Y));

                var bitmap = PRITEDEX.Freedom.DataAccess.ApproachPlates.ApproachPlateReader.GetMapTileForApproachPlate(_activeApproachPlate.ApproachPlateFilePath, _activeApproachPlate.ApproachPlateInfo, false).ToManagedBitmap();
                // Rotate180FlipX has the same result as a vertical flip, so the bitmap is turned
                // upside down before it becomes the brush texture.
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                _activeApproachPlateImage = new TextureBrush(bitmap);

                var centreRect = _activeApproachPlateGlobalPixelBounds;
                // Inflates by 25% of the size on each side, so a plate 400 global pixels wide is
                // framed in 600.
                centreRect.Inflate(centreRect.Width * 0.25f, centreRect.Height * 0.25f);
                // Changes Scale and position only; this setter does not invalidate the map.
                ZoomToGlobalPixelRect(centreRect);
            }
        }

        /// <summary>
        /// Skipped entirely when no plate is active or when the plate's screen rectangle does not
        /// touch the visible area.
        /// </summary>
        private void DrawApproachPlate(Graphics graphics)
        {
            if (_activeApproachPlate != null)
            {
                var topLeftOnScreen = GlobalPixelLocationToScreen(_activeApproachPlateGlobalPixelBounds.Location);
                var bottomRightOnScreen = GlobalPixelLocationToScreen(_activeApproachPlateGlobalPixelBounds.Right, _activeApproachPlateGlobalPixelBounds.Bottom);

                var screenBounds = new RectangleF(topLeftOnScreen, new SizeF(bottomRightOnScreen.X - topLeftOnScreen.X, bottomRightOnScreen.Y - topLeftOnScreen.Y));

                if (screenBounds.IntersectsWith(new RectangleF(0, 0, ScreenSize.Width, ScreenSize.Height)))
                {
                    _activeApproachPlateImage.TranslateTransform(topLeftOnScreen.X, topLeftOnScreen.Y);
                    // Stretches the brush texture so the whole plate image fills its screen
                    // rectangle at the current scale.
                    _activeApproachPlateImage.ScaleTransform(screenBounds.Width / _activeApproachPlateImage.Image.Width, screenBounds.Height / _activeApproachPlateImage.Image.Height);                
                    graphics.FillRectangle(_activeApproachPlateImage, screenBounds);
                    ///Seems to be a bug in the TextureBrush implementation - it is remembering the modifcations
                    ///that were applied in the previous iteration.
                    _activeApproachPlateImage.Transform = new System.Drawing.Drawing2D.Matrix();
                }     
            }
        }
        
        private RectangleF _activeApproachPlateGlobalPixelBounds;
        private TextureBrush _activeApproachPlateImage;

        /// <summary>
        /// Keeps the same world point at the screen centre. A scale outside the exclusive MIN_ZOOM
        /// to MAX_ZOOM range is ignored without any change or repaint.
        /// </summary>
        public void ZoomOnCentreTo(float newScale)
        {
            // Captured before Scale changes, because ScreenToWorld depends on Scale.
            PointF worldCentre = ScreenToWorld(new Point(ScreenSize.Width / 2, ScreenSize.Height / 2));
            if (newScale > MIN_ZOOM && newScale < MAX_ZOOM)
            {
                Scale = Math.Max(MIN_ZOOM, newScale);
                CentreOnGlobalPixel(worldCentre);
                _invalidateMapAction();
            }
        }

        /// <summary>
        /// Doubles Scale around the current centre. No MAX_ZOOM clamp is applied here.
        /// </summary>
        public void ZoomIn()
        {
            PointF worldCentre = ScreenToWorld(new Point(ScreenSize.Width / 2, ScreenSize.Height / 2));
            Scale = Scale * 2;
            CentreOnGlobalPixel(worldCentre);
            _invalidateMapAction();

        }

        public void ZoomOut()
        {
            PointF worldCentre = ScreenToWorld(new Point(ScreenSize.Width / 2, ScreenSize.Height / 2));
            // Halves Scale, but never below MIN_ZOOM.
            Scale = Math.Max(MIN_ZOOM, Scale = Scale / 2);
            CentreOnGlobalPixel(worldCentre);
            _invalidateMapAction();
        }

        /// <summary>
        /// The clicked point is captured at the old scale. ZoomIn doubles Scale around the old
        /// centre, and then the view is re-centred on the clicked point, so it becomes the new
        /// centre at twice the scale.
        /// </summary>
        public void ZoomCentreOnScreen(Point screenPoint)
        {
            PointF canvasRelativeCenter = ScreenToWorld(screenPoint);
            ZoomIn();
            CentreOnGlobalPixel(canvasRelativeCenter);
            _invalidateMapAction();
        }

        /// <summary>
        /// Moves the view only; no invalidate is requested.
        /// </summary>
        public void CentreOnScreen(PointF screenPoint)
        {
            CentreOnGlobalPixel(ScreenToWorld(screenPoint));
        }

        public PointF WorldToScreen(float x, float y)
        {
            return WorldToScreen(new PointF(x, y));
        }

        /// <summary>
        /// Subtracts the viewport's global-pixel top-left, then multiplies by Scale.
        /// </summary>
        public PointF WorldToScreen(PointF world)
        {
            float globalPixelsToWorldPixelsX = world.X - WorldPixelTopLeft.X;
            float globalPixelsToWorldPixelsY = world.Y - WorldPixelTopLeft.Y;
            return new PointF(globalPixelsToWorldPixelsX * Scale, globalPixelsToWorldPixelsY * Scale);
        }

        /// <summary>
        /// Divides by Scale, then adds the top-left. The Point overload below does the same with
        /// integer input.
        /// </summary>
        public PointF ScreenToWorld(PointF screen)
        {
            return new PointF((screen.X / Scale) + WorldPixelTopLeft.X, (screen.Y / Scale) + WorldPixelTopLeft.Y);
        }

        public PointF ScreenToWorld(Point screen)
        {
            return new PointF((screen.X / Scale) + WorldPixelTopLeft.X, (screen.Y / Scale) + WorldPixelTopLeft.Y);
        }

        /// <summary>
        /// Screen pixels are turned into global pixels before moving the viewport. At Scale 0.5, x
        /// = 10 moves the top-left 20 global pixels right, and the content shifts left on screen.
        /// </summary>
        public void PanBy(float x, float y)
        {
            float panX = x / Scale;
            float panY = y / Scale;
            WorldPixelTopLeft = new PointF(WorldPixelTopLeft.X + panX, WorldPixelTopLeft.Y + panY);
        }

        //The @mouseLocation will end up in the same 'world pixel' location after the zoom has occurred. Works well for mouse wheel/clicks to zoom.
        public void ZoomPanOnLocation(Point mouseLocation, bool zoomIn)
        {
            // Captured before Scale changes. After the zoom, the top-left is set to this world
            // point and the view is panned back by the mouse offset at the new scale. For example,
            // mouse (100, 50) over world (2000, 1000) at new Scale 0.5 gives top-left (1800, 900),
            // and the point maps back to (100, 50).
            PointF mouseWorldLocation = ScreenToWorld(mouseLocation);
            // With a multiplier of 0.25, zooming in multiplies Scale by 1.25 and zooming out by
            // 0.75, floored at MIN_ZOOM.
            if (zoomIn)
                Scale += Scale * (float)DisplaySettings.Current.MouseZoomMultiplier;
            else
                Scale = Math.Max(MIN_ZOOM, Scale - Scale * (float)DisplaySettings.Current.MouseZoomMultiplier);

            // The upper clamp runs for both directions after the step.
            Scale = Math.Min(MAX_ZOOM, Scale);

            WorldPixelTopLeft = mouseWorldLocation;
            PanBy(-mouseLocation.X, -mouseLocation.Y);
            _invalidateMapAction();
        }

        /// <summary>
        /// Screen to global pixel with the current viewport, then global pixel to
        /// latitude/longitude through the ChartManager.
        /// </summary>
        public Location ScreenToLatitudeLongitude(PointF screenPoint)
        {
            return _chartManager.PixelToLatitudeLongitude(ScreenPixelLocationToGlobal(screenPoint), true);
        }

        public Location ScreenToLatitudeLongitude(float screenPointX, float screenPointY)
        {
            return _chartManager.PixelToLatitudeLongitude(ScreenPixelLocationToGlobal(screenPointX, screenPointY), true);
        }

        /// <summary>
        /// Gives the extension references back to this engine. Must be called before Setup for the
        /// extension to be set up. Dictionary.Add throws if an extension of the same runtime type
        /// is already registered.
        /// </summary>
        public void AddMapExtension(MapExtension mapExtension)
        {
            mapExtension.MapSceneManager = this;
            mapExtension.MapEngine = this;
            _mapExtensions.Add(mapExtension.GetType(), mapExtension);
        }

        public bool HasMapExtension<T>() where T : MapExtension
        {
            return _mapExtensions.ContainsKey(typeof(T));
        }

        public T GetMapExtension<T>() where T : MapExtension
        {
            // Looks up the exact type T, so an extension registered under a subclass is not found
            // by its base type. Returns null when absent.
            return _mapExtensions.Keys.Contains(typeof(T)) ? (T)_mapExtensions[typeof(T)] : default(T);
        }

        /// <summary>
        /// Read by the location-changed handler to decide whether each new fix re-centres the map.
        /// </summary>
        public bool LockToGps
        { get; set; }

        public void CentreOnCurrentLocation()
        {

        }

        // Center on a specific location
        public void CentreOnLatitudeLongitude(double latitude, double longitude, bool offsetToTrack, bool animated = true)
        {
            CentreOnLocation(new Location(latitude, longitude, 0));
        }

        public void CentreOnLatitudeLongitude(double latitude, double longitude, bool offsetToTrack, double speedMetresPerSecond, float courseDegrees)
        {
            CentreOnLocation(new Location(latitude, longitude, 0));
        }

        /// <summary>
        /// Centres on the point's global pixel and asks the host to repaint; the
        /// CentreOnLatitudeLongitude overloads and UpdateFollow all end here.
        /// </summary>
        public void CentreOnLocation(Location location)
        {
            CentreOnGlobalPixel(_chartManager.LatitudeLongitudeToPixelF(location.Latitude, location.Longitude, true));
            _invalidateMapAction();
        }

        public Location CentreLocation
        {
            get
            {
                // CanvasSize equals ScreenSize, so this is the latitude/longitude under the screen
                // centre.
                var middle = ScreenToWorld(new PointF(CanvasSize.Width / 2, CanvasSize.Height / 2));
                return _chartManager.PixelToLatitudeLongitude(middle, true);
            }
        }

        // Zoom to a specific set of pixel bounds
        public void ZoomToGlobalPixelRect(RectangleF rect, float paddingMultiplier = 1f)
        {
            // Inflate grows each side by size * (multiplier - 1). The default 1 adds nothing, and
            // 1.2 turns a rect 1000 wide into 1400.
            paddingMultiplier--;
            rect.Inflate(rect.Width * paddingMultiplier, rect.Height * paddingMultiplier);
            var hRatio = ScreenSize.Width / rect.Width;
            var vRatio = ScreenSize.Height / rect.Height;
            // Takes the smaller ratio so the whole rect fits in both directions. An 800x600 screen
            // and a 1600x1600 rect give 0.5 and 0.375, so Scale becomes 0.375. No zoom clamp or
            // invalidate happens here.
            this.Scale = hRatio < vRatio ? hRatio : vRatio;
            CentreOnGlobalPixel(new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
        }

        // The bounds provided must be in 900913 / SphericalMercator co-ordinates
        void ZoomToSmcBounds(PrecisionPoint topLeftSmc, PrecisionPoint bottomRightSmc, float paddingMultiplier = 1f)
        {
            PointF topLeftPx = _chartManager.ProjectedToPixel(topLeftSmc);
            PointF bottomRightPx = _chartManager.ProjectedToPixel(bottomRightSmc);

            // The rectangle's top is the projected bottom-right corner's pixel Y, and its height
            // is topLeft.Y - bottomRight.Y. The height is positive only when the top-left corner
            // maps to the larger pixel Y.
            var globalPixelBounds = new RectangleF(topLeftPx.X, bottomRightPx.Y, bottomRightPx.X - topLeftPx.X, topLeftPx.Y - bottomRightPx.Y);
            ZoomToGlobalPixelRect(globalPixelBounds, paddingMultiplier);

        }

        /// <summary>
        /// The corners are taken as (X, Y) and (X + Width, Y + Height) of the given rectangle.
        /// </summary>
        public void ZoomToSmcRect(RectangleF rect, float paddingMultiplier = 1f)
        {
            var topLeftSmc = new PrecisionPoint(rect.X, rect.Y);
            var bottomRightSmc = new PrecisionPoint(rect.X + rect.Width, rect.Y + rect.Height);
            ZoomToSmcBounds(topLeftSmc, bottomRightSmc, paddingMultiplier);
        }

        public void ZoomToSmcRect(PrecisionRectangle rect, float paddingMultiplier = 1f)
        {
            ZoomToSmcBounds(rect.TopLeft, rect.BottomRight, paddingMultiplier);
        }

        public void ZoomToGeoRegion(Garvelin.Components.Common.Region region, float paddingMultiplier = 1f)
        {
            // The region is first converted to a spherical-mercator rectangle, then zoomed like
            // any other such rect.
            ZoomToSmcRect(region.ToSphericalMercatorRect(), paddingMultiplier);
        }

        // Forces a Background Rebuild
        public void RefreshTileLayer()
        {
            // Same source choice as Paint, but renders for exactly the visible screen with no
            // padding.
            if (ApplicationSettings.Current.UseOnlineMaps == OnOff.Off || !Reachability2.Instance.IsReachable)
            {
                _tileImageRenderer.PaintImage(CoordinateConvertor);
            }
            else
            {
                _streamedTileImageRenderer.PaintImage(CoordinateConvertor);
            }
        }

        ///Refresh normally means a full repaint, but in our case, a full repaint would
        ///cause the background yo rebuild. Instead, when SceneChanged is events are 
        ///raised, we want to repaint the screen and update the dynamic layer, but,
        ///not repaint the background layers.
        public void RefreshDynamicLayer()
        {
            // Only asks for a repaint. Paint re-requests background images only when their last
            // render no longer fits the view, so background layers are normally reused.
            _invalidateMapAction();

            if (ApplicationSettings.Current.GroundMode == OnOff.Off && LoadWarningData != null)
                LoadWarningData(this, EventArgs.Empty);
        }

        // Forces a Vector Image layer rebuild
        public void RedrawVectorImage()
        {
            // Renders the vector image for the visible area right away, without Paint's bounds
            // check.
            _vectorSceneImageRenderer.PaintImage(CoordinateConvertor);
        }

        public PointF ToCanvasCoordinate(PrecisionPoint projectionCoordinate)
        {
            // Projected coordinate to global pixel through the ChartManager, then to screen.
            return WorldToScreen(_chartManager.ProjectedToPixel(projectionCoordinate));
        }

        public PointF ToProjectedCoordinate(float latitude, float longitude)
        {
            // Goes latitude/longitude to global pixel to screen, the same path as
            // LatitudeLongitudeToScreen, and returns a screen position.
            return WorldToScreen(_chartManager.LatitudeLongitudeToPixelF(latitude, longitude, true));
        }

        public System.Drawing.Point ToCanvasCoordinate(Garvelin.Components.Common.Location location)
        {
            // Goes through the spherical-mercator overload, then rounds to the nearest whole
            // pixel.
            var canvasPoint = ToCanvasCoordinate(location.ToSphericalMercator());
            return new System.Drawing.Point((int)Math.Round(canvasPoint.X), (int)Math.Round(canvasPoint.Y));
        }

        public System.Drawing.Point ToCanvasCoordinate(double lat, double lon)
        {
            var canvasPoint = ToCanvasCoordinate(new Location(lat, lon, 0).ToSphericalMercator());
            return new System.Drawing.Point((int)Math.Round(canvasPoint.X), (int)Math.Round(canvasPoint.Y));
        }

        public Garvelin.Components.Common.Location ToWorldCoordinate(System.Drawing.Point canvasCoordinate)
        {
            // Screen point to global pixel, then to latitude/longitude through the ChartManager.
            var globalPixelPoint = ScreenToWorld(canvasCoordinate);
            return _chartManager.PixelToLatitudeLongitude(globalPixelPoint, true);
        }

        public int ProjectionId { get { return -1; } } // Projection unused in freedom-ios projection (websmc simple)

        public PrecisionPoint ToProjectedCoordFromSphericalMercator(double x, double y)
        {
            // Returns the inputs unchanged as a PrecisionPoint.
            return new PrecisionPoint(x, y);
        }

        /// <summary>
        /// Projected coordinates of the screen's top-left and bottom-right corners, reached through
        /// global pixels.
        /// </summary>
        PrecisionPoint ProjectedTopLeft { get { return _chartManager.PixelToProjected(ScreenPixelLocationToGlobal(PointF.Empty)); } }
        PrecisionPoint ProjectedBottomRight { get { return _chartManager.PixelToProjected(ScreenPixelLocationToGlobal(new PointF(ScreenSize.Width, ScreenSize.Height))); } }

        public RectangleF ProjectedRect
        {
            get
            {
                var topLeft = ProjectedTopLeft;
                var bottomRight = ProjectedBottomRight;
                // Starts at the bottom corner's projected Y, with height top Y minus bottom Y. The
                // height is positive when projected Y grows upward while screen Y grows downward.
                return new RectangleF((float)topLeft.X, (float)bottomRight.Y, (float)(bottomRight.X - topLeft.X), (float)(topLeft.Y - bottomRight.Y));
            }
        }

        public float RotationRadians
        {
            // Always 0; the converters built here also pass rotation 0.
            get { return 0f; }
        }

        public SizeF CanvasSize
        {
            get { return new SizeF(ScreenSize.Width, ScreenSize.Height); }
        }

        public bool EnableRendering { get; set; }

        public CurrentLocationManager CurrentLocationManager
        {
            get
            {
                // Created lazily on first access, so the LocationChanged handler is subscribed
                // only once.
                if (_currentLocationManager == null)
                {
                    _currentLocationManager = new CurrentLocationManager();
                    _currentLocationManager.LocationChanged += _currentLocationManager_LocationChanged;
                }
                return _currentLocationManager;
            }
        }

        /// <summary>
        /// Each fix triggers a repaint, and may raise LoadWarningData. While LockToGps is set, it
        /// also re-centres the map on the fix.
        /// </summary>
        private void _currentLocationManager_LocationChanged(object sender, LocationChangedEventArgs e)
        {
            this.RefreshDynamicLayer();

            if (LockToGps)
            {
                CentreOnLocation(new Location(e.Location.Coordinate.Latitude, e.Location.Coordinate.Longitude, (float)e.Location.Altitude));
            }
        }

        public string LastSnapToItemName { get; set; }

        public Distance ViewpointAltitude
        {
            get
            {
                // View point is 180 degrees opposite of canvas point. Use horizontal center.
                PointF leftCenter = new PointF(0, ScreenSize.Height / 2f);
                // Measures the ground distance across the full screen width along its vertical
                // middle.
                PointF rightCenter = new PointF(ScreenSize.Width, ScreenSize.Height / 2f);
                var leftCenterLocation = ScreenToLatitudeLongitude(leftCenter);
                var rightCenterLocation = ScreenToLatitudeLongitude(rightCenter);

                return CalculationService.DistanceBetween(leftCenterLocation, rightCenterLocation);
            }
        }

        /// <summary>
        /// Read from the vector image renderer rather than from the field.
        /// </summary>
        public VectorScenePainter VectorScenePainter { get { return _vectorSceneImageRenderer.VectorScenePainter; } }
        public VectorSceneImageRenderer VectorSceneImageRenderer { get { return _vectorSceneImageRenderer; } }
        public StreamedTileImageRenderer StreamedTileImageRenderer { get { return _streamedTileImageRenderer; } }

        public void UpdateFollow(float heading, double latitude, double longitude, Speed speed)
        {
            // Re-centres on the given position through CentreOnLatitudeLongitude with
            // offsetToTrack false.
            CentreOnLatitudeLongitude(latitude, longitude, false, true);
        }
    }
}
