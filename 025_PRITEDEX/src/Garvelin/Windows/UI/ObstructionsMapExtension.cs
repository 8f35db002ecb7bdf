/*
 * Adds obstruction warnings to a map. When the route changes, it evaluates the obstructions in a
 * cone ahead of the current GPS fix and raises activation or deactivation events on the main
 * thread. On a background queue, it evaluates the obstructions along the active route and along a
 * short look-ahead leg. Setup must run first, because it wires the settings, route-change and map
 * warning-data handlers and registers the painters. Both evaluations lock the shared
 * ObstructionAlert instance and set a loading flag, and both entry points return early while that
 * flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Common;
using Garvelin.Core;
using Garvelin.MapEngine;
using Garvelin.Threading;

using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service.Classes;
using PRITEDEX.Freedom.DataAccess.Obstructions;
using Garvelin.iOS.MapEngine;
using Garvelin.Vector.Domain;
using Garvelin.RoutePlan;
using Garvelin.KML;

namespace Garvelin.Windows.UI
{
    public class ObstructionsMapExtension : MapExtension
    {
        public event EventHandler ObstructionWarningActivated;
        public event EventHandler ObstructionWarningDeactivated;

        /// <summary>
        /// Always created in Setup, so it is non-null for any handler that Setup attaches.
        /// </summary>
        WarningObstructionsPainter _warningObstructionsPainter;
        /// <summary>
        /// Stays null unless Setup finds KML files for obstacle warnings, which is why the
        /// LoadWarningData handler checks it before use.
        /// </summary>
        WarningKmlPainter _warningKmlPainter;

        /// <summary>
        /// True only while an evaluation is running under the ObstructionAlert lock; both
        /// evaluation methods skip their work while it is set.
        /// </summary>
        bool _isLoadingObstructions;
        /// <summary>
        /// Null until the first cone evaluation, then replaced with a new list on each successful
        /// evaluation.
        /// </summary>
        List<VectorWrapper<ObstructionDefinition2>> _obstructions;
        /// <summary>
        /// Null until the first background route evaluation completes, and null again after
        /// ClearRouteObstructions.
        /// </summary>
        IList<VectorWrapper<ObstructionDefinition2>> _routeObstructions;
        /// <summary>
        /// Count from the previous non-empty evaluation, reset to 0 when an evaluation finds none;
        /// the activation event fires only when the count changes, so 3 followed by 3 fires once,
        /// while 3 followed by 4 fires twice.
        /// </summary>
        int _lastObstructionCount;

        public IList<VectorWrapper<ObstructionDefinition2>> Obstructions
        {
            get { return this._obstructions; }
        }

        public IList<VectorWrapper<ObstructionDefinition2>> RouteObstructions
        {
            get { return this._routeObstructions; }
        }

        public ObstructionsMapExtension()
        {
        }

        public override void Setup()
        {
            // Later changes copy the setting's new value straight into the filter, while the line
            // below seeds it once with the current value rounded to whole metres.
            SettingsManager.ObstuctionMinHeightSettingChanged += (sender, e) => ObstructionFilterData.MinimumMetres = e.Value;
            ObstructionFilterData.MinimumMetres = (int)Math.Round(SettingsManager.ObstructionMinHeightMetres);

            LoadObstructionsForRoute();

            // Every route change re-runs the cone evaluation, which in turn queues a route
            // evaluation.
            RouteManager.Instance.RouteModified += (object sender, RouteModifiedEventArgs e) => LoadObstructionWarning();

            _warningObstructionsPainter = new WarningObstructionsPainter(this.MapEngine);
            this.DynamicLayerPainters.Add(_warningObstructionsPainter);

            if (KmlManager.Instance.GetKmlFilesForObstacleWarnings().Count > 0)
            {
                this.DynamicLayerPainters.Add(_warningKmlPainter = new WarningKmlPainter(this.MapEngine));
            }
            // When the map asks for warning data, each painter reloads its own warnings; the KML
            // painter also receives the location manager.
            this.MapEngine.LoadWarningData += (s, e) =>
            {
                if (_warningObstructionsPainter != null)
                {
                    _warningObstructionsPainter.LoadWarningObstructions();
                }
                if (this._warningKmlPainter != null)
                {
                    this._warningKmlPainter.LoadWarningObstructions(this.MapEngine.CurrentLocationManager);
                }
            };

            // A second route-change handler queues a route evaluation only when obstructions are
            // both installed and shown.
            RouteManager.Instance.RouteModified += (object sender, RouteModifiedEventArgs e) =>
            {
                if (SettingsManager.ObstructionsInstalled && SettingsManager.ShowObstructions)
                {
                    this.LoadObstructionsForRoute();
                }
            };
        }

        public override string Identifier
        {
            get
            {
                return "OBSTRUCTIONS";
            }
        }

        /// <summary>
        /// Returns the obstructions found ahead of the current fix, or an empty list when nothing
        /// is found, when the guard fails or when evaluation throws.
        /// </summary>
        internal IList<VectorWrapper<ObstructionDefinition2>> LoadObstructionWarning()
        {
            try
            {
                // Skips evaluation while another one runs, with no fix, or at or below the
                // five-knot speed in metres per second.
                if (!this._isLoadingObstructions && this.MapEngine.CurrentLocationManager.LastLocation != null
                    && this.MapEngine.CurrentLocationManager.LastLocation.Speed > Speed.Five_Knots.MetresPerSecond)
                {
                    lock (ObstructionAlert.Instance)
                    {
                        this._isLoadingObstructions = true;
                        try
                        {
                            this._obstructions = new List<VectorWrapper<ObstructionDefinition2>>(ObstructionAlert.Instance.Evaluate(
                                this.MapEngine.CurrentLocationManager.LastLocationGpsData, SettingsManager.ObstructionWarningSecondsAhead,
                                Distance.FromMeters(SettingsManager.ObstructionVerticalWarningThresholdMetres),
                                Distance.FromMeters(SettingsManager.ObstructionMinHeightMetres),
                                SettingsManager.ObstructionAlertConeAngleDegrees,
                                Distance.FromMeters(SettingsManager.ObstructionAlertConeMinWidthMetres)));
                        }
                        finally
                        {
                            // Cleared before LoadObstructionsForRoute is called below, so that
                            // call's loading guard does not reject it.
                            this._isLoadingObstructions = false;
                        }

                        // This only queues the route evaluation on the background dispatcher, so
                        // the lock is released before that evaluation takes the same lock.
                        this.LoadObstructionsForRoute();
                    }

                    // The count comparison avoids re-raising the activation event on every route
                    // change while the same number of obstructions remains.
                    if (this._obstructions.Count > 0)
                    {
                        if (this._lastObstructionCount != this._obstructions.Count)
                        {
                            Console.WriteLine("Showing Obstruction warning for {0} obstructions", this._obstructions.Count);
                            ShowObstructionsWarningOnMainThread();
                        }
                        this._lastObstructionCount = this._obstructions.Count;

                        return this._obstructions;
                    }
                    this._lastObstructionCount = 0;
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("MapViewController.LoadObstructionWarning()", ex);
            }
            // Reached on every path that returns no obstructions; the deactivation event is raised
            // only if the stored list is null or empty.
            HideObstructionsWarningOnMainThread();
            return new List<VectorWrapper<ObstructionDefinition2>>();
        }

        /// <summary>
        /// Returns at once when obstructions are not installed or shown, when an evaluation is
        /// running, or when there is no fix; otherwise it queues the evaluation and returns before
        /// the result is ready.
        /// </summary>
        public void LoadObstructionsForRoute()
        {
            if (!SettingsManager.ObstructionsInstalled)
            {
                return;
            }

            if (this._isLoadingObstructions || !SettingsManager.ShowObstructions)
            {
                return;
            }

            if (this.MapEngine.CurrentLocationManager.LastLocation == null)
            {
                return;
            }

            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.LocalDB, () =>
                {
                    var route = RouteManager.Instance.ActiveRoute;

                    lock (ObstructionAlert.Instance)
                    {
                        // Speed is in metres per second, so this is the distance covered in 300
                        // seconds; at 10 m/s the look-ahead point is 3000 m along the current
                        // course.
                        var obstLookupDistanceMetres = MapEngine.CurrentLocationManager.LastLocation.Speed * 60 * 5;
                        var afterLocation = CalculationService.PointAtBearingFrom(new Location(this.MapEngine.CurrentLocationManager.LastLocation.Coordinate.Latitude,
                                                                                               this.MapEngine.CurrentLocationManager.LastLocation.Coordinate.Longitude,
                                                                                               0),
                                                                                  new Bearing((float)MapEngine.CurrentLocationManager.LastLocation.Course, BearingUnit.Degrees),
                                                                                  new Distance((float)obstLookupDistanceMetres, DistanceUnit.Metres));
                        // The look-ahead point takes the fix's altitude, so the leg ahead is
                        // evaluated at the current height.
                        afterLocation.AltitudeMetres = MapEngine.CurrentLocationManager.LastLocationGpsData.AltitudeMetres;

                        // The flag makes LoadObstructionsForRoute return early while any
                        // evaluation is running. It is cleared in a finally block, so an
                        // exception in EvaluateRoute does not leave it set.
                        this._isLoadingObstructions = true;
                        try
                        {
                        var targetRoute = new Route();
                        // This two-waypoint leg runs from the current fix to the look-ahead point.
                        targetRoute.Add(Waypoint.FromLocation(MapEngine.CurrentLocationManager.LastLocationGpsData.Location));
                        targetRoute.Add(Waypoint.FromLocation(afterLocation));

                        // With an active route of at least two waypoints and a speed below 2.572,
                        // the result combines the route's obstructions with those of the
                        // look-ahead leg; otherwise only the leg is evaluated.
                        if (route.Count > 1 && MapEngine.CurrentLocationManager.LastLocation.Speed < 2.572)
                        {
                            this._routeObstructions = ObstructionAlert.Instance.EvaluateRoute(route,
                                Distance.FromMeters(SettingsManager.ObstructionVerticalWarningThresholdMetres),
                                Distance.FromMeters(SettingsManager.ObstructionRoutePlanWidthMetres),
                                Distance.FromMeters(SettingsManager.ObstructionMinHeightMetres))
                                .Combine(ObstructionAlert.Instance.EvaluateRoute(targetRoute,
                                Distance.FromMeters(SettingsManager.ObstructionVerticalWarningThresholdMetres),
                                Distance.FromMeters(SettingsManager.ObstructionRoutePlanWidthMetres),
                                Distance.FromMeters(SettingsManager.ObstructionMinHeightMetres)));
                        }
                        else
                        {
                            this._routeObstructions = ObstructionAlert.Instance.EvaluateRoute(targetRoute,
                                Distance.FromMeters(SettingsManager.ObstructionVerticalWarningThresholdMetres),
                                Distance.FromMeters(SettingsManager.ObstructionRoutePlanWidthMetres),
                                Distance.FromMeters(SettingsManager.ObstructionMinHeightMetres));
                        }

                        }
                        finally
                        {
                            this._isLoadingObstructions = false;
                        }
                    }
                });
        }

        /// <summary>
        /// After this, RouteObstructions returns null until the next background evaluation
        /// finishes.
        /// </summary>
        public void ClearRouteObstructions()
        {
            _routeObstructions = null;
        }

        internal void ShowObstructionsWarningOnMainThread()
        {
            InvokeOnMainThread(ShowObstructionsWarning);
        }

        internal void HideObstructionsWarningOnMainThread()
        {
            // Deactivation is signalled only when no obstructions are stored, so a failed
            // evaluation that leaves an earlier non-empty list raises no event.
            if (this._obstructions == null || this._obstructions.Count == 0)
            {
                InvokeOnMainThread(() =>
                {
                    // Copying the handler to a local before the null check means an unsubscribe
                    // between the check and the call cannot cause a null invocation.
                    var handler = this.ObstructionWarningDeactivated;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                });
            }
        }

        void ShowObstructionsWarning()
        {
            // Same local-copy pattern as the deactivation handler; this runs on the main thread
            // through ShowObstructionsWarningOnMainThread.
            var handler = this.ObstructionWarningActivated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        void ShowObstructionLabelAnimationEnded()
        {
        }
    }
}
