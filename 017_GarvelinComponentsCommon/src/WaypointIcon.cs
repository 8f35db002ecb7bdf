namespace Garvelin.Components.Common
{
	/// <summary>
	/// Explicit values keep stored icons stable.
	/// </summary>
	public enum WaypointIcon
	{
		Standard = 0,
		InitialPoint = 1,
		Target = 2,
		/// <summary>
		/// Start of a direct route begun while moving (above five knots).
		/// </summary>
		ActiveRoute = 3,
		/// <summary>
		/// Start of a direct route begun while stationary or slow.
		/// </summary>
		InactiveRoute = 4
	}
}
