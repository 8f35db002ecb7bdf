/*
 * Holds range-planning state for the map (base point, destination, target, range, hover time,
 * cruise altitude and selection) and registers a painter that runs after vector scene painters.
 * RangePlanningPainter stays null until Setup runs. SetBaseLocation and SetDestination store the
 * value and then raise their events, but assigning DestinationLocation directly raises nothing.
 */
using Garvelin.Components.Common;
using Garvelin.iOS.MapEngine;
using Garvelin.MapEngine;
using Garvelin.RoutePlan;
using System;

namespace Garvelin.Windows.UI.RangePlanning
{
	public class RangePlanningMapExtension : MapExtension
	{
		public RangePlanningPainter RangePlanningPainter
		{
			get;
			set;
		}

		public PointInformationItem BaseLocation
		{
			get;
			// Private setter, so outside code can only change the base through SetBaseLocation,
			// which also raises BaseUpdated.
			private set;
		}

		public Location DestinationLocation
		{
			get;
			set;
		}

		public PointInformationItem TargetLocation
		{
			get;
			set;
		}

		public float Range
		{
			get;
			set;
		}

		public int HoverTime
		{
			get;
			set;
		}

		public Location SelectedLocation
		{
			get;
			set;
		}

		public Distance CruiseAltitude
		{
			get;
			set;
		}

		public override string Identifier
		{
			get
			{
				return "RANGE_PLANNING";
			}
		}

		public event EventHandler DestinationsUpdated;

		public event EventHandler BaseUpdated;

		public RangePlanningMapExtension()
		{
			// Defaults until a caller overrides them: cruise altitude 500 m and hover time 10.
			CruiseAltitude = Distance.FromMeters(500f);
			HoverTime = 10;
		}

		public override void Setup()
		{
			RangePlanningPainter = new RangePlanningPainter(base.MapEngine);
			base.PostVectorScenePainters.Add(RangePlanningPainter);
		}

		public void SetBaseLocation(PointInformationItem loc)
		{
			BaseLocation = loc;
			// The event is raised only when a handler is attached, and handlers receive
			// EventArgs.Empty.
			if (this.BaseUpdated != null)
			{
				this.BaseUpdated(this, EventArgs.Empty);
			}
		}

		public void SetDestination(Location loc)
		{
			// The value is stored before the event fires, so handlers read the new
			// DestinationLocation.
			DestinationLocation = loc;
			if (this.DestinationsUpdated != null)
			{
				this.DestinationsUpdated(this, EventArgs.Empty);
			}
		}
	}
}
