namespace PRITEDEX.Freedom.Service
{
	/// <summary>
	/// Kinds of map entity. Vector services name theirs as "EntityType.&lt;member&gt;", which the
	/// map filter tree parses back into this enum.
	/// </summary>
	public enum EntityType
	{
		Unknown,
		Airfield,
		Airspace,
		Navaid,
		Runway,
		Notam,
		Obstruction,
		UserWaypoint,
		RouteLeg,
		Weather,
		Annotation,
		PointOfInterest,
		EpicMapDocument
	}
}
