using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Vector.Internal;
using Garvelin.Vector.Structure;
using Garvelin.Vector.Domain;
using PRITEDEX.Freedom.Drawing;


namespace Garvelin.Vector
{
    /// <summary>
    /// VectorManager is the main class which must be used to interface with the vector renderers.
    /// 
    /// Renderers are registered with the manager by name. The manager loads the vector tiles each
    /// renderer requires, ordered by load priority, and then renders the scene, drawing NOTAM
    /// renderers in a first transparent pass before all renderers are drawn.
    /// 
    /// The VectorManager should be considered a singleton and used through <see cref="Instance"/>.
    /// </summary>
    public class VectorManager : IDisposable
    {
        /// <summary>
        /// The static constructor logs the failure and rethrows it. Any later access to the type
        /// then fails with TypeInitializationException.
        /// </summary>
        [NotNull]
        public static readonly VectorManager Instance;

        static VectorManager()
        {
            DefaultFont = new Font(FontFamily.GenericSansSerif, 10f, FontStyle.Bold);
            try
            {
                Instance = new VectorManager();
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("Failed to instantiate vector manager.", e);
                throw;
            }
        }

        private readonly ConcurrentDictionary<object, IVectorRenderer> _renderers = new ConcurrentDictionary<object, IVectorRenderer>();

        [CanBeNull]
        private ICoordinateConverter _coordinateConverter;

        public static Font DefaultFont;
        private bool _disposed;
        private bool _disposing;

        private VectorManager()
        {
        }

        public bool RenderReady
        {
            get { return _renderReady; }
            private set { _renderReady = value; }
        }

        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        internal void PauseLoadThread()
        {
            // nop
        }

        internal void ResumeLoadThread()
        {
            // nop
        }

        public void AddRenderer([NotNull] IVectorRenderer renderer)
        {
            // Renderers are keyed by Name. A second renderer with the same name is ignored without
            // any error.
            _renderers.TryAdd(renderer.Name, renderer);
        }

        public void ClearRenderers()
        {
            _renderers.Clear();
        }

        public void ClearCache()
        {
            foreach (var renderer in _renderers)
            {
                renderer.Value.ClearCache();
            }
        }

        public void SetRendererZoomLevel<R>(int zoomLevel) where R : IVectorDefinition
        {
            foreach (var renderer in _renderers)
            {
                if (renderer.Value is VectorRenderer<R>)
                {
                    renderer.Value.ZoomLevel = zoomLevel;
                }
            }
        }

        public VectorRenderer<R> GetRenderer<R>() where R : IVectorDefinition
        {
            foreach (var renderer in _renderers)
            {
                if (renderer.Value is VectorRenderer<R>)
                {
                    return renderer.Value as VectorRenderer<R>;
                }
            }
            return null;
        }

        public int RemoveRenderer<R>() where R : IVectorDefinition
        {
            // This stays -1 on every path, whether or not a renderer was removed.
            int rendererCount = -1;

            foreach (var renderer in _renderers)
            {
                if (renderer.Value is VectorRenderer<R>)
                {
                    IVectorRenderer val;
                    // Removing while enumerating a ConcurrentDictionary does not throw. The loop
                    // still stops after the first match.
                    _renderers.TryRemove(renderer.Key, out val);
                    break;
                }
            }
            return rendererCount;
        }

        [CanBeNull]
        public VectorFilters<R> GetFilter<R>() where R : IVectorDefinition
        {
            var renderer = GetRenderer<R>();
            // This returns null when no renderer of type R is registered.
            return renderer == null ? null : renderer.Filter;
        }

        private void ReloadThreadExecution()
        {
            // _disposing is only set by an explicit Dispose. Until then this loop keeps running,
            // and it logs each failure and retries immediately.
            while (!_disposing)
            {
                try
                {
                    ExecuteReload();
                }
                catch (Exception e)
                {
                    Logging.Instance.LogError("Fatal error in vector tile loader.", e);
                }
            }
        }

        #region Context Menu

