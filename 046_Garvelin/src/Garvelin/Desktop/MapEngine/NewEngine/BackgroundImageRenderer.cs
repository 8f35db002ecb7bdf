/*
 * Renders a map image on a worker thread into one of two ImagePosition buffers, then swaps them so
 * readers get a finished image. PaintImage stores the converter and canvas size and launches
 * RunPaintThread through the task launcher service, or does nothing if a paint is already pending.
 * RunPaintThread paints the inactive buffer through the subclass's Paint and stores its bitmap,
 * brush, bounds and scale. It then swaps active and inactive under lock(this) and raises
 * RenderComplete. GetLastImage marks the active buffer as in use until ReturnImage clears the
 * mark, and a paint aimed at a marked buffer is dropped.
 */
using System;
using System.Drawing;
using System.Threading;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Services;
using Garvelin.Desktop.MapEngine;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Common;
using RectangleF = System.Drawing.RectangleF;

namespace Garvelin.Desktop.MapEngine.NewEngine
{
    /// <summary>
    /// This is designed to Render Vector Scene on a different Thread
    /// using two Images(Active - Inactive) for reducing the Flicker
    /// by the fact that it's guaranteed that Active Image is not under
    /// modification.
    /// </summary>
    public abstract class BackgroundImageRenderer : ICoordinateConverter
    {
        /// <summary>
        /// 0 when idle, 1 while a paint is queued or running. PaintImage sets it with
        /// CompareExchange, and RunPaintThread resets it when it finishes, gives up on a held
        /// buffer or sees Paint throw.
        /// </summary>
        private int _isPainting;
        /// <summary>
        /// Active is the buffer handed to readers; inactive is the one the next render paints. The
        /// two swap roles after each completed render.
        /// </summary>
        private ImagePosition _activeImageLocation;
        private ImagePosition _inactiveImageLocation;

        private readonly ITaskLauncherService _taskLauncher;

        /// <summary>
        /// Truncated canvas size written by PaintImage and read on the worker thread to decide
        /// whether the buffer's bitmap can be reused.
        /// </summary>
        private volatile int _canvasWidth;
        private volatile int _canvasHeight;
        private SizeF _canvasSize;
        private AreaCoordinateConvertor _coordinateConvertor;

        protected BackgroundImageRenderer()
        {
            _activeImageLocation = new ImagePosition(0);
            _inactiveImageLocation = new ImagePosition(1);
            _taskLauncher = UIContext.Actx.GetService<ITaskLauncherService>(false);
        }

        public void PaintImage(AreaCoordinateConvertor coordinateConvertor)
        {
            // A call that arrives while a render is pending is dropped, not queued, so only the
            // latest converter after it finishes is used.
            if (Interlocked.CompareExchange(ref _isPainting, 1, 0) != 0)
                return;
            _coordinateConvertor = coordinateConvertor;
            // The cast truncates, so a canvas 800.7 wide gives an 800-pixel bitmap.
            _canvasWidth = (int)coordinateConvertor.CanvasSize.Width;
            _canvasHeight = (int)coordinateConvertor.CanvasSize.Height;
            _canvasSize = coordinateConvertor.CanvasSize;
            _taskLauncher.LaunchAction(RunPaintThread);
        }

        private void RunPaintThread()
        {
            var srcCoordinateConvertor = _coordinateConvertor;
            var destImageLocation = _inactiveImageLocation;
            // A reader holds this buffer through GetLastImage, so repainting it would change the
            // image under them. The render is abandoned and the busy flag is cleared so a later
            // PaintImage can retry.
            if (destImageLocation.RedrawingDisabled) {
                Interlocked.Exchange(ref _isPainting, 0);
                Console.WriteLine("\t++++ Cannot redraw image location: {0}", destImageLocation.Id);
                return;
            }

            // Keeps the existing bitmap only if its size still matches the canvas. After a resize
            // from 800x600 to 1024x768, a new bitmap is allocated.
            var newManagedImage = (destImageLocation.ManagedImage == null ||
                                   destImageLocation.ImageWidth != _canvasWidth ||
                                   destImageLocation.ImageHeight != _canvasHeight)
                                        ? new Bitmap(_canvasWidth, _canvasHeight)
                                        : destImageLocation.ManagedImage;
            // If Paint throws, the busy flag is released before rethrowing, so later PaintImage
            // calls are not blocked for good.
            try
            {
                using (var drawGraphics = Graphics.FromImage(newManagedImage))
                {
                    Paint(drawGraphics, srcCoordinateConvertor);
                }
            }
            catch
            {
                Interlocked.Exchange(ref _isPainting, 0);
                throw;
            }
            var newBitmapBrush = new TextureBrush(newManagedImage);

            var newImageWidth = newManagedImage.Width;
            var newImageHeight = newManagedImage.Height;

            destImageLocation.ManagedImage = newManagedImage;
            destImageLocation.ImageWidth = newImageWidth;
            destImageLocation.ImageHeight = newImageHeight;
            destImageLocation.GlobalPixelRect = srcCoordinateConvertor.GlobalPixelBounds;
            destImageLocation.Scale = srcCoordinateConvertor.Scale;
            // The old brush is disposed before the new one takes its place on the buffer.
            if (destImageLocation.BitmapBrush != null) {
                destImageLocation.BitmapBrush.Dispose();
                destImageLocation.BitmapBrush = null;
            }
            destImageLocation.BitmapBrush = newBitmapBrush;
            destImageLocation.LastUpdated = DateTime.Now.Ticks;

            // The swap, the flag reset and the event share the lock taken by GetLastImage,
            // ReturnImage and the Last* properties. A reader therefore sees one buffer with its
            // matching bounds and scale. Handlers run on the worker thread while the lock is held.
            lock (this)
            {
                var tmp = _activeImageLocation;
                _activeImageLocation = _inactiveImageLocation;
                _inactiveImageLocation = tmp;
                Interlocked.Exchange(ref _isPainting, 0);

                // notify that the render is complete
                if (RenderComplete != null)
                    RenderComplete(this, new ImageRenderCompletedEventArgs(destImageLocation));
            }
        }

