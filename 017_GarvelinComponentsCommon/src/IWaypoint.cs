namespace Garvelin.Components.Common
{
	using System;

	/// <summary>
	/// Common point contract shared by airfields, postcodes, VRPs and user points.
	/// </summary>
	public interface IWaypoint : ICloneable
	{
		/// <summary>
		/// Represents coordinates of this point regarding WGS-84 (Lat/Lon).
		/// </summary>
		Location Location { get; }
		int Id { get; set; }
		/// <summary>
		/// Position within a route; kept separate from Id.
		/// </summary>
		int PathOrder { get; set; }
		string Name { get; set; }
		string Identification { get; set; }
		decimal Frequency { get; set; }
		WaypointType Type { get; set; }
		/// <summary>
		/// Globally unique key, independent of the numeric Id.
		/// </summary>
		Guid UniqueIdentifier { get; set; }
		bool SearchMatchedPrimaryField { get; set; }

		string SearchDisplayMember { get; }
	}
}