        /// <summary>
        /// Iterates the display list to identify renderers that match the supplied generic Vector renderer type
        /// if a match is found, the relevant renderer is asked to append shapes that are near it's rendering coordinates
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="location"></param>
        public List<Object> GetEntitiesNearPointTooltip<T>(Location location) where T : IVectorDefinition
        {
            // This stays null, not an empty list, when no renderer of type T is registered.
            List<object> ret = null;

            foreach (var renderer in _renderers)
            {
                if (renderer.Value is VectorRenderer<T>)
                {
                    ret = renderer.Value.GetEntitiesNearPointTooltip(location);
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Iterates the display list to identify renderers that match the supplied generic Vector renderer type
        /// if a match is found, the relevant renderer is asked to append shapes that are near it's rendering coordinates
        /// </summary>
        /// <typeparam name="R"></typeparam>
        /// <param name="location"></param>
        public List<Object> PopulateDeviceContextMenu<R>(Location location) where R : IVectorDefinition
        {
            List<object> ret = null;

            foreach (var renderer in _renderers)
            {
                if (renderer.Value is VectorRenderer<R>)
                {
                    ret = renderer.Value.PopulateDeviceContextMenu(location);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Iterate all the renderers calling which ever ones are airspace and NOTAMs to add their
        /// click shapes into the menu context
        /// </summary>
        /// <param name="menuContext"></param>
        /// <returns></returns>
        public int PopulateContextMenu(IMenuContext menuContext)
        {
            int ret = 0;

            foreach (var renderer in _renderers)
            {
                // Only renderers whose names contain "Airspace" or "Notams" add click shapes. The
                // returned count is always 0.
                if (renderer.Value.Name.Contains("Airspace") || renderer.Value.Name.Contains("Notams"))
                    renderer.Value.PopulateContextMenu(menuContext);
            }

            return ret;
        }

        /// <summary>
        /// Iterate all the renderers calling the appropriate method on each to build the filter menu
        /// </summary>
        /// <param name="menuContext"></param>
        public void PopulateFiltersMenu(IMenuContext menuContext)
        {
            foreach (var renderer in _renderers)
            {
                renderer.Value.PopulateFiltersMenu(menuContext);
            }
        }

        #endregion

        #region Rendering members

        /// <summary>
        /// ExecuteReload enforces that vectors are rendered in the order specified IE. render priority.
        /// </summary>
        private IList<IVectorRenderer> ExecuteReload()
        {
            ThreadWait();

            // No converter exists until the first RenderScene has finished, so the first frame
            // loads and draws nothing.
            if (_coordinateConverter == null)
            {
                PauseLoadThread();
                return new List<IVectorRenderer>();
            }

            var rendererList = new List<IVectorRenderer>(6);
            foreach (var renderer in _renderers)
            {
                // Renderers that will not draw have their caches cleared, so hidden layers release
                // their tiles.
                if (renderer.Value.ShouldRender)
                {
                    rendererList.Add(renderer.Value);
                }
                else
                {
                    renderer.Value.ClearCache();
                }
            }
            // Sorting decides the order in which renderers start in Parallel.ForEach, and the
            // order in which RenderScene draws. It does not make loading run in sequence.
            rendererList.Sort((one, two) => one.LoadPriority.CompareTo(two.LoadPriority));
            var loaded = 0;
            // One renderer's failure is caught and logged inside its own task, so the other
            // renderers still load.
            Parallel.ForEach(rendererList, renderer =>
            {
                try
                {
                    ThreadWait();
                    var list = renderer.GetRequiredNodes();
                    for (var i = 0; i < list.Count; ++i)
                    {
                        ThreadWait();

                        renderer.LoadVectorTile(list[i]);
                        _renderReady = true;
                        // This counter and _renderReady are written from several threads without
                        // synchronisation. The counter is only checked against zero.
                        loaded++;
                    }
                }
                catch (Exception ex)
                {
                    if (renderer != null)
                        Logging.Instance.LogError("VectorManager.ExecuteReload() " + renderer.GetType().Name, ex);
                    else
                        Logging.Instance.LogError("VectorManager.ExecuteReload() : null renderer!!", ex);
                }
            });

            // If we couldn't load anything, then just sleep.
            if (loaded == 0)
            {
                PauseLoadThread();
            }

            return rendererList;
        }


        private void ThreadWait()
        {
            // nop
        }

        #endregion

        #region Disposal

        ~VectorManager()
        {
            DisposeObject(false);
        }

        private void DisposeObject(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                _disposing = true;
            }
            _disposed = true;
        }

        #endregion

        #region Render Scene and Async member functions

        public void RenderScene(Graphics graphics, ICoordinateConverter coordinateConverter)
        {
            // The returned list is already filtered to renderers that should draw and sorted by
            // load priority, so the drawing order follows that priority.
            var list = ExecuteReload();
            for (var i = 0; i < list.Count; ++i)
            {
                var renderer = list[i];
                if (renderer.Name.Contains("NotamDefinition"))
                {
                    // Renderer NOTAM polygons in transparent
                    try
                    {
                        // SourceCopy replaces the target pixels instead of blending with them, so
                        // NOTAM polygons clear what lies beneath them. SourceOver is restored
                        // afterwards so the later layers blend normally.
                        graphics.CompositingMode = CompositingMode.SourceCopy;
                        renderer.RenderScene(graphics, coordinateConverter, true);
                        graphics.CompositingMode = CompositingMode.SourceOver;
                    }
                    catch (Exception ex)
                    {
                        if (renderer != null)
                            Logging.Instance.LogError("VectorManager.RenderScene() - " + renderer.Name, ex);
                        else
                            Logging.Instance.LogError("VectorManager.RenderScene() - undefined renderer no. " + i, ex);
                    }
                }
            }

            // NOTAM renderers are drawn a second time here, in normal mode, on top of the
            // transparent pass.
            for (int i = 0; i < list.Count; i++)
            {
                var renderer = list[i];
                try
                {
                    renderer.RenderScene(graphics, coordinateConverter, false);
                }
                catch (Exception ex)
                {
                    if (renderer != null)
                        Logging.Instance.LogError("VectorManager.RenderScene() - " + renderer.Name, ex);
                    else
                        Logging.Instance.LogError("VectorManager.RenderScene() - undefined renderer no. " + i, ex);
                }
            }
            
            // The converter is stored only after drawing, so the next frame's reload uses this
            // frame's projection.
            _coordinateConverter = coordinateConverter;

            _renderReady = false;
        }

        public void InvalidateCache()
        {
            foreach (KeyValuePair<object, IVectorRenderer> renderer in _renderers)
            {
                renderer.Value.InvalidateCache();
            }
        }

        /// <summary>
        /// Called by the Map View <b>When the map is moving horizontally</b> and we want to inform the
        /// renderers of the change.  The value returned is the rendering zoom we are expecting to draw at.
        /// This must be called before an asynch request is actually invoked.
        /// </summary>
        public int SetView(Rectangle clipRegion, PRITEDEX.Freedom.Drawing.RectangleF smcExtent)
        {
            int zoom = -1;
            foreach (KeyValuePair<object, IVectorRenderer> renderer in _renderers)
            {
                renderer.Value.CanvasRegion = clipRegion;
                renderer.Value.SmcViewRegion = smcExtent;

                // The value returned is the zoom of whichever renderer was enumerated last, or -1
                // when none are registered.
                zoom = renderer.Value.ZoomLevel;
            }
            return zoom;
        }

        private bool _renderReady;

        #endregion

        public IList<VectorWrapper<T>> GetCachedShapes<T>(Location location, float tolerance)
            where T : IVectorDefinition
        {
            // The click location is projected into spherical Mercator so it matches the coordinate
            // space of the cached shapes. The tolerance is applied in that space.
            PrecisionPoint precisionPoint = SphericalMercator.LatLonToProjection(location.Latitude, location.Longitude, true);
            PointF paddedClickPoint = new PointF((float)precisionPoint.X, (float)precisionPoint.Y);

            var ret = new List<VectorWrapper<T>>();
            foreach (var renderer in _renderers)
            {
                if (renderer.Value is VectorRenderer<T>)
                    ret.AddRange(((VectorRenderer<T>)renderer.Value).GetEntitiesNearPoint(paddedClickPoint, tolerance));
            }
            return ret;
        }
    }
}
