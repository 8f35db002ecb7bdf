namespace Garvelin.Components.Common
{
	/// <summary>
	/// Explicit values keep stored icons stable.
	/// </summary>
	public enum WaypointIcon
	{
		Standard = 0,
		InitialPoint = 1,
		Target = 2
	}
}
