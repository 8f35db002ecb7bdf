/*
 * Models a circular NOTAM area. The constructor reads radius, units and centre from three strings,
 * in the order CircleType names. AddLocations then expands the circle into points at fixed bearing
 * steps around the centre.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams.NotamParserV2
{
	public class CircleAtLocation : NotamShapePrimative
	{
		public float Radius
		{
			get;
			set;
		}

		public Location Centre
		{
			get;
			set;
		}

		public string RadiusUnits
		{
			get;
			set;
		}

		public enum CircleType
		{
			RadiusFirst = 0,
			CentreFirst = 1
		}

		public CircleAtLocation(string v1, string v2, string v3, CircleType circleType)
		{
			try
			{
				// The types of matches are "<radius> <radiusUnits> <location>" or "<location> <radius> <radiusUnits"
				if (circleType == CircleType.RadiusFirst)
				{
					Radius = float.Parse(v1);
					RadiusUnits = v2;
					Centre = NotamShapePrimative.ParseLocation(v3);
				}
				else if (circleType == CircleType.CentreFirst)
				{
					Centre = NotamShapePrimative.ParseLocation(v1);
					Radius = float.Parse(v2);
					RadiusUnits = v3;
				}

				// The shape is valid only with a parsed centre. A CircleType outside the two
				// handled values leaves Centre null, and a parse exception falls to the catch.
				IsValid = Centre != null;

			}
			catch (Exception)
			{
				IsValid = false;
			}
		}

		public override void AddLocations(List<Location> currentLocations)
		{
			if (IsValid)
			{
				// Steps 0, 5, …, 360 give 73 points, the last repeating the first, so the ring is
				// closed.
				for (float bearing = 0; bearing <= 360; bearing += 5)
				{
					Location nextPoint = CalculationService.PointAtBearingFrom(Centre, Bearing.FromDegrees(bearing), new Distance(Radius, DistanceUnit.NauticalMiles));
					currentLocations.Add(nextPoint);
				}
			}
		}

		public override string ToString()
		{
			return $"Circle: Radius {Radius} {RadiusUnits} Centre {Centre.Latitude}, {Centre.Longitude}";
		}
	}
}
