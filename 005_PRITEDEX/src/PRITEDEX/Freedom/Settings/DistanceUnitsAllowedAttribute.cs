/*
 * Names the one unit in which a Distance settings property is edited and stored. Only one such
 * attribute is allowed per property.
 */
using System;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Settings
{

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class DistanceUnitsAllowedAttribute:Attribute
	{
		public DistanceUnitsAllowedAttribute(DistanceUnit distanceUnits)
		{
			DistanceUnits = distanceUnits;
		}

		public DistanceUnit DistanceUnits { get; private set; }
	}
}
