/*
 * Grows circular map outlines over time: each IncreasingSizeCircle fixes a centre, start time,
 * starting diameter and growth rate, and IncreasingSizeCircleManager redraws every registered
 * circle on a shared timer. On each tick the manager works out the circle's current diameter from
 * elapsed wall-clock time, builds a polygon in spherical Mercator space and rewrites the circle's
 * MapAnnotation points as latitude/longitude. It then raises CircleUpdated for each circle and
 * CirclesUpdated once. The circle list is the shared state, guarded by locking on the list itself,
 * and the timer runs only while that list holds circles.
 */
using System;
using Garvelin.Components.Common;
using Garvelin.Shapes;
using System.Linq;
using System.Threading;

namespace Garvelin.Core
{

	/// <summary>
	/// Updating every 5 seconds gives good enough resolution for the circles.
	/// We need to update the points on the MapAnnotation.  This works pretty well.
	/// Keep in mind altitude otherwise this can get weird... Always keep the points zero altitude
	/// </summary>
	public class IncreasingSizeCircle
	{
		public IncreasingSizeCircle(DateTime created, Location centre, Distance initialDiameter, Speed increaseSpeed, MapAnnotation annotation)
		{
			Created = created;
			CentreLocation = centre;
			InitialDiameter = initialDiameter;
			GrowthSpeed = increaseSpeed;
			Annotation = annotation;
			// The annotation's zoom scale is forced to zero, overriding the 0.0005 default set by
			// MapAnnotation's parameterless constructor.
			Annotation.ZoomScale = 0;
		}

		public DateTime Created { get; private set; }

		public Location CentreLocation { get; private set; }

		public Distance InitialDiameter { get; private set; }

		/// <summary>
		/// Recomputed from the clock on every read, so the diameter grows linearly: a 100 m start,
		/// 2 m/s growth and 30 s since Created gives 100 + 2 × 30 = 160 m.
		/// </summary>
		public Distance CurrentDiameter { get { return Distance.FromMeters(InitialDiameter.Metres + GrowthSpeed.MetresPerSecond * (float)(DateTime.Now - Created).TotalSeconds); } }

		public Speed GrowthSpeed { get; private set; }

		public MapAnnotation Annotation { get; private set; }
	}

	public class IncreasingSizeCircleManager
	{
		private readonly System.Collections.Generic.List<IncreasingSizeCircle> _circles;
		private Timer _updateTimer;
		public event EventHandler CirclesUpdated;
		public event EventHandler<Garvelin.Common.EventArgs<MapAnnotation>> CircleUpdated;

		public IncreasingSizeCircleManager()
		{
			_circles = new System.Collections.Generic.List<IncreasingSizeCircle>();
		}

		public void AddCircle(IncreasingSizeCircle circle)
		{
			lock(_circles)
			{
				_circles.Add(circle);
				if(_updateTimer == null)
				{
					// The first tick comes 5 s after the first circle is added and then every 5 s
					// on a thread-pool thread, so the update events are raised off the caller's
					// thread.
					_updateTimer = new Timer(Update, null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
				}
			}
		}

		public void RemoveCircle(IncreasingSizeCircle circle)
		{
			lock(_circles)
			{
				Console.WriteLine("Removing circle for annotation id {0}", circle.Annotation.PacketId);
				_circles.Remove(circle);
				// Disposing the timer once the list empties stops the ticks; the next AddCircle
				// creates a fresh timer.
				if(_circles.Count == 0 && _updateTimer != null)
				{
					_updateTimer.Dispose();
					_updateTimer = null;
				}
			}
		}

		public void RemoveAll()
		{
			lock(_circles)
			{
				Console.WriteLine("Removing all circle annotations");
				_circles.Clear();
				if(_updateTimer != null)
				{
					_updateTimer.Dispose();
					_updateTimer = null;
				}
			}
		}

		public void RemoveCircleByAnnotationId(long id)
		{
			var circle = _circles.Cast<IncreasingSizeCircle>().Where(c => c.Annotation.PacketId == id).FirstOrDefault();
			if(circle != null)
				RemoveCircle(circle);
		}

		private void Update(object obj)
		{
			lock(_circles)
			{
				foreach(var circle in _circles)
				{
					// The point half a diameter due east of the centre is projected to give a
					// radius in Mercator units, so the circle is drawn round in projected
					// coordinates, where a fixed number of metres spans more projected units at
					// higher latitudes.
					var bearingCentrePoint = CalculationService.PointAtBearingFrom(circle.CentreLocation, Bearing.Degrees90, circle.CurrentDiameter / 2);

					var bearingCentreProjection = SphericalMercator.LatLonToProjection(bearingCentrePoint.Latitude, bearingCentrePoint.Longitude).ToPointF();
					var centreProjection = SphericalMercator.LatLonToProjection(circle.CentreLocation.Latitude, circle.CentreLocation.Longitude).ToPointF();

					var circleRadius = FastMaths.Abs(bearingCentreProjection.X - centreProjection.X);

					// The circle is approximated as a 32-sided polygon whose projected vertices
					// are converted back to latitude/longitude, replacing the annotation's
					// previous points in place.
					var circlePoints = new Circle(centreProjection, circleRadius).ToPolygon(32).Points;
					circle.Annotation.Points.Clear();
					foreach(var p in circlePoints)
					{
						var res = SphericalMercator.ProjectionToLatLon(p.X, p.Y);
						circle.Annotation.AddPoint(res);
					}

					// Need to close the polygon
					circle.Annotation.AddPoint(circle.Annotation.Points[0]);


					// CircleUpdated handlers run on the timer thread while the list lock is held,
					// whereas CirclesUpdated fires once after every circle is done and the lock is
					// released.
					if(CircleUpdated != null)
						CircleUpdated(this, new Garvelin.Common.EventArgs<MapAnnotation>(circle.Annotation));
				}
			}
			if(CirclesUpdated != null)
				CirclesUpdated(this, EventArgs.Empty);
		}
	}
}
