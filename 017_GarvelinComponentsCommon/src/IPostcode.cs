/*
 * Postcode waypoint contract that adds a Country and can be cloned.
 */
namespace Garvelin.Components.Common
{
	using System;

	public interface IPostcode : IWaypoint, ICloneable
	{
		CountryType Country { get; }
	}
}