        /// <summary>
        /// Subclasses draw the whole canvas into the given graphics; this runs on the worker
        /// thread.
        /// </summary>
        protected abstract void Paint(Graphics graphics, AreaCoordinateConvertor coordinateConvertor);
        public event EventHandler<ImageRenderCompletedEventArgs> RenderComplete;

        /// <summary>
        /// Rounds by truncating toward zero, then adds one if the remainder exceeds 0.5. So 3.6
        /// gives 4, 3.5 gives 3, and -2.7 gives -2 because a negative remainder never exceeds 0.5.
        /// </summary>
        private static Point PointFToPoint(PointF pt)
        {
            var ptX = pt.X;
            var ptY = pt.Y;
            var x = (int)ptX;
            var y = (int)ptY;

            if (ptX - x > 0.5)
                x++;

            if (ptY - y > 0.5)
                y++;

            return new Point(x, y);
        }

        #region ICoordinateConverter Members
		/// <summary>
		/// Uses the converter stored by the last PaintImage, so it needs PaintImage to have run at
		/// least once.
		/// </summary>
		public PointF ToCanvasCoordinate(PrecisionPoint world) {
			return _coordinateConvertor.ToCanvasCoordinate(world);
		}

        /// <summary>
        /// Spherical Mercator projection only; it does not depend on the canvas or the stored
        /// converter.
        /// </summary>
        public PointF ToProjectedCoordinate(float latitude, float longitude)
        {
            return SphericalMercator.LatLonToProjection(latitude, longitude).ToPointF();
        }

        /// <summary>
        /// Returns the rounded canvas point, the same as the lat/lon overload.
        /// </summary>
        public Point ToCanvasCoordinate(Location location)
        {
            return ToCanvasCoordinate(location.Latitude, location.Longitude);
        }

        /// <summary>
        /// Projects with spherical Mercator, maps the result onto the canvas with the stored
        /// converter, then rounds with PointFToPoint.
        /// </summary>
        public Point ToCanvasCoordinate(double lat, double lon) {
			return PointFToPoint(ToCanvasCoordinate(SphericalMercator.LatLonToProjection(lat, lon)));
        }

        public Location ToWorldCoordinate(Point canvasCoordinate)
        {
            return null;
        }

        #endregion

        #region ICoordinateConverter Members

        public int ProjectionId
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns the input as is, so spherical Mercator coordinates pass through unchanged.
        /// </summary>
        public PrecisionPoint ToProjectedCoordFromSphericalMercator(double x, double y)
        {
            return new PrecisionPoint(x, y);
        }

        public float RotationRadians
        {
            get { return 0; }
        }

        public SizeF CanvasSize
        {
            get { return _canvasSize; }
        }
        
        #endregion

        /// <summary>
        /// Bounds and scale of the buffer swapped in by the last completed render, read under the
        /// lock so they cannot mix with a swap in progress.
        /// </summary>
        public RectangleF LastImageGlobalPixelBounds { get { lock (this) return _activeImageLocation.GlobalPixelRect; } }

        public float LastScale { get { lock (this) return _activeImageLocation.Scale; } }

        /// <summary>
        /// Callers must hand the result back through ReturnImage. Until then, a render that targets
        /// this buffer after the next swap is abandoned.
        /// </summary>
        public ImagePosition GetLastImage()
        {
            lock (this)
            {
                _activeImageLocation.RedrawingDisabled = true;
                return _activeImageLocation; 
            }
        }

        public void ReturnImage(ImagePosition image)
        {
            lock (this)
            {
                image.RedrawingDisabled = false;
            }
        }
    }
}
