namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// Represents the available icon types for known POI types.
	/// </summary>
	public enum PointOfInterestType
	{
		/// <summary>
		/// Values 0 to 10 follow declaration order, so inserting a member here renumbers the ones
		/// after it.
		/// </summary>
		Airfield,		TurnPoint,		Obstacle,		Campsite,		Food,
		GolfCourse,		Building,		GreenMarker,	RedMarker,		Home,
		/// <summary>
		/// Values from 10001 up are fixed explicitly, so they keep their numbers whatever is added
		/// before them.
		/// </summary>
		Helipad,		Dop = 10001,	Els = 10002,	Erv = 10003,	Fmb = 10004,
		Fob = 10005,	Fop = 10006,	Hls = 10007,	Lup = 10008,	Rv = 10009,
		Tgt = 10010,	Triangle1 = 10011,	Triangle2 = 10012,	Triangle3 = 10013,
		Medic = 10014,  HomeAddress=10015,  AssociateIcon=1016,  Text = 20000,
		/// <summary>
		/// Set to the largest int so it never collides with a numbered type.
		/// </summary>
		Numbered = int.MaxValue
	}
}
