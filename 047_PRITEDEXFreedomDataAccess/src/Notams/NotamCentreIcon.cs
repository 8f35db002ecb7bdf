namespace PRITEDEX.Freedom.DataAccess.Notams
{
	/// <summary>
	/// The icon drawn at the centre of a NOTAM; each has an image of the same name in
	/// ImageDirectory\NotamIcons.
	/// </summary>
	public enum NotamCentreIcon
	{
		Uav,
		Fireworks,
		Parachute,
		Ordnance,
		Obstacle,
		Military,
		RadioControlled,
		DangerArea,
		AerobaticDisplay,
		WindTurbine,
		Laser,
		Hangglider,
		Balloon,
		TempRestrictedAirspace,
		KiteFlying,
		Equestrian,
		Crane
	}
}
